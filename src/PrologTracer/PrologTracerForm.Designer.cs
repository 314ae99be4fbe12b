namespace ElriBex.PrologTracer
{
    partial class PrologTraceForm
    {
        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.openFileDialog2 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.saveFileDialog2 = new System.Windows.Forms.SaveFileDialog();
            this.chartControl1 = new ElriBex.UMLClassEditor.UMLClassEditorChartControl.ChartControl();
            this.vScrollBar1 = new System.Windows.Forms.VScrollBar();
            this.hScrollBar1 = new System.Windows.Forms.HScrollBar();
            this.doubleClickTimer = new System.Windows.Forms.Timer(this.components);
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextMenuStrip2 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsBmpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsTextWithOpenedNodesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsTextWithAllNodesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomInToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zoomOutToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.prolegToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.updateToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.editAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddNegativeNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AndNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddProtestNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DeleteNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DetachNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddToAnotherNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddToAnotherNormalNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddToAnotherAndNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddToAnotherNegativeNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.AddToAnotherProtestNodeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsTextWithTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveAsTextWithOpenedNodesOfTreeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.addRootNodeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.editToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.undoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.redoToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openStructureToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeStructureToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.menuStrip1.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.contextMenuStrip2.SuspendLayout();
            this.SuspendLayout();
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "bmp";
            this.saveFileDialog1.Filter = "ビットマップ (*.bmp)|*.bmp";
            // 
            // saveFileDialog2
            // 
            this.saveFileDialog2.DefaultExt = "trc";
            this.saveFileDialog2.Filter = "トレースファイル (*.trc)|*.trc|すべてのファイル (*.*)|*.*";
            // 
            // chartControl1
            // 
            this.chartControl1.ConnectMode = false;
            this.chartControl1.Location = new System.Drawing.Point(0, 24);
            this.chartControl1.Name = "chartControl1";
            this.chartControl1.Size = new System.Drawing.Size(800, 600);
            this.chartControl1.ChartClick += new ElriBex.ChartControl.Events.ChartClickEventHandler(this.chartControl1_ChartClick);
            this.chartControl1.NodeClick += new ElriBex.ChartControl.Events.NodeClickEventArgsHandler(this.chartControl1_NodeClick);
            this.chartControl1.NodeEnter += new ElriBex.ChartControl.Events.NodeEnterEventArgsHandler(this.chartControl1_NodeEnter);
            this.chartControl1.NodeLeave += new ElriBex.ChartControl.Events.NodeLeaveEventArgsHandler(this.chartControl1_NodeLeave);
            this.chartControl1.ConnectorClick += new ElriBex.ChartControl.Events.ConnectorClickEventHandler(this.chartControl1_ConnectorClick);
            this.chartControl1.NodeDragDrop += new ElriBex.ChartControl.Events.NodeDragDropEventHandler(this.chartControl1_NodeDragDrop);
            this.chartControl1.NodeMultiDrag += new ElriBex.ChartControl.Events.NodeMultiDragDropEventHandler(this.chartControl1_NodeMultiDrag);
            this.chartControl1.AddConnect += new ElriBex.UMLClassEditor.UMLClassEditorChartControl.Events.AddConnectorEventHandler(this.chartControl1_AddConnect);
            this.chartControl1.AddNodeToConnector += new ElriBex.UMLClassEditor.UMLClassEditorChartControl.Events.AddNodeToConnectorEventHandler(this.chartControl1_AddNodeToConnector);
            // 
            // vScrollBar1
            // 
            this.vScrollBar1.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBar1.Name = "vScrollBar1";
            this.vScrollBar1.ValueChanged += new System.EventHandler(this.vScrollBar1_ValueChanged);
            // 
            // hScrollBar1
            // 
            this.hScrollBar1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar1.Name = "hScrollBar1";
            this.hScrollBar1.ValueChanged += new System.EventHandler(this.hScrollBar1_ValueChanged);
            // 
            // doubleClickTimer
            // 
            this.doubleClickTimer.Interval = 10;
            this.doubleClickTimer.Tick += new System.EventHandler(this.doubleClickTimer_Tick);
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveToolStripMenuItem,
            this.zoomToolStripMenuItem,
            this.prolegToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.editToolStripMenuItem,
            this.editAllToolStripMenuItem,
            this.addToolStripMenuItem,
            this.DeleteNodeToolStripMenuItem,
            this.DetachNodeToolStripMenuItem,
            this.AddToAnotherNodeToolStripMenuItem,
            this.saveTreeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // contextMenuStrip2
            // 
            this.contextMenuStrip2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addRootNodeToolStripMenuItem1,
            this.editToolStripMenuItem1,
            this.openStructureToolStripMenuItem,
            this.closeStructureToolStripMenuItem1});
            this.contextMenuStrip2.Name = "contextMenuStrip2";
            // 
            // saveToolStripMenuItem
            // 
            this.saveToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveAsBmpToolStripMenuItem,
            this.saveAsTextWithOpenedNodesToolStripMenuItem,
            this.saveAsTextWithAllNodesToolStripMenuItem});
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Text = "保存(&S)";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.saveToolStripMenuItem_Click);
            // 
            // saveAsBmpToolStripMenuItem
            // 
            this.saveAsBmpToolStripMenuItem.Name = "saveAsBmpToolStripMenuItem";
            this.saveAsBmpToolStripMenuItem.Text = "ビットマップで保存...";
            this.saveAsBmpToolStripMenuItem.Click += new System.EventHandler(this.saveAsBmpToolStripMenuItem_Click);
            // 
            // saveAsTextWithOpenedNodesToolStripMenuItem
            // 
            this.saveAsTextWithOpenedNodesToolStripMenuItem.Name = "saveAsTextWithOpenedNodesToolStripMenuItem";
            this.saveAsTextWithOpenedNodesToolStripMenuItem.Text = "開いているノードをテキストで保存...";
            this.saveAsTextWithOpenedNodesToolStripMenuItem.Click += new System.EventHandler(this.saveAsTextWithOpenedNodesToolStripMenuItem_Click);
            // 
            // saveAsTextWithAllNodesToolStripMenuItem
            // 
            this.saveAsTextWithAllNodesToolStripMenuItem.Name = "saveAsTextWithAllNodesToolStripMenuItem";
            this.saveAsTextWithAllNodesToolStripMenuItem.Text = "全てのノードをテキストで保存...";
            this.saveAsTextWithAllNodesToolStripMenuItem.Click += new System.EventHandler(this.saveAsTextWithAllNodesToolStripMenuItem_Click);
            // 
            // zoomToolStripMenuItem
            // 
            this.zoomToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zoomInToolStripMenuItem,
            this.zoomOutToolStripMenuItem});
            this.zoomToolStripMenuItem.Name = "zoomToolStripMenuItem";
            this.zoomToolStripMenuItem.Text = "ズーム(&Z)";
            // 
            // zoomInToolStripMenuItem
            // 
            this.zoomInToolStripMenuItem.Name = "zoomInToolStripMenuItem";
            this.zoomInToolStripMenuItem.Text = "拡大";
            this.zoomInToolStripMenuItem.Click += new System.EventHandler(this.zoomInToolStripMenuItem_Click);
            // 
            // zoomOutToolStripMenuItem
            // 
            this.zoomOutToolStripMenuItem.Name = "zoomOutToolStripMenuItem";
            this.zoomOutToolStripMenuItem.Text = "縮小";
            this.zoomOutToolStripMenuItem.Click += new System.EventHandler(this.zoomOutToolStripMenuItem_Click);
            // 
            // prolegToolStripMenuItem
            // 
            this.prolegToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.updateToolStripMenuItem,
            this.settingsToolStripMenuItem1});
            this.prolegToolStripMenuItem.Name = "prolegToolStripMenuItem";
            this.prolegToolStripMenuItem.Text = "PROLEG(&P)";
            // 
            // updateToolStripMenuItem
            // 
            this.updateToolStripMenuItem.Name = "updateToolStripMenuItem";
            this.updateToolStripMenuItem.Text = "更新";
            this.updateToolStripMenuItem.Click += new System.EventHandler(this.updateToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem1
            // 
            this.settingsToolStripMenuItem1.Name = "settingsToolStripMenuItem1";
            this.settingsToolStripMenuItem1.Text = "設定...";
            this.settingsToolStripMenuItem1.Click += new System.EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // editToolStripMenuItem
            // 
            this.editToolStripMenuItem.Name = "editToolStripMenuItem";
            this.editToolStripMenuItem.Text = "編集...";
            this.editToolStripMenuItem.Click += new System.EventHandler(this.editToolStripMenuItem_Click);
            // 
            // editAllToolStripMenuItem
            // 
            this.editAllToolStripMenuItem.Name = "editAllToolStripMenuItem";
            this.editAllToolStripMenuItem.Text = "全て編集...";
            this.editAllToolStripMenuItem.Click += new System.EventHandler(this.editAllToolStripMenuItem_Click);
            // 
            // addToolStripMenuItem
            // 
            this.addToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddNodeToolStripMenuItem,
            this.AddNegativeNodeToolStripMenuItem,
            this.AndNodeToolStripMenuItem,
            this.AddProtestNodeToolStripMenuItem});
            this.addToolStripMenuItem.Name = "addToolStripMenuItem";
            this.addToolStripMenuItem.Text = "追加";
            // 
            // AddNodeToolStripMenuItem
            // 
            this.AddNodeToolStripMenuItem.Name = "AddNodeToolStripMenuItem";
            this.AddNodeToolStripMenuItem.Text = "ノード";
            this.AddNodeToolStripMenuItem.Click += new System.EventHandler(this.AddNodeToolStripMenuItem_Click);
            // 
            // AddNegativeNodeToolStripMenuItem
            // 
            this.AddNegativeNodeToolStripMenuItem.Name = "AddNegativeNodeToolStripMenuItem";
            this.AddNegativeNodeToolStripMenuItem.Text = "否定ノード";
            this.AddNegativeNodeToolStripMenuItem.Click += new System.EventHandler(this.AddNegativeNodeToolStripMenuItem_Click);
            // 
            // AndNodeToolStripMenuItem
            // 
            this.AndNodeToolStripMenuItem.Name = "AndNodeToolStripMenuItem";
            this.AndNodeToolStripMenuItem.Text = "ANDノード";
            this.AndNodeToolStripMenuItem.Click += new System.EventHandler(this.AndNodeToolStripMenuItem_Click);
            // 
            // AddProtestNodeToolStripMenuItem
            // 
            this.AddProtestNodeToolStripMenuItem.Name = "AddProtestNodeToolStripMenuItem";
            this.AddProtestNodeToolStripMenuItem.Text = "反論ノード";
            this.AddProtestNodeToolStripMenuItem.Click += new System.EventHandler(this.AddProtestNodeToolStripMenuItem_Click);
            // 
            // DeleteNodeToolStripMenuItem
            // 
            this.DeleteNodeToolStripMenuItem.Name = "DeleteNodeToolStripMenuItem";
            this.DeleteNodeToolStripMenuItem.Text = "削除";
            this.DeleteNodeToolStripMenuItem.Click += new System.EventHandler(this.DeleteNodeToolStripMenuItem_Click);
            // 
            // DetachNodeToolStripMenuItem
            // 
            this.DetachNodeToolStripMenuItem.Name = "DetachNodeToolStripMenuItem";
            this.DetachNodeToolStripMenuItem.Text = "切り離し";
            this.DetachNodeToolStripMenuItem.Click += new System.EventHandler(this.DetachNodeToolStripMenuItem_Click);
            // 
            // AddToAnotherNodeToolStripMenuItem
            // 
            this.AddToAnotherNodeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AddToAnotherNormalNodeToolStripMenuItem,
            this.AddToAnotherAndNodeToolStripMenuItem,
            this.AddToAnotherNegativeNodeToolStripMenuItem,
            this.AddToAnotherProtestNodeToolStripMenuItem});
            this.AddToAnotherNodeToolStripMenuItem.Name = "AddToAnotherNodeToolStripMenuItem";
            this.AddToAnotherNodeToolStripMenuItem.Text = "別のノードに追加";
            // 
            // AddToAnotherNormalNodeToolStripMenuItem
            // 
            this.AddToAnotherNormalNodeToolStripMenuItem.Name = "AddToAnotherNormalNodeToolStripMenuItem";
            this.AddToAnotherNormalNodeToolStripMenuItem.Text = "ノード";
            this.AddToAnotherNormalNodeToolStripMenuItem.Click += new System.EventHandler(this.AddToAnotherNormalNodeToolStripMenuItem_Click);
            // 
            // AddToAnotherAndNodeToolStripMenuItem
            // 
            this.AddToAnotherAndNodeToolStripMenuItem.Name = "AddToAnotherAndNodeToolStripMenuItem";
            this.AddToAnotherAndNodeToolStripMenuItem.Text = "ANDノード";
            this.AddToAnotherAndNodeToolStripMenuItem.Click += new System.EventHandler(this.AddToAnotherAndNodeToolStripMenuItem_Click);
            // 
            // AddToAnotherNegativeNodeToolStripMenuItem
            // 
            this.AddToAnotherNegativeNodeToolStripMenuItem.Name = "AddToAnotherNegativeNodeToolStripMenuItem";
            this.AddToAnotherNegativeNodeToolStripMenuItem.Text = "否定ノード";
            this.AddToAnotherNegativeNodeToolStripMenuItem.Click += new System.EventHandler(this.AddToAnotherNegativeNodeToolStripMenuItem_Click);
            // 
            // AddToAnotherProtestNodeToolStripMenuItem
            // 
            this.AddToAnotherProtestNodeToolStripMenuItem.Name = "AddToAnotherProtestNodeToolStripMenuItem";
            this.AddToAnotherProtestNodeToolStripMenuItem.Text = "反論ノード";
            this.AddToAnotherProtestNodeToolStripMenuItem.Click += new System.EventHandler(this.AddToAnotherProtestNodeToolStripMenuItem_Click);
            // 
            // saveTreeToolStripMenuItem
            // 
            this.saveTreeToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.saveAsTextWithTreeToolStripMenuItem,
            this.saveAsTextWithOpenedNodesOfTreeToolStripMenuItem});
            this.saveTreeToolStripMenuItem.Name = "saveTreeToolStripMenuItem";
            this.saveTreeToolStripMenuItem.Text = "ツリーを保存";
            // 
            // saveAsTextWithTreeToolStripMenuItem
            // 
            this.saveAsTextWithTreeToolStripMenuItem.Name = "saveAsTextWithTreeToolStripMenuItem";
            this.saveAsTextWithTreeToolStripMenuItem.Text = "ツリーをテキストで保存...";
            this.saveAsTextWithTreeToolStripMenuItem.Click += new System.EventHandler(this.saveAsTextWithTreeToolStripMenuItem_Click);
            // 
            // saveAsTextWithOpenedNodesOfTreeToolStripMenuItem
            // 
            this.saveAsTextWithOpenedNodesOfTreeToolStripMenuItem.Name = "saveAsTextWithOpenedNodesOfTreeToolStripMenuItem";
            this.saveAsTextWithOpenedNodesOfTreeToolStripMenuItem.Text = "ツリーの開いているノードをテキストで保存...";
            this.saveAsTextWithOpenedNodesOfTreeToolStripMenuItem.Click += new System.EventHandler(this.saveAsTextWithOpenedNodesOfTreeToolStripMenuItem_Click);
            // 
            // addRootNodeToolStripMenuItem1
            // 
            this.addRootNodeToolStripMenuItem1.Name = "addRootNodeToolStripMenuItem1";
            this.addRootNodeToolStripMenuItem1.Text = "ルートノードを追加";
            this.addRootNodeToolStripMenuItem1.Click += new System.EventHandler(this.addRootNodeToolStripMenuItem1_Click);
            // 
            // editToolStripMenuItem1
            // 
            this.editToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.undoToolStripMenuItem,
            this.redoToolStripMenuItem});
            this.editToolStripMenuItem1.Name = "editToolStripMenuItem1";
            this.editToolStripMenuItem1.Text = "編集";
            // 
            // undoToolStripMenuItem
            // 
            this.undoToolStripMenuItem.Name = "undoToolStripMenuItem";
            this.undoToolStripMenuItem.Text = "元に戻す";
            this.undoToolStripMenuItem.Click += new System.EventHandler(this.undoToolStripMenuItem_Click);
            // 
            // redoToolStripMenuItem
            // 
            this.redoToolStripMenuItem.Name = "redoToolStripMenuItem";
            this.redoToolStripMenuItem.Text = "やり直し";
            this.redoToolStripMenuItem.Click += new System.EventHandler(this.redoToolStripMenuItem_Click);
            // 
            // openStructureToolStripMenuItem
            // 
            this.openStructureToolStripMenuItem.Name = "openStructureToolStripMenuItem";
            this.openStructureToolStripMenuItem.Text = "構造を開く";
            this.openStructureToolStripMenuItem.Click += new System.EventHandler(this.openStructureToolStripMenuItem_Click);
            // 
            // closeStructureToolStripMenuItem1
            // 
            this.closeStructureToolStripMenuItem1.Name = "closeStructureToolStripMenuItem1";
            this.closeStructureToolStripMenuItem1.Text = "構造を閉じる";
            this.closeStructureToolStripMenuItem1.Click += new System.EventHandler(this.closeStructureToolStripMenuItem1_Click);
            // 
            // PrologTraceForm
            // 
            this.ClientSize = new System.Drawing.Size(800, 600);
            this.Controls.Add(this.vScrollBar1);
            this.Controls.Add(this.hScrollBar1);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.chartControl1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "PrologTraceForm";
            this.Text = "Prolog Tracer";
            this.Load += new System.EventHandler(this.PrologTraceForm_Load);
            this.Resize += new System.EventHandler(this.PrologTraceForm_Resize);
            this.Activated += new System.EventHandler(this.PrologTraceForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.PrologTraceForm_Closing);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.contextMenuStrip2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

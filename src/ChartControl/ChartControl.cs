/*
 * Draws a chart of nodes and connector lines at an adjustable zoom. The unscaled chart size lives
 * in chartSize, and the real control size is derived from it and DrawScale, so changing either one
 * resizes the control. Painting runs OnPaint → draw → paint: the Graphics is scaled, held in
 * graphicsManager while paint runs, then cleared, and saveImageToFile reuses the same path on a
 * bitmap. Mouse input is forwarded to public virtual hooks that do nothing here, next to protected
 * fields for drag and selection state.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using ElriBex.ChartControl.Connectors;
using ElriBex.ChartControl.Events;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl
{
    /// <summary>
    /// ノードと接続線を描画するチャートのコントロールです。
    /// 描画とマウス座標は DrawScale で拡大縮小されます。
    /// </summary>
    public class ChartControl : UserControl
    {
        // 描画スケールの下限
        public const float MIN_DRAW_SCALE = 0.1f;

        /// <summary>
        /// Zoom factor applied both to the painted output and to the control's real size; it never
        /// drops below MIN_DRAW_SCALE once set through DrawScale.
        /// </summary>
        protected float drawScale = 1f;
        protected bool prevSelected;
        protected bool ctrlKeyFlg;
        /// <summary>
        /// Start and current ends of the rubber-band line and the selection rectangle (see
        /// drawConnector and selectArea). Both are drawn through the scaled Graphics, so they must
        /// hold unscaled chart coordinates.
        /// </summary>
        protected Point mouseDownPt;
        protected Point currentPt;
        protected NodeList nodeList;
        protected ConnectorCollection conList;
        protected Node mouseDownNode;
        protected Size mouseDownNodeSize;
        protected int nodeResizeSide;
        protected bool nodeLeftDownFlg;
        protected bool connectMode;
        protected bool areaSelectFlg;
        protected Node enterNode;
        /// <summary>
        /// Holds a Graphics only while draw runs. drawConnector and drawAreaRect read it, so they
        /// work only when called from within paint.
        /// </summary>
        protected GraphicsManager graphicsManager = new GraphicsManager();
        // 拡大縮小する前のチャートの大きさ（画面上の大きさはこれに DrawScale を掛けたもの）
        private Size chartSize;

        #region イベント

        public virtual event NodeClickEventArgsHandler NodeClick;

        public virtual event NodeEnterEventArgsHandler NodeEnter;

        public virtual event NodeDragDropEventHandler NodeDragDrop;

        public virtual event NodeMultiDragDropEventHandler NodeMultiDrag;

        public virtual event NodeLeaveEventArgsHandler NodeLeave;

        public virtual event NodeSelectEventHandler NodeSelect;

        public virtual event ChartClickEventHandler ChartClick;

        public virtual event ConnectorClickEventHandler ConnectorClick;

        public virtual event ChartAreaSelectEventHandler AreaSelect;

        public virtual event NodeResizeEventHandler NodeResize;

        #endregion

        public ChartControl()
        {
            DoubleBuffered = true;
            BackColor = SystemColors.Window;
            // Assigning through the property makes this control the list's Owner, and Add then
            // hands that Owner to each node.
            NodeList = new NodeList();
            ConnectorList = new ConnectorCollection();
            // Takes the control's default size as the unscaled size. drawScale is still 1 at this
            // point, so the two sizes agree.
            chartSize = base.Size;
        }

        public NodeList NodeList
        {
            get { return nodeList; }
            set
            {
                // value must not be null, because its Owner is set next. Only nodes added after
                // this assignment get this control as Owner; nodes already in the list keep the
                // Owner they had.
                nodeList = value;
                nodeList.Owner = this;
            }
        }

        public ConnectorCollection ConnectorList
        {
            get { return conList; }
            set { conList = value; }
        }

        public bool ConnectMode
        {
            get { return connectMode; }
            set { connectMode = value; }
        }

        public float DrawScale
        {
            get { return drawScale; }
            set
            {
                // Clamps first, so 0.05 becomes 0.1. Then the unscaled size is reassigned so that
                // the control's real size is recomputed for the new scale.
                drawScale = Math.Max(MIN_DRAW_SCALE, value);
                Size = chartSize;
            }
        }

        /// <summary>
        /// 拡大縮小する前のチャートの大きさ。コントロールは DrawScale 倍の大きさで表示されます。
        /// </summary>
        public new Size Size
        {
            // This property hides Control.Size, so it applies only through a ChartControl-typed
            // reference; code holding a plain Control reference reads and writes the scaled base
            // size.
            get { return chartSize; }
            set
            {
                chartSize = value;
                // For example, 400x300 at scale 1.5 gives a 600x450 control. Fractions are cut
                // off, so a width of 15 at scale 0.1 gives 1.
                base.Size = new Size((int)(value.Width * drawScale), (int)(value.Height * drawScale));
            }
        }

        public new int Width
        {
            // Unscaled. There is no setter, so width and height change only through Size.
            get { return chartSize.Width; }
        }

        public new int Height
        {
            get { return chartSize.Height; }
        }

        /// <summary>
        /// 領域選択の矩形（マウスを押した点から現在の点まで）
        /// </summary>
        protected Rectangle selectArea
        {
            get
            {
                // Normalized for any drag direction: a press at (50,80) with the pointer now at
                // (20,100) gives x 20, y 80, width 30, height 20.
                return Rectangle.FromLTRB(Math.Min(mouseDownPt.X, currentPt.X), Math.Min(mouseDownPt.Y, currentPt.Y),
                    Math.Max(mouseDownPt.X, currentPt.X), Math.Max(mouseDownPt.Y, currentPt.Y));
            }
        }

        #region マウス

        /// <summary>
        /// Empty hook, called after the base handler has raised the MouseDown event. e arrives
        /// unchanged, so its location is in control pixels, which are chart coordinates times
        /// DrawScale.
        /// </summary>
        public virtual void OnMouseDown(object sender, MouseEventArgs e)
        {
        }

        public virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
        }

        public virtual void OnMouseUp(object sender, MouseEventArgs e)
        {
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // base raises the MouseDown event for subscribers first; the overridable hook runs
            // after it.
            base.OnMouseDown(e);
            OnMouseDown(this, e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            OnMouseMove(this, e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            OnMouseUp(this, e);
        }

        #endregion

        #region 描画

        /// <summary>
        /// 再描画します。
        /// </summary>
        public new void Update()
        {
            // Invalidate marks the whole control dirty. base.Update only paints invalid areas, so
            // this makes it repaint at once instead of waiting for the message loop.
            Invalidate();
            base.Update();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // base.OnPaint raises the Paint event before the scale is applied, so Paint
            // subscribers draw in unscaled control pixels.
            base.OnPaint(e);
            e.Graphics.ScaleTransform(drawScale, drawScale);
            draw(e.Graphics);
        }

        private void draw(Graphics g)
        {
            // Publishing g here and clearing it in finally limits graphicsManager.g to a single
            // paint, even if paint throws. Afterwards IsDraw returns false.
            graphicsManager.g = g;
            try
            {
                paint();
            }
            finally
            {
                graphicsManager.g = null;
            }
        }

        /// <summary>
        /// 接続線とノードを描画します。
        /// </summary>
        public virtual void paint()
        {
            // Nothing is drawn when no Graphics is published, for example when paint is called
            // directly instead of through draw.
            if (graphicsManager.IsDraw())
            {
                // Connectors are drawn first, so anything the nodes draw lies on top of the lines,
                // whose ends sit at node centres by default.
                conList.DrawList(graphicsManager.g);
                nodeList.DrawList(graphicsManager.g);
            }
        }

        /// <summary>
        /// 接続中の線を描画します。
        /// </summary>
        protected void drawConnector()
        {
            using (Pen pen = new Pen(Color.Gray))
            {
                // Draws a gray line from mouseDownPt to currentPt. It needs graphicsManager.g, so
                // it must run during paint.
                graphicsManager.g.DrawLine(pen, mouseDownPt, currentPt);
            }
        }

        /// <summary>
        /// 領域選択の矩形を描画します。
        /// </summary>
        protected void drawAreaRect()
        {
            using (Pen pen = new Pen(Color.Gray))
            {
                pen.DashStyle = DashStyle.Dash;
                graphicsManager.g.DrawRectangle(pen, selectArea);
            }
        }

        /// <summary>
        /// チャートの画像をビットマップファイルに保存します。
        /// </summary>
        public void saveImageToFile(string fileName)
        {
            // The bitmap follows the scaled chart, so 400x300 at scale 0.5 gives 200x150. Math.Max
            // keeps each side at least 1 because Bitmap rejects zero sizes.
            using (Bitmap bmp = new Bitmap(Math.Max(1, (int)(Width * drawScale)), Math.Max(1, (int)(Height * drawScale))))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                {
                    // A new bitmap starts transparent, so it is filled with BackColor first. The
                    // same scale and draw path as on screen follows, and it does not include Paint
                    // event subscribers.
                    g.Clear(BackColor);
                    g.ScaleTransform(drawScale, drawScale);
                    draw(g);
                }
                // Always written in BMP format, whatever the file name's extension.
                bmp.Save(fileName, ImageFormat.Bmp);
            }
        }

        #endregion
    }
}

/*
 * Draws PROLEG trace trees as boxes joined by connectors on a chart control, and lets the user
 * edit, save and re-run them. The model is a list of term rows, each a path from a root, plus
 * and-clauses that group body terms under a head. setNode lays the rows out left to right and
 * consults nodeRelationList to decide which nodes are expanded. Edits such as add, delete, detach,
 * attach and rename serialize the terms to "[tokens],term" PrologData lines, change those lines,
 * parse them again with Program.resetTerm, clear the chart and call setNode. Each edit first calls
 * nodeStateManager.Change to store a snapshot for undo and redo. Trees can be saved as text or as
 * a bitmap, or written with a header file, run through the configured swipl executable and
 * reloaded from its result file.
 */
using System.Drawing.Drawing2D;
using ElriBex.ChartControl.Nodes;
using ElriBex.ChartControl.Events;
using ElriBex.ChartControl.Connectors;
using ElriBex.UMLClassEditor.ClassNodes;
using ElriBex.UMLClassEditor.ClassConnectors;

using System;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text;
using System.IO;
using System.Text.RegularExpressions;
using System.Diagnostics;

namespace ElriBex.PrologTracer
{
    /// <summary>
    /// トレース結果表示フォームクラスです。
    /// </summary>
    public partial class PrologTraceForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary>
        /// Canvas that holds every node and connector. The scroll bars do not scroll inside it;
        /// their handlers move the whole control by changing its Location.
        /// </summary>
        internal ElriBex.UMLClassEditor.UMLClassEditorChartControl.ChartControl chartControl1;
        /// <summary>
        /// Used for bitmap export, and the FileName property reports the path last chosen here, not
        /// a text save path.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog2;
        private System.Windows.Forms.VScrollBar vScrollBar1;
        private System.Windows.Forms.HScrollBar hScrollBar1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomInToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zoomOutToolStripMenuItem;
        /// <summary>
        /// Drives the hand-made double-click detection in chartControl1_NodeClick; each tick adds
        /// its interval to doubleClickTime until the system double-click time has passed.
        /// </summary>
        private System.Windows.Forms.Timer doubleClickTimer;
        /// <summary>
        /// Dialog for every text export: the save menus, the tree-only save and the save offered
        /// when the window closes all read the stream from here.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog2;
        private System.Windows.Forms.ToolStripMenuItem saveAsBmpToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsTextWithOpenedNodesToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsTextWithAllNodesToolStripMenuItem;
        /// <summary>
        /// Node menu opened by right-clicking a node; chartControl1_NodeClick shows or hides its
        /// items to suit the kind of node clicked.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem editAllToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem addToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddNegativeNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DeleteNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AndNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddProtestNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveTreeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem DetachNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddToAnotherNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddToAnotherNormalNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddToAnotherAndNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddToAnotherNegativeNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem AddToAnotherProtestNodeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsTextWithTreeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveAsTextWithOpenedNodesOfTreeToolStripMenuItem;
        /// <summary>
        /// Background menu opened by right-clicking empty chart space; it offers adding a new root
        /// tree.
        /// </summary>
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip2;
        private System.Windows.Forms.ToolStripMenuItem addRootNodeToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem editToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem undoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem redoToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openStructureToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeStructureToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem prolegToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem updateToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem1;
        private System.ComponentModel.IContainer components;

        // リソースマネージャ
        private System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(PrologTraceForm));
        // ツリーのリスト（リストのリストになっている）
        private List<object> terms;
        // ツリーに対応するandルールのリスト
        private List<Clause> andList;
        // ノードの親子関係を保持するリスト
        private List<NodeRelation> nodeRelationList;
        // ヘッダー情報のリスト
        private List<string> headerList;
        // 変更前の属性情報のハッシュ
        private System.Collections.Hashtable attributeClosedHash_ = new System.Collections.Hashtable();
        // ノード移動要求
        private SrcNode srcNode_;
        // ノード編集フラグ
        private bool selectMode_ = false;
        // 状態の管理
        private static NodeStateManager nodeStateManager = new NodeStateManager();
        private System.Collections.ArrayList contradictions = new System.Collections.ArrayList();
        private System.Collections.ArrayList deletedrules = new System.Collections.ArrayList();
        // ダブルクリック判定用の経過時間
        private int doubleClickTime;

        // 編集可能時true
        private bool editFlg = false;
        // 拒否演算子
        public const String ARROW = "=>";
        // はかつ演算子
        public const String AND = ",";
        // または演算子
        public const String OR = @"\/";
        // 否定演算子
        public const String NOT = "-";
        // 存在条件演算子
        public const String EXSIST = "Exsist";
        // 比較大なり演算子
        public const String GREATER = "Gre";
        // 比較小なり演算子
        public const String LESSER = "Les";
        // 比較同値演算子
        public const String EQUAL = "Equal";
        // PROLeg新形式フラグ
        private bool newFormat = true;
        // 現在のノード
        private ElriBex.ChartControl.Nodes.Node currentNode;
        // 現在のコネクタ
        private ElriBex.ChartControl.Connectors.Connector currentConnector;
        // 現在のポイント
        private System.Drawing.Point currentPt;
        // コネクター変更フラグ
        private bool docChange;
        // コネクター変更フラグ
        public bool ConnectMode
        {
            get
            {
                return chartControl1.ConnectMode;
            }
            set
            {
                chartControl1.ConnectMode = value;
                // The chart's own mode does not change the node icons, so each ClassNode's connect
                // icon is switched to match; other node types are left unchanged.
                foreach (ElriBex.ChartControl.Nodes.Node node in chartControl1.NodeList)
                {
                    if (node is ClassNode)
                    {
                        ((ClassNode)node).VisibleConnectIcon = value;
                    }
                }
                // Redraws so the icon change is visible at once.
                this.chartControl1.Update();
            }
        }

        // ノード編集フラグ
        public bool DocChange
        {
            get
            {
                return docChange;
            }
        }

        // ファイル名のアクセサ
        public String FileName
        {
            get
            {
                // Returns the path last chosen in the bitmap dialog; text saves use
                // saveFileDialog2 and are not reported here.
                return saveFileDialog1.FileName;
            }
        }

        // termsアクセサ
        public List<object> Terms
        {
            get
            {
                return terms;
            }
            set
            {
                // Edits replace this list with a newly parsed one instead of changing it in place,
                // so a reference taken earlier keeps the old rows.
                terms = value;
            }
        }

        // andListアクセサ
        public List<Clause> AndList
        {
            get
            {
                return andList;
            }
            set
            {
                andList = value;
            }
        }

        // headerListアクセサ
        public List<string> HeaderList
        {
            get
            {
                return headerList;
            }
            set
            {
                headerList = value;
            }
        }

        // attributeClosedHashアクセサ
        public System.Collections.Hashtable AttributeClosedHash
        {
            get
            {
                return attributeClosedHash_;
            }
            set
            {
                // Undo and redo assign the snapshot's table here and replace the object; the
                // open-structure command instead clears the current table and refills it.
                attributeClosedHash_ = value;
            }
        }

        /// <summary>
        /// プロレグ等で脱落しているクローズ以降のノードを表示するフォームのコンストラクタです。
        /// </summary>
        /// <param name="terms">エレメントのリストのリスト</param>
        /// <param name="andList">andルールのリスト</param>
        /// <param name="headerList">ヘッダー情報のリスト</param>
        public PrologTraceForm(List<object> terms, List<Clause> andList, List<string> headerList)
            : base()
        {
            // Designer setup must run first, because chartControl1 has to exist before its
            // connector list gets a handler and nodes are added.
            InitializeComponent();
  
            // 接続情報が削除されたイベントを登録する
            this.chartControl1.ConnectorList.DeleteConnector += new DeleteConnectorEventHandler(ConnectorList_DeleteConnector);
            
            // The relation list must exist before setNodeRelationList runs, since that method
            // checks it for ids already recorded.
            nodeRelationList = new List<NodeRelation>();
            Terms = terms;
            AndList = andList;
            HeaderList = headerList;
            // Parent links come from the row order of the terms; the first term of each row
            // becomes its own parent, which marks it as a root.
            setNodeRelationList(Terms);
            // Sets each entry visible and then hides its descendants, one entry at a time in list
            // order. An entry therefore ends visible only when none of its ancestors comes after
            // it in the list.
            setNodeRelationAllOpen();
            // First drawing of the tree, using the visibility just computed.
            setNode(Terms, AndList);
        }

        /// <summary>
        /// ツリーを作成・表示します。
        /// </summary>
        /// <param name="terms">エレメントのリストのリスト</param>
        /// <param name="andList">andルールのリスト</param>
        public void setNode(List<object> terms, List<Clause> andList)
        {
            // 計算用の座標
            System.Drawing.Point point = new Point(100, 100);
            // 最大値以外の履歴として保管する最大値をリーセットする	
            System.Drawing.Point checkpoint = point;
            // 前に登録したノード
            ClassNode preNode = null;
            // 属性部分のノード
            ClassNode attributeChild = null;
            // 次の行の表示用の座標を求める
            int maxHeight = 0;

            // Each row is one path through a tree. Its nodes are placed from left to right, and
            // the previous node, first node and height are reset for every row.
            foreach (List<Term> t in terms)
            {
                attributeChild = null;
                preNode = null;
                maxHeight = 0;
                foreach (Term c in t)
                {
                    // ノードが登録できるかどうか
                    bool flg = false;

                    // 親子関係組み換え用フラグ
                    bool childChange = false;

                    //現在のIDを取得する
                    string nodeid = c.UniqueID;
                    // A term whose id starts with \+ wraps a negated goal. Its id is rebuilt from
                    // the inner term in Args[0], so it matches the ids stored in the relation list
                    // and on the chart.
                    if (nodeid.StartsWith(@"\+"))
                    {
                        Term nt = (Term)c.Args[0];
                        nodeid = @"\+" + nt.UniqueID;
                    }

                    // ノードの親子関係に一致するIDがあるかどうか
                    bool relationExists = nodeRelationList.Exists(
                        delegate(NodeRelation vn)
                        {
                            return vn.NodeId == nodeid;
                        });
                    // When the node's relation flag is false the node is collapsed. The break
                    // skips it and every later term of the same row, so a hidden node also hides
                    // the rest of that path. Terms with no relation entry are drawn.
                    if (relationExists)
                    {
                        NodeRelation foundRelation = nodeRelationList.Find(
                            delegate(NodeRelation vn)
                            {
                                return vn.NodeId == nodeid;
                            });
                        if (!foundRelation.Flag)
                        {
                            break;
                        }
                    }

                    // 現在のIDをハッシュから取得する
                    ClassNode node = (ClassNode)(chartControl1.NodeList.FindNode(nodeid));
                    // When a node with this id is already on the chart, for example from the
                    // shared start of an earlier row, that node is reused and only its fail mark
                    // is updated below.
                    if (node == null)
                    {
                        node = new ClassNode();
                        node.Location = point;
                        node.Name = c.Name;
                        node.ID = c.UniqueID;
                        node.RootNodeGUID = c.RootNodeGUID;
                        if (c.Fail)
                        {
                            node.Fail = true;
                        }
                        // 条件を設定する
                        foreach (object s in c.Args)
                        {
                            node.ArgumentList.Add(s);
                        }
                        // For a negation wrapper the box shows the inner term: the name, id, root
                        // and arguments are taken from Args[0], and the id gets the \+ prefix.
                        if (node.Name.StartsWith(@"\+"))
                        {
                            Term nt = (Term)c.Args[0];
                            node.Name = nt.Name;
                            node.ID = @"\+" + nt.UniqueID;
                            node.RootNodeGUID = nt.RootNodeGUID;
                            node.ArgumentList.Clear();
                            // 条件を設定する
                            foreach (object s in nt.Args)
                            {
                                node.ArgumentList.Add(s);
                            }
                            // ノードの重なりをチェックする
                            bool nodeFlg = true;
                            // Moves the node down in 50-pixel steps until it overlaps no other
                            // node. For example, a node at y 100 that overlaps a box spanning 100
                            // to 160 is tried at 150 and then at 200.
                            while (nodeFlg)
                            {
                                nodeFlg = false;
                                foreach (ElriBex.ChartControl.Nodes.Node tempNode in chartControl1.NodeList)
                                {
                                    if (tempNode != node && tempNode.NodeIntersectsWith(new Rectangle(node.Location, node.Size)))
                                    {
                                        // 重なっていたら重ならない場所までノードを下げる
                                        node.Location = new Point(node.Location.X, node.Location.Y + 50);
                                        nodeFlg = true;
                                        break;
                                    }
                                }
                            }
                            // flg marks a negation node placed on its own; further down it gets a
                            // negative connector instead of a plain one.
                            flg = true;
                        }
                        else
                        {

                            // ルールノードの場合
                            ClassNode tempNode = null;
                            // Looks for an and-clause whose body holds this term, with the same
                            // root tree, the same text and the same Id. If that clause's head is
                            // already drawn, the head becomes this node's parent.
                            bool findFlg = false;
                            foreach (Clause cl in andList)
                            {
                                foreach (Term andt in cl.Body)
                                {
                                    // 同じルールノードの場合、かつ
                                    // 引数の構成が一緒の場合
                                    if (andt.RootNodeGUID == c.RootNodeGUID)
                                    {
                                        if (andt.ToString() == c.ToString() && andt.Id == c.Id)
                                        {
                                            Term headChildTerm = cl.Head;
                                            foreach (ClassNode tn in chartControl1.NodeList)
                                            {
                                                if (tn.ID == headChildTerm.UniqueID)
                                                {
                                                    tempNode = tn;
                                                    findFlg = true;
                                                    break;
                                                }
                                            }
                                        }
                                        else if (andt.Name == c.Name && andt.Args.Count == c.Args.Count && andt.Args.ToString() != c.Args.ToString())
                                        {
                                            Term headChildTerm = cl.Head;
                                            foreach (ClassNode tn in chartControl1.NodeList)
                                            {
                                                if (tn.ID.StartsWith(headChildTerm.Name))
                                                {
                                                    tempNode = tn;
                                                    break;
                                                }
                                            }
                                        }
                                        if (findFlg)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (findFlg)
                                {
                                    break;
                                }
                            }
                            if (tempNode != null)
                            {
                                                                // tempNode上に属性ノードがある場合の下へのシフト量を取得する
                                int addPoint = tempNode.GetNameAndArgumentsHeight() + 1;
                                for (int index = 0; index < tempNode.Child.Count; index++)
                                {
                                    addPoint += ((ClassNode)tempNode.Child[index]).GetNameAndArgumentsHeight() + 1;
                                }
                                node.Location = new Point(tempNode.Location.X, tempNode.Location.Y + addPoint);
                                tempNode.AddChild(node);
                                flg = true;
                                // childChange stops the previous node of the row from drawing a
                                // connector to this and-member, because the head already contains
                                // it.
                                childChange = true;
                            }
                        }
                        // Restores open or closed attribute states saved in attributeClosedHash_
                        // onto the term before the box is added.
                        setAttributeClosed(c);
                        chartControl1.NodeList.Add(node);
                    }
                    else
                    {
                        // ノードに登録されているエレメントのネガ属性を更新する
                        if (c.Fail)
                        {
                            // A reused node's fail mark follows the term of the row currently
                            // being drawn, so the last row that reaches the node decides it.
                            node.Fail = true;
                        }
                        else
                        {
                            node.Fail = false;
                        }

                        // ルールノードの場合
                        if (!flg)
                        {
                            // Repeats the name and arity head search for a reused node, so an
                            // and-member reached again from another row still gets no connector
                            // from the previous node.
                            ClassNode tempNode = null;
                            foreach (Clause cl in andList)
                            {
                                foreach (Term andt in cl.Body)
                                {
                                    if (andt.Name == c.Name && andt.Args.Count == c.Args.Count)
                                    {
                                        Term headChildTerm = cl.Head;
                                        foreach (ClassNode tn in chartControl1.NodeList)
                                        {
                                            if (tn.ID.StartsWith(headChildTerm.Name))
                                            {
                                                tempNode = tn;
                                                break;
                                            }
                                        }
                                        if (tempNode != null)
                                        {
                                            childChange = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // ノードのサイズを調整する
                    node.SizeSet();
                    // When this term heads an and-clause, the box is widened to the widest
                    // non-negated body member so the stacked children fit. Negated members are
                    // renamed but take no part in the width check.
                    foreach (Clause basicStatement in andList)
                    {
                        if (basicStatement.Head.RootNodeGUID == c.RootNodeGUID && basicStatement.Head.ToString() == c.ToString() && basicStatement.Head.Id == c.Id)
                        {
                            foreach (Term cand in basicStatement.Body)
                            {
                                if (cand != null)
                                {
                                    ClassNode andNode = new ClassNode();
                                    andNode.Name = cand.Name;
                                    foreach (object args in cand.Args)
                                    {
                                        andNode.ArgumentList.Add(args);
                                    }
                                    if (andNode.Name.StartsWith(@"\+"))
                                    {
                                        Term nt = (Term)cand.Args[0];
                                        andNode.Name = nt.Name;
                                        andNode.ID = @"\+" + nt.UniqueID;
                                        andNode.RootNodeGUID = nt.RootNodeGUID;
                                        andNode.ArgumentList.Clear();
                                        // 条件を設定する
                                        foreach (object s in nt.Args)
                                        {
                                            andNode.ArgumentList.Add(s);
                                        }
                                    }
                                    else
                                    {
                                        andNode.SizeSet();
                                        if (node.Size.Width < andNode.Size.Width)
                                        {
                                            Size s = node.Size;
                                            s.Width = andNode.Size.Width;
                                            node.Size = s;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    node.adjustParentChildSize();

                    // A connector from the previous node is drawn only when this node was not
                    // stacked inside an and-head.
                    if (preNode != null && childChange == false)
                    {
                        // preNodeとノードを結合する
                        if (!flg)
                        {
                            // Both ends sit 25 pixels below the node tops, running from the right
                            // edge of the previous box to the left edge of this one.
                            System.Drawing.Point preNodePoint = new System.Drawing.Point(preNode.Location.X + preNode.Width, preNode.Location.Y + 25);
                            System.Drawing.Point endpoint = new System.Drawing.Point(node.Location.X, node.Location.Y + 25);
                            ClassConnector classConnector = new ClassConnector(node, preNode, endpoint, preNodePoint);
                            classConnector.ConnectType = ConnectionType.Generalization;
                            classConnector.LineWidth = 3;
                            classConnector.initConnectPoint();
                            chartControl1.ConnectorList.Add(classConnector);
                        }
                        else
                        {
                            // Reached only for a newly created negation node. Its connector is
                            // marked negative with a shift of 10 so it can be told apart from
                            // plain links.
                            System.Drawing.Point preNodePoint = new System.Drawing.Point(preNode.Location.X + preNode.Width, preNode.Location.Y + 25);
                            System.Drawing.Point endpoint = new System.Drawing.Point(node.Location.X, node.Location.Y + 25);
                            ClassConnector classConnector = new ClassConnector(node, preNode, endpoint, preNodePoint);
                            classConnector.ConnectType = ConnectionType.Generalization;
                            classConnector.LineWidth = 3;
                            classConnector.Negative = true;
                            classConnector.Shift = 10;
                            bool endFlg = false;
                            // If the negation's token list equals that of a body member of some
                            // and-clause whose head is drawn, a connector-to-connector is added.
                            // It runs from the negation node to the link between the previous node
                            // and that head, and carries the term's protest flag. With no such
                            // match, nothing is added here.
                            foreach (Clause cl in andList)
                            {
                                foreach (Term andt in cl.Body)
                                {
                                    if (TokenEquals(c.Token, andt.Token))
                                    {
                                        ClassNode tempNode = (ClassNode)(chartControl1.NodeList.FindNode(cl.Head.UniqueID));
                                        if (tempNode != null)
                                        {
                                            System.Drawing.Point headFromPoint = new System.Drawing.Point(preNode.Location.X + preNode.Width, preNode.Location.Y + 25);
                                            System.Drawing.Point headToPoint = new System.Drawing.Point(tempNode.Location.X, tempNode.Location.Y + 25);
                                            ClassConnector cc2 = new ClassConnector(preNode, tempNode, headFromPoint, headToPoint);

                                            ConnectorToConnector connectors = new ConnectorToConnector(node, endpoint, cc2);
                                            connectors.LineWidth = 3;
                                            connectors.Negative = true;
                                            connectors.Protest = c.ProtestFlg;
                                            chartControl1.ConnectorList.Add(connectors);
                                            endFlg = true;
                                        }
                                        if (endFlg)
                                        {
                                            break;
                                        }
                                    }
                                }
                                if (endFlg)
                                {
                                    break;
                                }
                            }
                        }
                    }
                    // The next term in the row joins to this node.
                    preNode = node;
                    if (attributeChild == null)
                    {
                        attributeChild = node;
                    }

                    // 現在と一個前のIDをハッシュの対応文で作成する
                    String cid = getChildId(t, nodeid);
                    // The sibling ids are the children of every member of this node's top
                    // and-group, minus the body members of any and-clause headed by one of those
                    // children, so each branch is counted once.
                    List<String> idList = removeChildList(getAllChildList(terms, andList, nodeid), andList);
                    int childCount = idList.Count;
                    int childIndex = findNodeId(idList, cid);
                    int margin = 100;
                    // 数を比べてルールのサイズを求める
                    if (childCount != 0)
                    {
                        // 計算用の座標
                        if (childCount > 2 && childIndex != -1)
                        {
                            // With four siblings and this child at index 1, the margin is
                            // (4-1-1)*25+100 = 150, and a negation child adds (4-1+1)*25 = 100,
                            // giving 250. Fewer than three siblings keep 100. Earlier siblings
                            // therefore leave wider gaps than later ones.
                            margin = ((childCount - childIndex - 1) * 25) + 100;
                            if (cid.StartsWith(@"\+"))
                            {
                                margin += ((childCount - childIndex + 1) * 25);
                            }
                        }
                    }
                    // 表示用の座標を求める
                    if (node.Parent != null)
                    {
                        // A stacked node measures from its parent's right edge, so the next column
                        // clears the whole and-head rather than just the child.
                        point.X = node.Parent.Location.X + node.Parent.Size.Width + margin;
                    }
                    else
                    {
                        point.X = node.Location.X + node.Size.Width + margin;
                    }
                    if (maxHeight < node.Location.Y + node.Size.Height)
                    {
                        maxHeight = node.Location.Y + node.Size.Height;
                    }
                }
                // After each row, the next row starts 30 pixels below the lowest bottom of any
                // node on the chart. It starts back at the X of the starting point, which is 100.
                checkpoint.Y = 0;
                foreach (ClassNode node in chartControl1.NodeList)
                {
                    // ノード達の最大値を調べる
                    if (checkpoint.Y < node.Location.Y + node.Size.Height)
                    {
                        checkpoint.Y = node.Location.Y + node.Size.Height;
                    }
                }
                // ノード達の最大値から30ピクセル下を次の行の計算用座標とする
                point.X = checkpoint.X;
                point.Y = checkpoint.Y + 30;
            }
            // 画面を更新する
            resizeScrollBar(false);
            // Grows the chart so that no node sticks out past an edge, then redraws once.
            dragDropAfterResize(chartControl1.NodeList);
            chartControl1.Update();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the scroll ranges from the chart's scaled size minus the visible form area. For
        /// example, a chart 2000 wide at scale 1.0 in an 800-wide form gives hvalue 1200,
        /// LargeChange 60 and Maximum 1260. When the chart fits, the bar is set back to 0.
        /// </summary>
        public void resizeScrollBar(bool update)
        {
            int hvalue = (int)(chartControl1.Size.Width * chartControl1.DrawScale) - Size.Width;
            // The menu strip height is subtracted because the chart is shown below the menu.
            int vvalue = (int)(chartControl1.Size.Height * chartControl1.DrawScale) - (Size.Height - this.menuStrip1.Size.Height);
            if (hvalue > 0)
            {
                hScrollBar1.Maximum = hvalue;
                hScrollBar1.LargeChange = hvalue / 20;
                // Adding LargeChange to Maximum lets the thumb travel the full hvalue, since
                // WinForms stops Value at Maximum minus LargeChange plus one.
                hScrollBar1.Maximum += hScrollBar1.LargeChange;
            }
            else
            {
                hScrollBar1.Value = 0;
                hScrollBar1.Maximum = 0;
            }
            if (vvalue > 0)
            {
                vScrollBar1.Maximum = vvalue;
                vScrollBar1.LargeChange = vvalue / 20;
                vScrollBar1.Maximum += vScrollBar1.LargeChange;
            }
            else
            {
                vScrollBar1.Value = 0;
                vScrollBar1.Maximum = 0;
            }
            if (update)
            {
                chartControl1.Update();
            }
        }

        /// <summary>
        /// Enlarges the chart when a node crosses an edge, leaving 250 pixels to spare. Overflow to
        /// the right or bottom only grows the chart; overflow at the top or left also shifts every
        /// node inward. For example, a node at Left -40 adds 290 to the width and moves all nodes
        /// 290 right, so it lands at X 250.
        /// </summary>
        public void dragDropAfterResize(ElriBex.ChartControl.Nodes.Node mvNode, bool update)
        {
            // 作成するコントロールの大きさの上限値
            int maxSize = 250;

            // 右にはみ出したら
            if (mvNode.Right > chartControl1.Width - this.vScrollBar1.Width)
            {
                chartControl1.Size = new Size(mvNode.Right + maxSize, chartControl1.Height);
                resizeScrollBar(false);
                if (update)
                {
                    // With update set, scrolls to the far end so the node just moved stays in
                    // view.
                    hScrollBar1.Value = hScrollBar1.Maximum - hScrollBar1.LargeChange;
                }
            }

            // 下にはみ出したら
            if (mvNode.Bottom > chartControl1.Height - this.hScrollBar1.Height - this.menuStrip1.Size.Height)
            {
                chartControl1.Size = new Size(chartControl1.Width, mvNode.Bottom + maxSize);
                resizeScrollBar(false);
                if (update)
                {
                    vScrollBar1.Value = vScrollBar1.Maximum - vScrollBar1.LargeChange;
                }
            }

            // ChartControlの移動量
            int moveValue;

            // 上にはみ出したら
            if (mvNode.Top < 0)
            {
                moveValue = maxSize - mvNode.Top;
                chartControl1.Size = new Size(chartControl1.Width, chartControl1.Height + moveValue);
                resizeScrollBar(false);
                foreach (ElriBex.ChartControl.Nodes.Node node in chartControl1.NodeList)
                {
                    node.Location = new Point(node.Location.X, node.Location.Y + moveValue);
                }
                if (update)
                {
                    // Every node has just been moved down, so the view scrolls back to the top,
                    // where the moved node now is.
                    vScrollBar1.Value = vScrollBar1.Minimum;
                }
            }

            // 左にはみ出したら
            if (mvNode.Left < 0)
            {
                moveValue = maxSize - mvNode.Left;
                chartControl1.Size = new Size(chartControl1.Width + moveValue, chartControl1.Height);
                resizeScrollBar(false);
                foreach (ElriBex.ChartControl.Nodes.Node node in chartControl1.NodeList)
                {
                    node.Location = new Point(node.Location.X + moveValue, node.Location.Y);
                }
                if (update)
                {
                    // Every node has just been moved right, so the view scrolls back to the left
                    // edge.
                    hScrollBar1.Value = hScrollBar1.Minimum;
                }
            }

            if (update)
            {
                chartControl1.Update();
            }
        }

        /// <summary>
        /// Finds the rightmost, bottommost, leftmost and topmost nodes and runs the single-node
        /// check for each with drawing suspended, so the chart is drawn only once. Right and bottom
        /// are handled first. The later left and top shifts widen the chart by the same amount they
        /// move the nodes, so the room added on the right is kept.
        /// </summary>
        public void dragDropAfterResize(ArrayList mvNodeList)
        {
            if (mvNodeList == null || mvNodeList.Count == 0)
            {
                return;
            }
            ElriBex.ChartControl.Nodes.Node rightNode = null;
            ElriBex.ChartControl.Nodes.Node leftNode = null;
            ElriBex.ChartControl.Nodes.Node topNode = null;
            ElriBex.ChartControl.Nodes.Node bottomNode = null;
            foreach (ElriBex.ChartControl.Nodes.Node mvNode in mvNodeList)
            {
                if (rightNode == null)
                {
                    rightNode = mvNode;
                    leftNode = mvNode;
                    topNode = mvNode;
                    bottomNode = mvNode;
                }
                else
                {
                    if (rightNode.Right < mvNode.Right) rightNode = mvNode;
                    if (bottomNode.Bottom < mvNode.Bottom) bottomNode = mvNode;
                    if (topNode.Top > mvNode.Top) topNode = mvNode;
                    if (leftNode.Left > mvNode.Left) leftNode = mvNode;
                }
            }
            // CancelDraw keeps the four resizes from each repainting the chart; it is switched off
            // before the single Update.
            chartControl1.CancelDraw = true;
            dragDropAfterResize(rightNode, false);
            dragDropAfterResize(bottomNode, false);
            dragDropAfterResize(leftNode, false);
            dragDropAfterResize(topNode, false);
            chartControl1.CancelDraw = false;
            chartControl1.Update();
        }

        public void debug()
        {
            
            ClassNode n1 = new ClassNode();
            ClassNode n2 = new ClassNode();
            ClassNode n3 = new ClassNode();
            ClassNode n4 = new ClassNode();

            n1.Location = new Point(1,1);
            n2.Location = new Point(100, 100);
            n3.Location = new Point(150, 150);
            n4.Location = new Point(200, 200);

            n1.Name = "Class1";
            n2.Name = "Class2";
            n3.Name = "Class3";
            n4.Name = "Class4";

            chartControl1.NodeList.Add(n1);
            chartControl1.NodeList.Add(n2);
            chartControl1.NodeList.Add(n3);
            chartControl1.NodeList.Add(n4);
        }

        /// <summary>
        /// ルールの親子関係のリストを作成する
        /// </summary>
        private void setNodeRelationList(List<object> terms)
        {
            // Hidden is the default view, so only roots start expanded when this overload is used.
            setNodeRelationList(terms, false);
        }

        /// <summary>
        /// ルールの親子関係のリストを作成する
        /// </summary>
        private void setNodeRelationList(List<object> terms, bool defaultView)
        {
            // Records each term's parent as the term before it in its row; the first term is its
            // own parent. Only the first time an id is met is recorded, so a node reached by
            // several rows keeps the parent from the first of them. New non-root entries take
            // defaultView as their visibility, and roots are always visible.
            ClassNode parent = null;
            foreach (List<Term> t in terms)
            {
                parent = null;
                foreach (Term c in t)
                {
                    NodeRelation relation = new NodeRelation();
                    // 現在のIDを取得する
                    String nodeid = c.UniqueID;
                    if (nodeid.StartsWith(@"\+"))
                    {
                        // 引数に現在のIDを取得する
                        Term nt = (Term)c.Args[0];
                        nodeid = @"\+" + nt.UniqueID;
                    }
                    // Uses the id of the chart node if one is drawn, otherwise builds a temporary
                    // node the same way setNode does, only to work out the id.
                    ClassNode node = (ClassNode)(chartControl1.NodeList.FindNode(nodeid));
                    if (node == null)
                    {
                        node = new ClassNode();
                        node.Name = c.Name;
                        node.ID = c.UniqueID;
                        node.RootNodeGUID = c.RootNodeGUID;
                        if (node.Name.StartsWith(@"\+"))
                        {
                            Term nt = (Term)c.Args[0];
                            node.Name = nt.Name;
                            node.ID = @"\+" + nt.UniqueID;
                            node.RootNodeGUID = nt.RootNodeGUID;
                        }
                    }
                    // ノードのルールIDを取得する
                    relation.NodeId = node.ID;
                    if (parent == null)
                    {
                        // 親ノードがない場合は自分を親とする
                        relation.ParentId = node.ID;
                    }
                    else
                    {
                        relation.ParentId = parent.ID;
                    }
                    // ノードIDがnodeRelationListに格納されているか調べる
                    bool flg = nodeRelationList.Exists(
                        delegate(NodeRelation vn)
                        {
                            return vn.NodeId == relation.NodeId;
                        });
                    // Entries that already exist keep their parent and visibility, which lets
                    // callers rerun this after an edit without resetting what the user had
                    // expanded.
                    if (!flg)
                    {
                        relation.Flag = defaultView;
                        // 自分が親なら表示する
                        if (relation.NodeId == relation.ParentId)
                        {
                            relation.Flag = true;
                        }
                        // ノードの親子関係を格納する
                        nodeRelationList.Add(relation);
                    }
                    // 一個前のノードを格納する
                    parent = node;
                }
            }
        }

        /// <summary>
        /// ルールの親子関係のリストを作成する
        /// </summary>
        private void setNodeRelation()
        {
            // Expands or collapses the children of currentNode. Roots are forced visible. The
            // first child found sets the new state to the opposite of its own flag, and every
            // child then takes that same state; collapsing also hides all their descendants.
            // currentNode must be set, otherwise the loop stops after the first entry.
            bool flg = true;
            // 現在のノード親子関係を更新する
            bool nodeFlg = true;
            foreach (NodeRelation vn in nodeRelationList)
            {
                if (vn.NodeId == vn.ParentId)
                {
                    vn.Flag = true;
                }
                if (currentNode == null)
                {
                    break;
                }
                // 自分が現在のノードの子供だったら
                if (vn.NodeId != vn.ParentId && vn.ParentId == currentNode.ID)
                {
                    if (nodeFlg)
                    {
                        flg = !vn.Flag;
                        nodeFlg = false;
                    }
                    vn.Flag = flg;
                    if (!flg)
                    {
                        // 子供を全て表示しないようにする
                        setChildNodeRelation(vn.NodeId, false);
                    }
                }
            }
        }
        /// <summary>
        /// ルールの親子関係のリストを表示しない状態で作成する
        /// </summary>
        private void setNodeRelationAllOpen()
        {
            // 現在のノード親子関係を更新する
            foreach (NodeRelation vn in nodeRelationList)
            {
                // 全て表示状態で作成する
                vn.Flag = true;
                // 子供を全て表示する
                setChildNodeRelation(vn.NodeId, true);
            }
        }

        /// <summary>
        /// Sets Flag to false on every entry whose ParentId chain leads to id, searching depth
        /// first. Self-parented roots are skipped, so the recursion stops at them.
        /// </summary>
        private void setChildNodeRelation(String id, bool flg)
        {
            foreach (NodeRelation vn in nodeRelationList)
            {
                // 自分が現在のノードの子供だったら
                if (vn.NodeId != vn.ParentId && id == vn.ParentId)
                {
                    vn.Flag = false;
                    setChildNodeRelation(vn.NodeId, false);
                }
            }
        }

        // ノードを編集する
        private void editNode()
        {
            // Edits the whole term of currentNode. The term is found in terms, or the inner term
            // for a negation wrapper. The user retypes it, every matching term in the same tree is
            // rewritten, relation ids that change are renamed, and the model is rebuilt from its
            // text. targetTerm stays a string when nothing matches, and the method then returns.
            Object targetTerm = "";
            bool findFlg = false;
            foreach (List<Term> t in terms)
            {
                foreach (Term c in t)
                {
                    if (currentNode.ID.ToString() == c.UniqueID)
                    {
                        targetTerm = c;
                        findFlg = true;
                        break;
                    }
                    if (c.ToString().StartsWith(@"\+"))
                    {
                        Term nt = (Term)c.Args[0];
                        if (currentNode.ID.ToString() == @"\+" + nt.UniqueID)
                        {
                            targetTerm = nt;
                            break;
                        }
                    }
                }
                if (findFlg)
                {
                    break;
                }
            }
            if (targetTerm is string && (string)targetTerm == "")
            {
                return;
            }
            // 編集対象（ターム情報の場合は複製）
            Object editTarget;
            if (targetTerm is string)
            {
                editTarget = targetTerm;
            }
            else
            {
                // Works on a clone, so neither the dialog nor the comparisons below touch the live
                // term before the user confirms.
                editTarget = ((Term)targetTerm).Clone();
            }
            // ノード編集フォームを作成する
            NodeEditDialog nodeEditDialog = new NodeEditDialog(editTarget.ToString(), false);

            if (nodeEditDialog.ShowDialog() == DialogResult.OK)
            {
                // The snapshot is taken only after OK, so cancelling the dialog adds no undo step.
                nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
                String s = nodeEditDialog.NodeText;
                Term currentTerm = getTerm(currentNode.ID.ToString());
                if (currentTerm == null)
                {
                    return;
                }
                // True when a Prolog variable, meaning a name starting with an uppercase letter or
                // underscore, is replaced by a non-variable. In that case only the terms chosen by
                // getVariableUpdateTerm are rewritten.
                bool variableUpdated = false;
                if (editTarget is string)
                {
                    variableUpdated = checkVariableUpdated(currentTerm, (string)editTarget, s);
                }
                else if (editTarget is Term)
                {
                    variableUpdated = checkVariableUpdated(currentTerm, (Term)editTarget, CreateTerm(s));
                }
                List<Term> updateTermList = getVariableUpdateTerm(currentTerm, variableUpdated);
                foreach (List<Term> t in terms)
                {
                    foreach (Term c in t)
                    {
                        if (editTarget is string)
                        {
                            // oの時は引数一個目が同じかどうかを調べるためスキップする
                            if (editTarget.Equals("o") || editTarget.Equals("x") || editTarget.Equals("u"))
                            {
                                if (currentNode.ID.ToString() != getTermNodeid(c))
                                {
                                    continue;
                                }
                            }
                        }
                        // Edits stay inside the tree of the clicked node.
                        if (currentTerm.RootNodeGUID != c.RootNodeGUID)
                        {
                            continue;
                        }
                        if (variableUpdated)
                        {
                            if (!containsTerm(updateTermList, c))
                            {
                                continue;
                            }
                        }
                        // termsを更新する
                        String oldNodeId = getTermNodeid(c);
                        String newNodeId = getTermNodeid(c);
                        if (editTarget is string)
                        {
                            Term tempReplaceTerm = termAttributeReplace(c, (string)editTarget, s);
                            if (variableUpdated)
                            {
                                // 変数になった場合は変更前の記号をuに変更
                                tempReplaceTerm = replaceSpecialCharacter(tempReplaceTerm, "u");
                            }
                            newNodeId = getTermNodeid(tempReplaceTerm);
                        }
                        else if (editTarget is Term)
                        {
                            // termReplace returns a string when the matched term turns into an
                            // atom, and only the term's name is changed then.
                            object tempReplaceTerm = termReplace(c, (Term)editTarget, CreateTerm(s));
                            if (tempReplaceTerm is string)
                            {
                                if (variableUpdated)
                                {
                                    // 変数になった場合は変更前の記号をuに変更
                                    if (c.Name.Equals("o") || c.Name.Equals("x"))
                                    {
                                        c.Name = "u";
                                    }
                                    else
                                    {
                                        c.Name = (string)tempReplaceTerm;
                                    }
                                }
                                else
                                {
                                    c.Name = (string)tempReplaceTerm;
                                }
                                newNodeId = getTermNodeid(c);
                            }
                            else
                            {
                                if (variableUpdated)
                                {
                                    // 変数になった場合は変更前の記号をuに変更
                                    newNodeId = getTermNodeid(replaceSpecialCharacter((Term)tempReplaceTerm, "u"));
                                }
                                else
                                {
                                    newNodeId = getTermNodeid((Term)tempReplaceTerm);
                                }
                            }
                        }
                        if (oldNodeId != newNodeId)
                        {
                            // Renames the node both where it is a child and where it is a parent,
                            // so expanded and collapsed states carry over to the new id.
                            changeNodeRelation(oldNodeId, newNodeId);
                        }
                    }
                }
                // ツリーの木を更新する
                List<PrologData> data = getDataList(currentTerm.RootNodeGUID);
                Program program = new Program();
                program.resetTerm(data);
                chartControl1.NodeList.Clear();
                chartControl1.ConnectorList.Clear();
                Terms = program.Terms;
                AndList = program.AndList;
                setNode(program.Terms, program.AndList);
            }
        }
		
        /// <summary>
        /// ChartControlのクリック時に呼び出される関数
        /// </summary>
        private void chartControl1_ChartClick(object sender, ChartClickEventArgs e)
        {
            // A click on empty chart space clears currentNode. A right click cancels target
            // selection when it is active and otherwise opens the background menu.
            currentPt = new System.Drawing.Point(e.MouseEvent.X, e.MouseEvent.Y);
            currentNode = null;
            if (e.MouseEvent.Button == MouseButtons.Right)
            {
                if (selectMode_)
                {
                    selectMode_ = false;
                    resetSelectable();
                    return;
                }
                contextMenuStrip2.Show(Control.MousePosition);
            }
        }

        private void doubleClickTimer_Tick(object sender, EventArgs e)
        {
            // Adds each tick's interval to the count. Once the count passes the system
            // double-click time, the timer stops and the count returns to zero, so the next click
            // counts as a first click again.
            doubleClickTime += doubleClickTimer.Interval;
            if (doubleClickTime > doubleClickInterval)
            {
                doubleClickTimer.Stop();
                doubleClickTime = 0;
            }
        }

        /// <summary>
        /// Read once, when the form is created, from the system double-click setting in
        /// milliseconds.
        /// </summary>
        private int doubleClickInterval = SystemInformation.DoubleClickTime;

        /// <summary>
        /// ノードのクリック時に呼び出される関数
        /// </summary>
        private void chartControl1_NodeClick(object sender, NodeClickEventArgs e)
        {
            // Handles every node click. A right click sets up and shows the node menu, or cancels
            // target selection. A click in selection mode on a highlighted node attaches the
            // remembered source there. Otherwise a second click within the double-click window
            // toggles expansion, and a single left click toggles the attribute under the mouse.
            currentNode = e.Node;
            currentPt = new System.Drawing.Point(e.MouseEvent.X, e.MouseEvent.Y);
            // マウスイベントが右クリックの時
            if (e.MouseEvent.Button == MouseButtons.Right)
            {
                // Defaults for the node menu: delete and detach are shown, tree save and attach
                // elsewhere are hidden. The branches below change these for the kind of node
                // clicked.
                DeleteNodeToolStripMenuItem.Enabled = true;
                DeleteNodeToolStripMenuItem.Visible = true;
                saveTreeToolStripMenuItem.Enabled = false;
                saveTreeToolStripMenuItem.Visible = false;
                DetachNodeToolStripMenuItem.Enabled = true;
                DetachNodeToolStripMenuItem.Visible = true;
                AddToAnotherNodeToolStripMenuItem.Enabled = false;
                AddToAnotherNodeToolStripMenuItem.Visible = false;

                // A negation node cannot take negative, and or protest children.
                if (currentNode.ID.ToString().StartsWith(@"\+"))
                {
                    AddNegativeNodeToolStripMenuItem.Enabled = false;
                    AddNegativeNodeToolStripMenuItem.Visible = false;
                    AndNodeToolStripMenuItem.Enabled = false;
                    AndNodeToolStripMenuItem.Visible = false;
                    AddProtestNodeToolStripMenuItem.Enabled = false;
                    AddProtestNodeToolStripMenuItem.Visible = false;
                    saveTreeToolStripMenuItem.Enabled = false;
                    saveTreeToolStripMenuItem.Visible = false;
                }
                else
                {
                    bool flg = true;
                    AddProtestNodeToolStripMenuItem.Enabled = false;
                    AddProtestNodeToolStripMenuItem.Visible = false;
                    // Protest is offered only when the node is followed by a child in some row.
                    List<String> childList = getChildList(terms, currentNode.ID.ToString());
                    if (childList.Count > 0)
                    {
                        AddProtestNodeToolStripMenuItem.Enabled = true;
                        AddProtestNodeToolStripMenuItem.Visible = true;
                    }
                    Term termChk = getTerm(currentNode.ID.ToString());
                    // A one-token term is a tree root. It cannot take negative or and children and
                    // cannot be detached, but it can be saved on its own. It can be deleted or
                    // attached to another node only when more than one root exists.
                    if (termChk.Token.Count == 1)
                    {
                        flg = false;
                        if (getRootNodeCount() == 1)
                        {
                            DeleteNodeToolStripMenuItem.Enabled = false;
                            DeleteNodeToolStripMenuItem.Visible = false;
                            AddToAnotherNodeToolStripMenuItem.Enabled = false;
                            AddToAnotherNodeToolStripMenuItem.Visible = false;
                        }
                        else
                        {
                            AddToAnotherNodeToolStripMenuItem.Enabled = true;
                            AddToAnotherNodeToolStripMenuItem.Visible = true;
                        }
                        saveTreeToolStripMenuItem.Enabled = true;
                        saveTreeToolStripMenuItem.Visible = true;
                        DetachNodeToolStripMenuItem.Enabled = false;
                        DetachNodeToolStripMenuItem.Visible = false;
                    }
                    AddNegativeNodeToolStripMenuItem.Enabled = flg;
                    AddNegativeNodeToolStripMenuItem.Visible = flg;
                    AndNodeToolStripMenuItem.Enabled = flg;
                    AndNodeToolStripMenuItem.Visible = flg;

                }

                // A right click during target selection cancels the selection instead of opening
                // the menu.
                if (selectMode_)
                {
                    // 移動先ノード選択モードを解除する
                    selectMode_ = false;
                    resetSelectable();
                }
                else
                {
                    // 右クリックメニュー表示
                    contextMenuStrip1.Show(Control.MousePosition);
                }
            }
            // 移動先ノード選択モードのとき
            if (selectMode_)
            {
                // 移動先ノードか
                if (((ClassNode)currentNode).Selectable)
                {
                    // 移動元ノードがない場合は何もしない
                    if (srcNode_ == null)
                    {
                        return;
                    }
                    else if (srcNode_ != null)
                    {
                        // ノード情報を移動させる処理
                        attachNode();
                        // 移動終了
                        srcNode_ = null;
                        // 移動先ノード選択モードを解除する
                        selectMode_ = false;
                        resetSelectable();
                    }
                }
            }
            else
            {
                // ダブルクリックと判断したかどうか
                bool doubleClickJudge = false;
                // The first click starts the timer and sets the count to 1. A click that arrives
                // before the tick handler resets the count to zero is treated as a double click.
                if (doubleClickTime == 0)
                {
                    doubleClickTimer.Start();
                    doubleClickTime = 1;
                }
                else
                {
                    doubleClickJudge = true;
                }
                if (doubleClickJudge)
                {
                    // Double clicks count only over a spot where NodeEnter set the hand cursor,
                    // meaning an expand mark or an attribute.
                    if (this.Cursor != Cursors.Hand)
                    {
                        return;
                    }
                    doubleClickTimer.Stop();
                    doubleClickTime = 0;
                    chartControl1_NodeDoubleClick(sender, e);
                }
                if (!doubleClickJudge)
                {
                    // A single click acts only with the left button and over a hand-cursor spot.
                    if (e.MouseEvent.Button != MouseButtons.Left || this.Cursor != Cursors.Hand)
                    {
                        return;
                    }
                    attributeClick(sender, e);
                }
            }
        }

        /// <summary>
        /// Opens every closed attribute on every node. A first pass only checks whether anything is
        /// closed, so an undo snapshot is taken only when there is work to do. The second pass
        /// clears AttributeClosed down each argument tree and stores a clone of each affected term.
        /// The stored clones then replace attributeClosedHash_, so setAttributeClosed brings the
        /// open state back when the chart is redrawn.
        /// </summary>
        private void openStructureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool updateFlg = false;
            Hashtable tempAttributeClosedHash = new Hashtable();
            for (int index = 0; index < chartControl1.NodeList.Count; index++)
            {
                ClassNode updateNode = ((ClassNode)chartControl1.NodeList[index]);
                List<object> tl = updateNode.getAttributeTermList();
                foreach (object o in tl)
                {
                    // エレメント情報のオブジェクトがstring型はunknowではない場合(string型は'unknow'属性の場合string型のため)
                    if (!(o is string) && !(o is bool) && o != null)
                    {
                        Term attributeTerm = (Term)o;
                        // 更新するターム情報を取得する
                        Term term = getTerm(updateNode.ID.ToString());
                        // A node that has no matching term stops the whole command, and nothing is
                        // changed.
                        if (term == null)
                        {
                            return;
                        }
                        if (attributeTerm.AttributeClosed)
                        {
                            updateFlg = true;
                        }
                        // Once one closed attribute is found, the deeper search is skipped for the
                        // remaining attributes.
                        if (!updateFlg)
                        {
                            foreach (object childArgument in attributeTerm.Args)
                            {
                                updateFlg |= checkUpdateOpenStructureSub(childArgument);
                            }
                        }
                    }
                }
            }
            if (updateFlg)
            {
                nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
                for (int index = 0; index < chartControl1.NodeList.Count; index++)
                {
                    ClassNode updateNode = ((ClassNode)chartControl1.NodeList[index]);
                    List<object> tl = updateNode.getAttributeTermList();
                    foreach (object o in tl)
                    {
                        if (!(o is string) && !(o is bool) && o != null)
                        {
                            Term attributeTerm = (Term)o;
                            Term term = getTerm(updateNode.ID.ToString());
                            if (term == null)
                            {
                                return;
                            }
                            if (attributeTerm.AttributeClosed)
                            {
                                attributeTerm.AttributeClosed = false;
                                // The clone is taken after the flag is cleared, so the stored copy
                                // records the open state.
                                tempAttributeClosedHash[updateNode.ID.ToString()] = term.Clone();
                            }
                            foreach (object childArgument in attributeTerm.Args)
                            {
                                tempAttributeClosedHash = updateOpenStructureSub(updateNode.ID.ToString(), childArgument, tempAttributeClosedHash);
                            }
                        }
                    }
                }
                // The existing table object is cleared and refilled rather than replaced, so other
                // references to it see the new contents.
                attributeClosedHash_.Clear();
                foreach (DictionaryEntry entry in tempAttributeClosedHash)
                {
                    attributeClosedHash_[entry.Key] = entry.Value;
                }
                chartControl1.NodeList.Clear();
                chartControl1.ConnectorList.Clear();
                setNode(Terms, AndList);
            }
        }

        /// <summary>
        /// Depth-first search for any closed Term below obj. Strings, bools and nulls count as
        /// leaves with nothing to open.
        /// </summary>
        private bool checkUpdateOpenStructureSub(Object obj)
        {
            bool updateFlg = false;
            if (!(obj is string) && !(obj is bool) && obj != null)
            {
                Term attributeTermChild = (Term)obj;
                if (attributeTermChild.AttributeClosed)
                {
                    return true;
                }
                foreach (object childArgument in attributeTermChild.Args)
                {
                    updateFlg = checkUpdateOpenStructureSub(childArgument);
                    if (updateFlg)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Opens every closed Term below obj, stores a clone of the node's term under id for each
        /// one, and returns the same table to the caller.
        /// </summary>
        private Hashtable updateOpenStructureSub(string id, Object obj, Hashtable tempAttributeClosedHash)
        {
            if (!(obj is string) && !(obj is bool) && obj != null)
            {
                Term attributeTermChild = (Term)obj;
                Term codeTermChild = getTerm(id);
                // Without a term for id there is nothing to store, and the table comes back
                // unchanged.
                if (codeTermChild == null)
                {
                    return tempAttributeClosedHash;
                }
                if (attributeTermChild.AttributeClosed)
                {
                    attributeTermChild.AttributeClosed = false;
                    tempAttributeClosedHash[id] = codeTermChild.Clone();
                }
                foreach (object childArgument in attributeTermChild.Args)
                {
                    tempAttributeClosedHash = updateOpenStructureSub(id, childArgument, tempAttributeClosedHash);
                }
            }
            return tempAttributeClosedHash;
        }

        /// <summary>
        /// Closes every open attribute on every node, the mirror of opening. A first pass checks
        /// for work before the undo snapshot is taken. Afterwards attributeClosedHash_ is emptied,
        /// so no stored state reopens anything on redraw.
        /// </summary>
        private void closeStructureToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            bool updateFlg = false;
            for (int index = 0; index < chartControl1.NodeList.Count; index++)
            {
                ClassNode updateNode = ((ClassNode)chartControl1.NodeList[index]);
                List<object> tl = updateNode.getAttributeTermList();
                foreach (object o in tl)
                {
                    // エレメント情報のオブジェクトがstring型はunknowではない場合
                    if (!(o is string) && !(o is bool) && o != null)
                    {
                        Term attributeTerm = (Term)o;
                        // 更新するターム情報を取得する
                        Term term = getTerm(updateNode.ID.ToString());
                        if (term == null)
                        {
                            return;
                        }
                        if (!attributeTerm.AttributeClosed)
                        {
                            updateFlg = true;
                        }
                        if (!updateFlg)
                        {
                            foreach (object childArgument in attributeTerm.Args)
                            {
                                updateFlg |= checkUpdateCloseStructureSub(childArgument);
                            }
                        }
                    }
                }
            }
            if (updateFlg)
            {
                nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
                for (int index = 0; index < chartControl1.NodeList.Count; index++)
                {
                    ClassNode updateNode = ((ClassNode)chartControl1.NodeList[index]);
                    List<object> tl = updateNode.getAttributeTermList();
                    foreach (object o in tl)
                    {
                        if (!(o is string) && !(o is bool) && o != null)
                        {
                            Term attributeTerm = (Term)o;
                            Term term = getTerm(updateNode.ID.ToString());
                            if (term == null)
                            {
                                return;
                            }
                            if (!attributeTerm.AttributeClosed)
                            {
                                attributeTerm.AttributeClosed = true;
                            }
                            foreach (object childArgument in attributeTerm.Args)
                            {
                                updateCloseStructureSub(updateNode.ID.ToString(), childArgument);
                            }
                        }
                    }
                }
                attributeClosedHash_.Clear();
                chartControl1.NodeList.Clear();
                chartControl1.ConnectorList.Clear();
                setNode(Terms, AndList);
            }
        }

        /// <summary>
        /// Depth-first search for any open Term below obj. Strings, bools and nulls are leaves.
        /// </summary>
        private bool checkUpdateCloseStructureSub(Object obj)
        {
            bool updateFlg = false;
            if (!(obj is string) && !(obj is bool) && obj != null)
            {
                Term attributeTermChild = (Term)obj;
                if (!attributeTermChild.AttributeClosed)
                {
                    return true;
                }
                foreach (object childArgument in attributeTermChild.Args)
                {
                    updateFlg = checkUpdateCloseStructureSub(childArgument);
                    if (updateFlg)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Sets AttributeClosed on every Term below obj. Unlike the opening version it stores
        /// nothing, because the table is emptied afterwards.
        /// </summary>
        private void updateCloseStructureSub(string id, Object obj)
        {
            if (obj is string)
            {
                return;
            }
            if (obj is bool)
            {
                return;
            }
            if (obj != null)
            {
                Term attributeTermChild = (Term)obj;
                Term codeTermChild = getTerm(id);
                if (codeTermChild == null)
                {
                    return;
                }
                if (!attributeTermChild.AttributeClosed)
                {
                    attributeTermChild.AttributeClosed = true;
                }
                foreach (object childArgument in attributeTermChild.Args)
                {
                    updateCloseStructureSub(id, childArgument);
                }
            }
        }

        /// <summary>
        /// Toggles the attribute under the mouse. getAttributeName gives a string over plain text
        /// and a bool over the expand mark, and both are ignored here; only a Term is toggled.
        /// Opening stores a clone of the node's term in attributeClosedHash_ under the node id, and
        /// closing removes that entry. The chart is then rebuilt so the box sizes follow the new
        /// state.
        /// </summary>
        private void attributeClick(object sender, NodeClickEventArgs e)
        {
            if (e != null && currentNode != null)
            {
                ClassNode classNode = (ClassNode)(this.chartControl1.NodeList.FindNode(currentNode.ID.ToString()));
                // 現在のマウスの座標でattributeNameを再設定する
                Object obj = classNode.getAttributeName(currentPt);
                if (obj is string)
                {
                    return;
                }
                if (obj is bool)
                {
                    return;
                }
                if (obj != null)
                {
                    // The snapshot is taken before the flag changes, so undo restores the previous
                    // open state.
                    nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
                    Term attributeTerm = (Term)obj;
                    if (attributeTerm.AttributeClosed)
                    {
                        // 更新するターム情報を取得する
                        Term term = getTerm(currentNode.ID.ToString());
                        if (term == null)
                        {
                            return;
                        }
                        attributeTerm.AttributeClosed = false;
                        attributeClosedHash_[currentNode.ID.ToString()] = term.Clone();
                    }
                    else
                    {
                        attributeTerm.AttributeClosed = true;
                        attributeClosedHash_.Remove(currentNode.ID.ToString());
                    }
                    chartControl1.NodeList.Clear();
                    chartControl1.ConnectorList.Clear();
                    setNode(Terms, AndList);
                }
            }
        }

        private void setAttributeClosed(Term term)
        {
            if (term == null)
            {
                return;
            }
            // The negation-aware node id is the key under which attributeClick and the structure
            // commands store their clones.
            string id = getTermNodeid(term);
            if (id == null || id.Length == 0)
            {
                return;
            }
            setAttributeClosed(term, id);
        }

        /// <summary>
        /// Copies the saved open or closed flags from the clone stored for id onto term and its
        /// argument tree, position by position. Without a stored entry the term keeps its own
        /// flags.
        /// </summary>
        private void setAttributeClosed(Term term, string id)
        {
            if (id == null || id.Length == 0)
            {
                return;
            }
            if (attributeClosedHash_[id] == null)
            {
                return;
            }
            Term tempTerm = (Term)attributeClosedHash_[id];
            if (tempTerm != null)
            {
                if (term.AttributeClosed != tempTerm.AttributeClosed)
                {
                    term.AttributeClosed = tempTerm.AttributeClosed;
                }
                // Arguments are paired by index, so the stored clone must have at least as many
                // arguments as term.
                for (int i = 0; i < term.Args.Count; i++)
                {
                    setAttributeClosedSub(term.Args[i], tempTerm.Args[i]);
                }
            }
        }

        /// <summary>
        /// Recurses only where both sides are Terms. A string or a null on either side ends that
        /// branch.
        /// </summary>
        private void setAttributeClosedSub(Object term, Object tempTerm)
        {
            if (term != null && term is Term && tempTerm != null && tempTerm is Term)
            {
                if (((Term)term).AttributeClosed != ((Term)tempTerm).AttributeClosed)
                {
                    ((Term)term).AttributeClosed = ((Term)tempTerm).AttributeClosed;
                }
                for (int i = 0; i < ((Term)term).Args.Count; i++)
                {
                    setAttributeClosedSub(((Term)term).Args[i], ((Term)tempTerm).Args[i]);
                }
            }
        }

        private void chartControl1_NodeDoubleClick(object sender, NodeClickEventArgs e)
        {
            // A double click on the expand mark, where getAttributeName returns a bool, toggles
            // the node's children through setNodeRelation and redraws. A double click anywhere
            // else does nothing.
            ClassNode classNode = (ClassNode)(this.chartControl1.NodeList.FindNode(currentNode.ID.ToString()));
            // 現在のマウスの座標でattributeNameを再設定する
            Object obj = classNode.getAttributeName(currentPt);
            if (obj is bool)
            {
                nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
                // ダブルクリックでノードの表示状態を更新する
                chartControl1.NodeList.Clear();
                chartControl1.ConnectorList.Clear();
                setNodeRelation();
                setNode(Terms, AndList);
            }
        }

        private void chartControl1_NodeEnter(object sender, NodeEnterEventArgs e)
        {
            // Sets the cursor to show what a click would do. Plain text gets the default cursor.
            // The expand mark gets a hand only when the node is the parent of some relation entry;
            // a root always counts, as it is its own parent. An attribute Term, or a spot where
            // getAttributeName returns null, gets a hand.
            currentNode = e.Node;
            currentPt = new System.Drawing.Point(e.MouseEvent.X, e.MouseEvent.Y);
            ClassNode classNode = (ClassNode)(this.chartControl1.NodeList.FindNode(currentNode.ID.ToString()));
            // 現在のマウスの座標でattributeNameを再設定する
            Object obj = classNode.getAttributeName(currentPt);
            if (obj is string)
            {
                this.Cursor = Cursors.Default;
            }
            else if (obj is bool)
            {
                bool findFlg = false;
                foreach (NodeRelation vn in nodeRelationList)
                {
                    if (currentNode.ID == vn.ParentId)
                    {
                        findFlg = true;
                        break;
                    }
                }
                if (findFlg)
                {
                    this.Cursor = Cursors.Hand;
                }
                else
                {
                    this.Cursor = Cursors.Default;
                }
            }
            else
            {
                this.Cursor = Cursors.Hand;
            }
        }

        private void chartControl1_NodeLeave(object sender, NodeLeaveEventArgs e)
        {
            this.Cursor = Cursors.Default;
        }
		
        /// <summary>
        /// コネクタのクリック時に呼び出される関数
        /// </summary>
        private void chartControl1_ConnectorClick(object sender, ConnectorClickEventArgs e)
        {
            // Remembers the connector and point for the edit and delete connector commands.
            currentConnector = e.Connector;
            currentPt = new System.Drawing.Point(e.MouseEvent.X, e.MouseEvent.Y);
        }

        /// <summary>
        /// Formのロード時に呼び出される関数
        /// </summary>
        private void PrologTraceForm_Load(object sender, EventArgs e)
        {
            this.Text = "Result";
            // Raises the Resize event at load, so the chart is enlarged to the window and the
            // scroll bars are set before the first display.
            this.OnResize(e);
        }

        /// <summary>
        /// コネクタにノードを追加する時に呼び出される処理
        /// </summary>
        private void chartControl1_AddNodeToConnector(object sender, ElriBex.UMLClassEditor.UMLClassEditorChartControl.Events.AddNodeToConnectorEventArgs e)
        {
            // コネクタ選択画面の作成
            ConnectorSelectForm connectorSelectForm = new ConnectorSelectForm();
            // Lets the user choose between an association-class and an n-ary relation for a node
            // dropped on a connector. The two kinds mark each other with HasNAry when they share
            // the same base connector, and the base's ConnectedCount grows by one either way.
            connectorSelectForm.Location = PointToScreen(e.Connector.Center);
            connectorSelectForm.ShowDialog(this);
            if (connectorSelectForm.DialogResult == DialogResult.OK)
            {
                if (connectorSelectForm.Type == ConnectorSelectForm.RelationType.Association)
                {
                    AssociationClassConnector ct = new AssociationClassConnector(e.Node, e.ConnectPoint, e.Connector);

                    foreach (ElriBex.ChartControl.Connectors.Connector c in chartControl1.ConnectorList)
                    {
                        if ((c is NAryAssociationConnector) && ((NAryAssociationConnector)c).Connector.Equals(e.Connector))
                        {
                            ct.HasNAry = true;
                            break;
                        }
                    }
                    chartControl1.ConnectorList.Add(ct);
                }
                else if (connectorSelectForm.Type == ConnectorSelectForm.RelationType.NAry)
                {
                    NAryAssociationConnector ct = new NAryAssociationConnector(e.Node, e.ConnectPoint, e.Connector);

                    foreach (ElriBex.ChartControl.Connectors.Connector c in chartControl1.ConnectorList)
                    {
                        if ((c is AssociationClassConnector) && (ct.Connector.Equals(((AssociationClassConnector)c).Connector)))
                        {
                            ((AssociationClassConnector)c).HasNAry = true;
                            break;
                        }
                    }
                    e.Connector.HasNAry = true;
                    chartControl1.ConnectorList.Add(ct);
                }
                e.Connector.ConnectedCount++;
                docChange = true;
            }
        }

        /// <summary>
        /// コネクタで繋ぐと時に呼び出される処理
        /// </summary>
        private void chartControl1_AddConnect(object sender, ElriBex.UMLClassEditor.UMLClassEditorChartControl.Events.AddConnectorEventArgs e)
        {
            // New connectors get a fresh GUID as their id. When another ClassConnector already
            // ends at the same side and range of the same target, both become generalizations.
            // Both nodes' per-side and per-range counters are then raised; ranges start at 1,
            // hence the -1 when indexing.
            ClassConnector cc = new ClassConnector((ClassNode)e.From, (ClassNode)e.To, e.FromConnectPoint, e.ToConnectPoint);
            cc.ID = Guid.NewGuid().ToString();
            if (e.From is ClassNode && e.To is ClassNode)
            {
                // 同じタイプの子ノードにすでにコネクトがあるか
                foreach (ElriBex.ChartControl.Connectors.Connector c in chartControl1.ConnectorList)
                {
                    if (c is ClassConnector)
                    {
                        if ((c.To == cc.To) && (((ClassConnector)c).ConnectToSide == cc.ConnectToSide) && (((ClassConnector)c).ConnectToRange == cc.ConnectToRange))
                        {
                            cc.ConnectType = ConnectionType.Generalization;
                            ((ClassConnector)c).ConnectType = ConnectionType.Generalization;
                        }
                    }
                }
                // コネクタの追加数をトレースする
                ((ClassNode)e.From).ConnectorFromCount[(int)cc.ConnectFromSide, (int)cc.ConnectFromRange - 1]++;
                ((ClassNode)e.To).ConnectorToCount[(int)cc.ConnectToSide, (int)cc.ConnectToRange - 1]++;
            }

            chartControl1.ConnectorList.Add(cc);
            docChange = true;
        }

        private void chartControl1_NodeMultiDrag(object sender, ElriBex.ChartControl.Events.NodeMultiDragDropEventArgs e)
        {
            // Any drag marks the document changed, and the chart grows to fit the dragged group.
            docChange = true;
            dragDropAfterResize(e.DragList);
        }

        private void chartControl1_NodeDragDrop(object sender, ElriBex.ChartControl.Events.NodeDragDropEventArgs e)
        {
            docChange = true;
            dragDropAfterResize(e.FromNode, true);
        }

        /// <summary>
        /// For a connector-to-connector, the dialog edits the base connector it hangs on. After OK,
        /// when two or more connectors share the target side and range, every one of them copies
        /// the edited type and expressiveness so the group stays consistent.
        /// </summary>
        private void mnuEditAssociation_Click(object sender, EventArgs e)
        {
            // ConnectionEditor画面作成
            if (currentConnector is UMLConnector)
            {
                ConnectorEditForm connectorEditForm =
                    currentConnector is ConnectorToConnector ?
                        new ConnectorEditForm(((ConnectorToConnector)currentConnector).Connector, (ConnectorList)chartControl1.ConnectorList) :
                        new ConnectorEditForm((UMLConnector)currentConnector, (ConnectorList)chartControl1.ConnectorList);

                connectorEditForm.ShowDialog(this);
                if (connectorEditForm.DialogResult == DialogResult.OK)
                {
                    if (currentConnector is ClassConnector)
                    {
                        ClassConnector cc = (ClassConnector)currentConnector;
                        ClassNode classnode = (ClassNode)cc.To;

                        if (classnode.ConnectorToCount[(int)cc.ConnectToSide, (int)cc.ConnectToRange - 1] >= 2)
                        {
                            foreach (ElriBex.ChartControl.Connectors.Connector c in chartControl1.ConnectorList)
                            {
                                if (c is ClassConnector)
                                {
                                    ClassConnector cc2 = (ClassConnector)c;
                                    if (cc2.ConnectToSide == cc.ConnectToSide &&
                                        cc2.ConnectToRange == cc.ConnectToRange &&
                                        cc2.To == cc.To)
                                    {
                                        cc2.ConnectType = cc.ConnectType;
                                        cc2.Expressiveness = cc.Expressiveness;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            docChange = true;
        }

        /// <summary>
        /// Deletes currentConnector together with any connector-to-connector hanging on it. HasNAry
        /// is worked out again for the association-class connectors and for the base connector, and
        /// side counters are lowered for every removed ClassConnector.
        /// </summary>
        private void mnuDelAssociation_Click(object sender, EventArgs e)
        {
            // 削除するコネクションリスト
            ArrayList associationClassConnectors = new ArrayList();
            bool hasNAry = false;
            UMLConnector deleteUMLConnector = null;

            if (currentConnector is ConnectorToConnector)
            {
                deleteUMLConnector = ((ConnectorToConnector)currentConnector).Connector;
            }
            ArrayList removeConnectorList = new ArrayList();
            foreach (ElriBex.ChartControl.Connectors.Connector c in chartControl1.ConnectorList)
            {
                if ((c is ConnectorToConnector) && ((ConnectorToConnector)c).Connector.Equals(currentConnector))
                {
                    removeConnectorList.Add(c);
                }
                // Another n-ary connector on the same base connector, apart from the one being
                // deleted, keeps HasNAry true.
                if ((c is NAryAssociationConnector) && ((NAryAssociationConnector)c).Connector.Equals(deleteUMLConnector) 
                    && (!currentConnector.Equals(c)))
                {
                    hasNAry = true;
                }
                if ((c is AssociationClassConnector) && ((AssociationClassConnector)c).Connector.Equals(deleteUMLConnector))
                {
                    associationClassConnectors.Add(c);
                }
            }

            foreach (object o in associationClassConnectors)
            {
                if (o is AssociationClassConnector)
                {
                    ((AssociationClassConnector)o).HasNAry = hasNAry;
                }
            }

            if (deleteUMLConnector is ClassConnector)
            {
                ((ClassConnector)deleteUMLConnector).HasNAry = hasNAry;
            }

            // N-ウェイ関連要素のコネクタを削除する
            foreach (object o in removeConnectorList)
            {
                if (o is ClassConnector)
                {
                    ClassConnector cc = (ClassConnector)o;
                    if (cc.From != null && cc.From is ClassNode)
                    {
                        ClassNode from = (ClassNode)cc.From;
                        from.ConnectorFromCount[(int)cc.ConnectFromSide, (int)cc.ConnectFromRange - 1]--;
                    }
                    if (cc.To != null && cc.To is ClassNode)
                    {
                        ClassNode to = (ClassNode)cc.To;
                        to.ConnectorToCount[(int)cc.ConnectToSide, (int)cc.ConnectToRange - 1]--;
                    }
                }
                chartControl1.ConnectorList.Remove(o);
            }

            // Deleting an n-ary connector undoes the ConnectedCount increase made when it was
            // added.
            if (currentConnector is NAryAssociationConnector)
            {
                ((NAryAssociationConnector)currentConnector).Connector.ConnectedCount--;
            }

            // 選択中のコネクタを削除する
            if (currentConnector is ClassConnector)
            {
                ClassConnector cc = (ClassConnector)currentConnector;
                if (cc.From != null && cc.From is ClassNode)
                {
                    ClassNode from = (ClassNode)cc.From;
                    from.ConnectorFromCount[(int)cc.ConnectFromSide, (int)cc.ConnectFromRange - 1]--;
                }
                if (cc.To != null && cc.To is ClassNode)
                {
                    ClassNode to = (ClassNode)cc.To;
                    to.ConnectorToCount[(int)cc.ConnectToSide, (int)cc.ConnectToRange - 1]--;
                }
            }
            chartControl1.ConnectorList.Remove(currentConnector);

            docChange = true;
            this.Update();
        }

        private void PrologTraceForm_Resize(object sender, EventArgs e)
        {
            // Grows the chart to at least the window size, 2 pixels smaller and below the menu,
            // but never shrinks it. The scroll bars are then reset and the chart redrawn.
            Size windowSize = Size;
            if (windowSize.Width > chartControl1.Size.Width || windowSize.Height - this.menuStrip1.Size.Height > chartControl1.Size.Height)
            {
                chartControl1.Size = new Size(Math.Max(Size.Width - 2, chartControl1.Size.Width), Math.Max(Size.Height - this.menuStrip1.Size.Height - 2, chartControl1.Size.Height));
            }
            resizeScrollBar(true);
        }

        private void PrologTraceForm_Activated(object sender, EventArgs e)
        {
            // Any return to this window leaves connect mode and hides the connect icons.
            this.ConnectMode = false;
        }

        private void PrologTraceForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // With unsaved edits, asks whether to save. Yes opens the text dialog and writes all
            // nodes, and the close is cancelled when the dialog is dismissed. No closes without
            // saving. Cancel keeps the window open.
            if (editFlg)
            {
                DialogResult result = MessageBox.Show("ノード情報が変更されています。閉じる前に保存しますか。", "確認", MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                {
                    if (saveFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        saveAsTextWithAllNodes();
                        return;
                    }
                    else
                    {
                        e.Cancel = true;
                    }

                }
                else if (result == DialogResult.No)
                {
                    return;
                }
                else if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                }
            }
        }

        private void vScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            // Scrolling moves the chart control itself. The vertical offset adds the menu height
            // back so the top of the chart stays below the menu.
            this.chartControl1.Location = new Point(this.chartControl1.Location.X, (-vScrollBar1.Value + menuStrip1.Size.Height));
            this.chartControl1.Invalidate();
        }

        private void hScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            this.chartControl1.Location = new Point(-hScrollBar1.Value, this.chartControl1.Location.Y);
            this.chartControl1.Invalidate();
        }

        private void ConnectorList_DeleteConnector(object sender, DeleteConnectorEventArgs e)
        {
            // When the list removes a ClassConnector, both nodes' counters are lowered. If one
            // connector or none remains on that target side and range, the remaining connectors
            // turn back into plain lines, reversing the generalization grouping made when
            // connectors were added.
            if (e.DeleteConnector is ClassConnector && e.DeleteConnector.From is ClassNode)
            {
                ClassConnector cc = (ClassConnector)e.DeleteConnector;
                ClassNode from = (ClassNode)cc.From;
                from.ConnectorFromCount[(int)cc.ConnectFromSide, (int)cc.ConnectFromRange - 1]--;

                ClassNode to = (ClassNode)cc.To;
                to.ConnectorToCount[(int)cc.ConnectToSide, (int)cc.ConnectToRange - 1]--;

                // 同じタイプの子ノードに１つしかコネクトがなくなった場合
                if (to.ConnectorToCount[(int)cc.ConnectToSide, (int)cc.ConnectToRange - 1] <= 1)
                {
                    foreach (ElriBex.ChartControl.Connectors.Connector c in chartControl1.ConnectorList)
                    {
                        if (c is ClassConnector)
                        {
                            ClassConnector cc2 = (ClassConnector)c;
                            if (cc2.To == to && cc2.ConnectToSide == cc.ConnectToSide && cc2.ConnectToRange == cc.ConnectToRange)
                            {
                                cc2.ConnectType = ConnectionType.Line;
                            }
                        }
                    }
                }
            }
        }

        private void saveToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        private void zoomInToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Each click adds 0.1 to the scale. The scroll ranges follow the scaled size, and no
            // nodes are moved.
            chartControl1.DrawScale += 0.1f;
            resizeScrollBar(false);
            chartControl1.Update();
        }

        private void zoomOutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Zooming out can leave nodes off an edge, so overflow is checked again and the view
            // scrolls back to the origin.
            chartControl1.DrawScale -= 0.1f;
            resizeScrollBar(false);
            dragDropAfterResize(chartControl1.NodeList);
            vScrollBar1.Value = 0;
            hScrollBar1.Value = 0;
            chartControl1.Update();
        }

        private void saveAsBmpToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (saveFileDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                chartControl1.saveImageToFile(saveFileDialog1.FileName);
            }
        }

        private void saveAsTextWithOpenedNodesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (saveFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                saveAsTextWithOpenedNodes();
            }
        }

        private void saveAsTextWithOpenedNodes()
        {
            // A null root id means every tree is written.
            saveAsTextWithOpenedNodes(null);
        }

        private void saveAsTextWithOpenedNodes(string rootNodeGUID)
        {
            // Writes one line per visible distinct term in the form "[tokens],term", wrapped in
            // node(...). when newFormat is set. A protest branch, where o sits four tokens from
            // the end of a term with ProtestFlg, is written as r with a new number: the first
            // branch with a given prefix, o, number and a gets 0, and the next gets 1.
            // changeChildToken then rewrites the descendants' tokens in the cloned list to match.
            List<PrologData> data = new List<PrologData>();
            Stream fs = saveFileDialog2.OpenFile();
            if (fs != null)
            {
                Hashtable tempRHash = new Hashtable();
                List<Term> tl = getTermList();
                foreach (Term t in tl)
                {
                    List<string> tempToken = new List<string>();
                    List<string> resetToken = new List<string>();
                    String nodeid = "";
                    StringBuilder termsb = new StringBuilder();
                    termsb.Append("[");
                    for (int index = 0; index < t.Token.Count; index++)
                    {
                        string s = t.Token[index];
                        // For example, protest tokens [o,2,a,0] give the key "o2a", are written as
                        // [r,0,a,0], and a descendant [o,2,a,0,o,1,a,0] later in the list becomes
                        // [r,0,o,1,a,0].
                        if (s.Equals("o") && t.Token.Count - 4 == index && t.ProtestFlg)
                        {
                            string tempString = "";
                            tempToken.Add(t.Token[index]);
                            tempToken.Add(t.Token[index + 1]);
                            tempToken.Add(t.Token[index + 2]);
                            foreach (string tempStr in tempToken)
                            {
                                tempString += tempStr;
                            }
                            tempToken.Add(t.Token[index + 3]);
                            // 同じ番号情報がないかどうかチェックする
                            int tempRNum = 0;
                            if (!tempRHash.ContainsKey(tempString))
                            {
                                tempRHash.Add(tempString, 0);
                            }
                            else
                            {
                                // 表示されている中で一番数の大きい値を取得するため
                                if ((int)tempRHash[tempString] >= 0)
                                {
                                    tempRNum = (int)tempRHash[tempString] + 1;
                                    tempRHash[tempString] = tempRNum;
                                }
                            }
                            resetToken.Add("r");
                            resetToken.Add(tempRNum.ToString());
                            termsb.Append("r,");
                            termsb.Append(tempRNum.ToString() + ",");
                            // Skips the or number, because r and the new number have already been
                            // written in its place.
                            index++;
                            // Token = o,0,a,0番以下のToken情報を変更する
                            changeChildToken(tl, tempToken, resetToken);
                        }
                        else
                        {
                            tempToken.Add(t.Token[index]);
                            resetToken.Add(t.Token[index]);
                            termsb.Append(s + ",");
                        }
                    }
                    termsb.Remove(termsb.Length - 1, 1);
                    termsb.Append("]");
                    termsb.Append(",");
                    // A negation is written as its inner term, the same way getDataList writes it,
                    // so that Program reads the line back as the same node.
                    if (t.ToString().StartsWith(@"\+"))
                    {
                        Term nt = (Term)t.Args[0];
                        termsb.Append(nt.ToString());
                        nodeid = @"\+" + nt.UniqueID;
                    }
                    else
                    {
                        termsb.Append(t.ToString());
                        nodeid = t.UniqueID;
                    }
                    // 既に格納されているかどうか
                    PrologData found =
                        data.Find(
                            delegate(PrologData s)
                            {
                                return s.Data == termsb.ToString() && s.RootNodeGUID == t.RootNodeGUID;
                            });
                    NodeRelation foundRelation =
                        nodeRelationList.Find(
                            delegate(NodeRelation vn)
                            {
                                return vn.NodeId == nodeid;
                            });
                    // A line is written only once per tree and only when the term's relation entry
                    // is marked visible, so collapsed branches are left out.
                    if (found == null && foundRelation != null && foundRelation.Flag == true)
                    {
                        if (rootNodeGUID == null || (rootNodeGUID != null && rootNodeGUID == t.RootNodeGUID))
                        {
                            PrologData tempProlog = new PrologData();
                            tempProlog.Data = termsb.ToString();
                            tempProlog.RootNodeGUID = t.RootNodeGUID;
                            data.Add(tempProlog);
                        }
                    }
                }

                using (StreamWriter writer = new StreamWriter(fs))
                {
                    foreach (PrologData d in data)
                    {
                        if (newFormat)
                        {
                            writer.WriteLine(@"node(" + d.Data + @").");
                        }
                        else
                        {
                            writer.WriteLine(d.Data);
                        }
                    }
                    writer.Close();
                    fs.Close();
                }
            }
        }

        private void saveAsTextWithAllNodesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (saveFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                editFlg = false;
                saveAsTextWithAllNodes();
            }
        }

        private void saveAsTextWithAllNodes()
        {
            saveAsTextWithAllNodes(null);
        }

        /// <summary>
        /// Same as the visible-only save, except that hidden terms are written too; a term still
        /// needs a relation entry to be included.
        /// </summary>
        private void saveAsTextWithAllNodes(string rootNodeGUID)
        {
            List<PrologData> data = new List<PrologData>();
            Stream fs = saveFileDialog2.OpenFile();
            if (fs != null)
            {
                Hashtable tempRHash = new Hashtable();
                List<Term> tl = getTermList();
                foreach (Term t in tl)
                {
                    List<string> tempToken = new List<string>();
                    List<string> resetToken = new List<string>();
                    String nodeid = "";
                    StringBuilder termsb = new StringBuilder();
                    termsb.Append("[");
                    for (int index = 0; index < t.Token.Count; index++)
                    {
                        string s = t.Token[index];
                        if (s.Equals("o") && t.Token.Count - 4 == index && t.ProtestFlg)
                        {
                            string tempString = "";
                            tempToken.Add(t.Token[index]);
                            tempToken.Add(t.Token[index + 1]);
                            tempToken.Add(t.Token[index + 2]);
                            foreach (string tempStr in tempToken)
                            {
                                tempString += tempStr;
                            }
                            tempToken.Add(t.Token[index + 3]);
                            // 同じ番号情報がないかどうかチェックする
                            int tempRNum = 0;
                            if (!tempRHash.ContainsKey(tempString))
                            {
                                tempRHash.Add(tempString, 0);
                            }
                            else
                            {
                                // 表示されている中で一番数の大きい値を取得するため
                                if ((int)tempRHash[tempString] >= 0)
                                {
                                    tempRNum = (int)tempRHash[tempString] + 1;
                                    tempRHash[tempString] = tempRNum;
                                }
                            }
                            resetToken.Add("r");
                            resetToken.Add(tempRNum.ToString());
                            termsb.Append("r,");
                            termsb.Append(tempRNum.ToString() + ",");
                            index++;
                            // Token = o,0,a,0番以下のToken情報を変更する
                            changeChildToken(tl, tempToken, resetToken);
                        }
                        else
                        {
                            tempToken.Add(t.Token[index]);
                            resetToken.Add(t.Token[index]);
                            termsb.Append(s + ",");
                        }
                    }
                    termsb.Remove(termsb.Length - 1, 1);
                    termsb.Append("]");
                    termsb.Append(",");
                    if (t.ToString().StartsWith(@"\+"))
                    {
                        Term nt = (Term)t.Args[0];
                        termsb.Append(nt.ToString());
                        nodeid = @"\+" + nt.UniqueID;
                    }
                    else
                    {
                        termsb.Append(t.ToString());
                        nodeid = t.UniqueID;
                    }
                    // 既に格納されているかどうか
                    PrologData found =
                        data.Find(
                            delegate(PrologData s)
                            {
                                return s.Data == termsb.ToString() && s.RootNodeGUID == t.RootNodeGUID;
                            });
                    NodeRelation foundRelation =
                        nodeRelationList.Find(
                            delegate(NodeRelation vn)
                            {
                                return vn.NodeId == nodeid;
                            });
                    if (found == null && foundRelation != null)
                    {
                        if (rootNodeGUID == null || (rootNodeGUID != null && rootNodeGUID == t.RootNodeGUID))
                        {
                            PrologData tempProlog = new PrologData();
                            tempProlog.Data = termsb.ToString();
                            tempProlog.RootNodeGUID = t.RootNodeGUID;
                            data.Add(tempProlog);
                        }
                    }
                }

                using (StreamWriter writer = new StreamWriter(fs))
                {
                    foreach (PrologData d in data)
                    {
                        if (newFormat)
                        {
                            writer.WriteLine(@"node(" + d.Data + @").");
                        }
                        else
                        {
                            writer.WriteLine(d.Data);
                        }
                    }
                    writer.Close();
                    fs.Close();
                }
            }
        }

        /// <summary>
        /// Rewrites every term whose tokens begin with oldToken: newToken comes first, and the old
        /// tail follows from position newToken.Count+2. When oldToken is prefix,o,n,a,m and
        /// newToken is prefix,r,k, the two counts differ by two, so [prefix,o,n,a,m,rest] becomes
        /// [prefix,r,k,rest].
        /// </summary>
        private void changeChildToken(List<Term> termList, List<String> oldToken, List<String> newToken)
        {
            foreach (Term t in termList)
            {
                if (prefixSearchToken(t.Token, oldToken))
                {
                    List<String> changeToken = new List<String>();
                    foreach (String s in newToken)
                    {
                        changeToken.Add(s);
                    }
                    for (int i = newToken.Count + 2; i < t.Token.Count; i++)
                    {
                        changeToken.Add(t.Token[i]);
                    }
                    t.Token = changeToken;
                }
            }
        }

        /// <summary>
        /// Returns one clone per distinct node id in row order, so the save and update routines can
        /// renumber tokens without touching the live terms.
        /// </summary>
        private List<Term> getTermList()
        {
            List<Term> returnTermList = new List<Term>();
            foreach (List<Term> nodeList in terms)
            {
                foreach (Term term in nodeList)
                {
                    string nodeid = getTermNodeid(term);
                    Term returnTerm = returnTermList.Find(
                        delegate(Term tt)
                        {
                            return getTermNodeid(tt) == nodeid;
                        });
                    if (returnTerm == null)
                    {
                        returnTermList.Add((Term)term.Clone());
                    }
                }
            }
            return returnTermList;
        }

        private void editAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // editFlg makes the close prompt ask to save.
            editFlg = true;
            editNode();
        }

        /// <summary>
        /// Edits only the part under the mouse, either an attribute Term or a piece of text. Over
        /// the expand mark, where getAttributeName returns true, it falls back to the whole term as
        /// editNode does. The rest mirrors editNode, but the dialog is opened with true where
        /// editNode passes false.
        /// </summary>
        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editFlg = true;
            ClassNode node = (ClassNode)(this.chartControl1.NodeList.FindNode(currentNode.ID.ToString()));
            // 現在のマウスの座標でattributeNameを再設定する
            Object attributeObj = node.getAttributeName(currentPt);
            // Nothing is edited when the mouse is over no part of the box.
            if (attributeObj == null)
            {
                return;
            }
            else if (attributeObj is bool && (bool)attributeObj)
            {
                bool findFlg = false;
                foreach (List<Term> t in terms)
                {
                    foreach (Term c in t)
                    {
                        if (currentNode.ID.ToString() == c.UniqueID)
                        {
                            attributeObj = c;
                            findFlg = true;
                            break;
                        }
                        if (c.ToString().StartsWith(@"\+"))
                        {
                            Term nt = (Term)c.Args[0];
                            if (currentNode.ID.ToString() == @"\+" + nt.UniqueID)
                            {
                                attributeObj = nt;
                                break;
                            }
                        }
                    }
                    if (findFlg)
                    {
                        break;
                    }
                }
            }
            // 編集対象（ターム情報の場合は複製）
            Object editTarget;
            if (attributeObj is string)
            {
                editTarget = attributeObj;
            }
            else
            {
                editTarget = (Term)((Term)attributeObj).Clone();
            }
            // ノード編集フォームを作成する
            NodeEditDialog nodeEditDialog = new NodeEditDialog(editTarget.ToString(), true);

            if (nodeEditDialog.ShowDialog() == DialogResult.OK)
            {
                nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
                String s = nodeEditDialog.NodeText;
                Term currentTerm = getTerm(currentNode.ID.ToString());
                if (currentTerm == null)
                {
                    return;
                }
                // クリックしたノードに変数が入っているかどうか
                bool variableUpdated = false;
                // 変数の大文字判定
                if (editTarget is string)
                {
                    variableUpdated = checkVariableUpdated(currentTerm, (string)editTarget, s);
                }
                else if (editTarget is Term)
                {
                    variableUpdated = checkVariableUpdated(currentTerm, (Term)editTarget, CreateTerm(s));
                }
                List<Term> updateTermList = getVariableUpdateTerm(currentTerm, variableUpdated);
                foreach (List<Term> t in terms)
                {
                    foreach (Term c in t)
                    {
                        if (editTarget is string)
                        {
                            // oの時は引数一個目が同じかどうかを調べるためスキップする
                            if (editTarget.Equals("o") || editTarget.Equals("x") || editTarget.Equals("u"))
                            {
                                if (currentNode.ID.ToString() != getTermNodeid(c))
                                {
                                    continue;
                                }
                            }
                        }
                        if (currentTerm.RootNodeGUID != c.RootNodeGUID)
                        {
                            continue;
                        }
                        if (variableUpdated)
                        {
                            if (!containsTerm(updateTermList, c))
                            {
                                continue;
                            }
                        }
                        // termsを更新する
                        String oldNodeId = getTermNodeid(c);
                        String newNodeId = getTermNodeid(c);
                        if (editTarget is string)
                        {
                            Term tempReplaceTerm = termAttributeReplace(c, (string)editTarget, s);
                            if (variableUpdated)
                            {
                                // 変数になった場合は変更前の記号をuに変更
                                tempReplaceTerm = replaceSpecialCharacter(tempReplaceTerm, "u");
                            }
                            newNodeId = getTermNodeid(tempReplaceTerm);
                        }
                        else if (editTarget is Term)
                        {
                            object tempReplaceTerm = termReplace(c, (Term)editTarget, CreateTerm(s));
                            if (tempReplaceTerm is string)
                            {
                                if (variableUpdated)
                                {
                                    // 変数になった場合は変更前の記号をuに変更
                                    if (c.Name.Equals("o") || c.Name.Equals("x"))
                                    {
                                        c.Name = "u";
                                    }
                                    else
                                    {
                                        c.Name = (string)tempReplaceTerm;
                                    }
                                }
                                else
                                {
                                    c.Name = (string)tempReplaceTerm;
                                }
                                newNodeId = getTermNodeid(c);
                            }
                            else
                            {
                                if (variableUpdated)
                                {
                                    // 変数になった場合は変更前の記号をuに変更
                                    newNodeId = getTermNodeid(replaceSpecialCharacter((Term)tempReplaceTerm, "u"));
                                }
                                else
                                {
                                    newNodeId = getTermNodeid((Term)tempReplaceTerm);
                                }
                            }
                        }
                        if (oldNodeId != newNodeId)
                        {
                            changeNodeRelation(oldNodeId, newNodeId);
                        }
                    }
                }
                // ツリーの木を更新する
                List<PrologData> data = getDataList(currentTerm.RootNodeGUID);
                Program program = new Program();
                program.resetTerm(data);
                chartControl1.NodeList.Clear();
                chartControl1.ConnectorList.Clear();
                Terms = program.Terms;
                AndList = program.AndList;
                setNode(program.Terms, program.AndList);
            }
        }

        /// <summary>
        /// 変数であるかどうかをチェックする
        /// </summary>
        public bool checkVariableUpdated(Term term, String find, String replacewith)
        {
            // A name counts as a Prolog variable when it matches ^[_A-Z], so it starts with an
            // uppercase ASCII letter or an underscore. Returns true when find is such a variable
            // somewhere in term, as the name or any argument at any depth, and replacewith is not.
            // For example, X replaced by abc gives true, while X replaced by Y gives false.
            if (term.Name == find && Regex.IsMatch(term.Name, "^[_A-Z].*") && !Regex.IsMatch(replacewith, "^[_A-Z].*"))
            {
                return true;
            }
            for (int i = 0; i < term.Args.Count; i++)
            {
                if (term.Args[i] is string)
                {
                    if (term.Args[i].ToString() == find && Regex.IsMatch(term.Args[i].ToString(), "^[_A-Z].*") && !Regex.IsMatch(replacewith, "^[_A-Z].*"))
                    {
                        return true;
                    }
                }
                else if (checkVariableUpdated((Term)term.Args[i], find, replacewith))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 変数であるかどうかをチェックする
        /// </summary>
        public bool checkVariableUpdated(Term term, Term find, Term replacewith)
        {
            // Finds the first sub-term with find's name and arity. It counts only when termCheck
            // shows it is structurally equal to find, and checkVariableUpdatedSub then compares it
            // with replacewith position by position. A name and arity match that fails termCheck
            // returns false without searching deeper.
            if (term.Name == find.Name && term.Args.Count == find.Args.Count)
            {
                return termCheck(term, find) && checkVariableUpdatedSub(term, replacewith);
            }
            for (int i = 0; i < term.Args.Count; i++)
            {
                if (!(term.Args[i] is string) && checkVariableUpdated((Term)term.Args[i], find, replacewith))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Pairs positions up to the shorter argument list and returns true if any variable in the
        /// old term becomes a non-variable in the new one. For example, f(X,b) changed to f(a,b)
        /// gives true. A string paired with a Term is not compared.
        /// </summary>
        public bool checkVariableUpdatedSub(Object oldTerm, Object newTerm)
        {
            if (oldTerm is string && newTerm is string)
            {
                if (Regex.IsMatch(oldTerm.ToString(), "^[_A-Z].*") && !Regex.IsMatch(newTerm.ToString(), "^[_A-Z].*"))
                {
                    return true;
                }
            }
            else if (oldTerm is Term && newTerm is Term)
            {
                if (Regex.IsMatch(((Term)oldTerm).Name.ToString(), "^[_A-Z].*") && !Regex.IsMatch(((Term)newTerm).Name.ToString(), "^[_A-Z].*"))
                {
                    return true;
                }
                for (int i = 0; i < Math.Min(((Term)oldTerm).Args.Count, ((Term)newTerm).Args.Count); i++)
                {
                    if (checkVariableUpdatedSub(((Term)oldTerm).Args[i], ((Term)newTerm).Args[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Replaces in place the name and every string argument equal to find, at any depth, and
        /// returns the same term object.
        /// </summary>
        public Term termAttributeReplace(Term term, string find, String replacewith)
        {
            if (term.Name == find)
            {
                term.Name = replacewith;
            }
            for (int i = 0; i < term.Args.Count; i++)
            {
                if (term.Args[i] is string)
                {
                    if (term.Args[i].ToString() == find)
                    {
                        term.Args[i] = replacewith;
                    }
                }
                else
                {
                    term.Args[i] = termAttributeReplace((Term)term.Args[i], find, replacewith);
                }
            }
            return term;
        }

        /// <summary>
        /// Finds the first sub-term structurally equal to find and copies replacewith's name and
        /// arguments into it in place. The returned object stands in for the matched term: a string
        /// when the replacement gave a string, otherwise the same Term. Parents store the returned
        /// value in their Args slot.
        /// </summary>
        public Object termReplace(Term term, Term find, Term replacewith)
        {
            if (term.Name == find.Name && term.Args.Count == find.Args.Count)
            {
                Object tTerm = term;
                if (termCheck(term, find))
                {

                    Object newTerm = termReplace(term, replacewith);
                    if (newTerm is string)
                    {
                        tTerm = newTerm;
                    }
                    else
                    {
                        term = (Term)newTerm;
                    }
                }
                return tTerm;
            }
            for (int i = 0; i < term.Args.Count; i++)
            {
                if (!(term.Args[i] is string))
                {
                    term.Args[i] = termReplace((Term)term.Args[i], find, replacewith);
                }
            }
            return term;
        }

        public Object termReplace(Object oldTerm, Object newTerm)
        {
            // Strings are replaced by value. Between two Terms, both branches copy the new name
            // and argument list into the old object and return it, so callers holding the old
            // object see the change. A mixed pair returns the new object.
            Object obj = oldTerm;
            if (oldTerm is string && newTerm is string)
            {
                obj = newTerm;
            }
            else if (oldTerm is Term && newTerm is Term)
            {
                if (((Term)newTerm).Args.Count == 1 && !(((Term)newTerm).Args[0] is Term) && (string)((Term)newTerm).Args[0] == "")
                {
                    ((Term)oldTerm).Name = ((Term)newTerm).Name;
                    ((Term)oldTerm).Args = ((Term)newTerm).Args;
                    obj = oldTerm;
                }
                else
                {
                    ((Term)obj).Name = ((Term)newTerm).Name;
                    ((Term)obj).Args = ((Term)newTerm).Args;
                }
            }
            else if (oldTerm is string && newTerm is Term)
            {
                obj = newTerm;
            }
            else if (oldTerm is Term && newTerm is string)
            {
                obj = newTerm;
            }
            return obj;
        }

        /// <summary>
        /// Replaces the o and x markers with replacewith, in the name and in string arguments at
        /// any depth, in place.
        /// </summary>
        public Term replaceSpecialCharacter(Term term, string replacewith)
        {
            if (term.Name.Equals("o") || term.Name.Equals("x"))
            {
                term.Name = replacewith;
            }
            for (int i = 0; i < term.Args.Count; i++)
            {
                if (term.Args[i] is string)
                {
                    if (term.Args[i].Equals("o") || term.Args[i].Equals("x"))
                    {
                        term.Args[i] = replacewith;
                    }
                }
                else
                {
                    term.Args[i] = replaceSpecialCharacter((Term)term.Args[i], replacewith);
                }
            }
            return term;
        }

        /// <summary>
        /// Structural equality: strings are compared by value, Terms by name, arity and each
        /// argument in turn, and a string against a Term is never equal. For example, f(a,g(b))
        /// equals f(a,g(b)) but not f(a,b).
        /// </summary>
        public bool termCheck(Object t1, Object t2)
        {
            if (t1 is string && t2 is string)
            {
                if (t1.Equals(t2))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (t1 is Term && t2 is Term)
            {
                if (((Term)t1).Name == ((Term)t2).Name && ((Term)t1).Args.Count == ((Term)t2).Args.Count)
                {
                    for (int i = 0; i < ((Term)t1).Args.Count; i++)
                    {
                        if (!termCheck(((Term)t1).Args[i], ((Term)t2).Args[i]))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The node id rule used throughout: a \+ wrapper's id is \+ followed by its inner term's
        /// UniqueID, and any other term uses its own UniqueID.
        /// </summary>
        public String getTermNodeid(Term t)
        {
            if (t.ToString().StartsWith(@"\+"))
            {
                Term nt = (Term)t.Args[0];
                return @"\+" + nt.UniqueID;
            }
            else
            {
                return t.UniqueID;
            }
        }

        /// <summary>
        /// Serializes every term of every row into "[tokens],term" text, writing r for an o at a
        /// protest index and writing a negation as its inner term. Identical text within the same
        /// tree is kept once. Entries for all trees are returned, each with its own RootNodeGUID.
        /// </summary>
        public List<PrologData> getDataList(string rootNodeGUID)
        {
            List<PrologData> datalist = new List<PrologData>();
            foreach (List<Term> nodeList in terms)
            {
                foreach (Term t in nodeList)
                {
                    //Stringの状態で保存させたい場合はここから-----
                    StringBuilder termsb = new StringBuilder();
                    termsb.Append("[");
                    for (int index = 0; index < t.Token.Count; index++)
                    {
                        string rs = t.Token[index];
                        if (rs.Equals("o") && t.isProtestIndex(index))
                        {
                            termsb.Append("r,");
                        }
                        else
                        {
                            termsb.Append(rs + ",");
                        }
                    }
                    termsb.Remove(termsb.Length - 1, 1);
                    termsb.Append("]");
                    termsb.Append(",");
                    if (t.ToString().StartsWith(@"\+"))
                    {
                        Term nt = (Term)t.Args[0];
                        termsb.Append(nt.ToString());
                    }
                    else
                    {
                        termsb.Append(t.ToString());
                    }
                    //Stringの状態で保存させたい場合はここまで----
                    // 現在リスト配列に格納されているか調べている
                    PrologData found = datalist.Find(
                        delegate(PrologData s)
                        {
                            return s.Data == termsb.ToString() && s.RootNodeGUID == t.RootNodeGUID;
                        });
                    if (found == null)
                    {
                        PrologData tempProlog = new PrologData();
                        tempProlog.Data = termsb.ToString();
                        tempProlog.RootNodeGUID = t.RootNodeGUID;
                        datalist.Add(tempProlog);
                    }
                }
            }
            return datalist;
        }

        /// <summary>
        /// Renames an id wherever it appears as a node or as a parent, so children stay attached
        /// after their parent's id changes.
        /// </summary>
        public void changeNodeRelation(String oldNodeId, String newNodeId)
        {
            foreach (NodeRelation vn in nodeRelationList)
            {
                if (vn.NodeId == oldNodeId)
                {
                    vn.NodeId = newNodeId;
                }
                if (vn.ParentId == oldNodeId)
                {
                    vn.ParentId = newNodeId;
                }
            }
        }

        /// <summary>
        /// Only the entry for nodeId changes; setting the parent equal to the node itself turns it
        /// into a root.
        /// </summary>
        public void changeParentNodeRelation(String nodeId, String newParentId)
        {
            foreach (NodeRelation vn in nodeRelationList)
            {
                if (vn.NodeId == nodeId)
                {
                    vn.ParentId = newParentId;
                }
            }
        }

        /// <summary>
        /// Returns null when nodeId has no entry.
        /// </summary>
        public String getParentNodeRelationId(String nodeId)
        {
            foreach (NodeRelation vn in nodeRelationList)
            {
                if (vn.NodeId == nodeId)
                {
                    return vn.ParentId;
                }
            }
            return null;
        }

        /// <summary>
        /// Builds a Term from text with Program's parsers: the name from Program.name, and the
        /// arguments from the tokens of Program.args. A token with '(' after its first character is
        /// parsed again only when the first ')' in the whole input comes after that '(' position;
        /// otherwise it stays text. The s != t check keeps a token equal to the whole input from
        /// recursing.
        /// </summary>
        public static Term CreateTerm(string s)
        {
            List<string> tokenList = new List<string>();
            Term term = new Term();
            tokenList.AddRange(Program.strtoken(Program.args(s)));
            term.Name = Program.name(s);
            foreach (String t in tokenList)
            {
                // 再帰的に組み込まれているかどうか
                int openParenIndex = t.IndexOf("(");
                if (s != t && openParenIndex > 0)
                {
                    int closeParenIndex = s.IndexOf(")");
                    if (closeParenIndex > 0)
                    {
                        if (openParenIndex < closeParenIndex)
                        {
                            term.Args.Add(CreateTerm(t));
                        }
                        else
                        {
                            term.Args.Add(t);
                        }
                    }
                    else
                    {
                        term.Args.Add(t);
                    }
                }
                else
                {
                    term.Args.Add(t);
                }
            }
            return term;
        }

        /// <summary>
        /// ノードの子供のIDを求める
        /// </summary>
        public List<string> getChildList(List<object> terms, String nodeid)
        {
            // Collects, without duplicates, the id that follows nodeid in each row, which gives
            // its children across all rows. Negation ids are normalised both for the match and for
            // the result.
            List<string> findList = new List<string>();
            foreach (List<Term> t in terms)
            {
                for (int index = 0; index < t.Count; index++)
                {
                    Term c = t[index];
                    //現在のIDを取得する
                    String id = c.UniqueID;
                    if (id.StartsWith(@"\+"))
                    {
                        Term nt = (Term)c.Args[0];
                        id = @"\+" + nt.UniqueID;
                    }
                    if (id.Equals(""))
                    {
                        continue;
                    }
                    if (id.Equals(nodeid))
                    {
                        index++;
                        if (index >= t.Count)
                        {
                            break;
                        }
                        Term nextTerm = t[index];
                        //現在のIDを取得する
                        String nextId = nextTerm.UniqueID;
                        if (nextId.StartsWith(@"\+"))
                        {
                            Term nt = (Term)nextTerm.Args[0];
                            nextId = @"\+" + nt.UniqueID;
                        }
                        if (!findList.Contains(nextId))
                        {
                            findList.Add(nextId);
                        }
                    }
                }
            }
            return findList;
        }

        /// <summary>
        /// Andリスト全体の子供のIDを求める
        /// </summary>
        public List<string> getAllChildList(List<object> terms, List<Clause> andList, String nodeid)
        {
            // Gathers the children of every member of nodeid's top and-group, head and body alike;
            // the same id can appear more than once when members share children.
            List<string> findList = new List<string>();
            List<string> parentAndList = getParentAndList(andList, nodeid);
            foreach (string s in parentAndList)
            {
                List<string> childList = getChildList(terms, s);
                foreach (string s2 in childList)
                {
                    findList.Add(s2);
                }
            }
            return findList;
        }

        /// <summary>
        /// 子供の中に自分が含まれているか子供に対しての子供もすべて取るため参照型を除去する
        /// </summary>
        public List<string> removeChildList(List<string> childList, List<Clause> andList)
        {
            // Copies the list, then drops the body ids of each and-clause headed by one of the
            // children, so and-members are not counted as separate children. List.Remove takes out
            // only the first copy of an id.
            List<string> changeList = new List<string>();
            foreach (String s in childList)
            {
                changeList.Add(s);
            }
            foreach (Clause cl in andList)
            {
                foreach (String s in childList)
                {
                    if (s == cl.Head.UniqueID)
                    {
                        for (int index = 0; index < cl.Body.Count; index++)
                        {
                            changeList.Remove(cl.Body[index].UniqueID);
                        }
                    }
                }
            }
            return changeList;
        }

        /// <summary>
        /// Idのリストから検索してインデックス値を返す
        /// </summary>
        public int findNodeId(List<string> idList, String id)
        {
            // Returns -1 when the id is missing, which setNode's margin formula treats as no
            // position.
            for (int i = 0; i < idList.Count; i++)
            {
                if (idList[i].Equals(id))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// ノードの親のAndリストのIDを求める
        /// </summary>
        public List<string> getParentAndList(List<Clause> andList, String nodeid)
        {
            // Climbs to the top head with getAndListHeadId, then returns that head followed by its
            // clause's body ids. A node whose top id heads no clause comes back alone.
            List<string> findList = new List<string>();
            String id = getAndListHeadId(andList, nodeid);
            foreach (Clause cl in andList)
            {
                String headId = cl.Head.UniqueID;
                if(id == headId)
                {
                    findList.Add(headId);
                    for(int index = 0; index < cl.Body.Count; index++)
                    {
                        findList.Add(cl.Body[index].UniqueID);
                    }
                    break;
                }
            }
            if (findList.Count == 0)
            {
                findList.Add(nodeid);
            }
            return findList;
        }

        /// <summary>
        /// Andリストの先頭ノードのIDを求める
        /// </summary>
        public String getAndListHeadId(List<Clause> andList, String nodeid)
        {
            // Follows the links from body to head upward until an id is in no clause body. For
            // example, if C is in B's body and B is in A's body, C gives A.
            foreach (Clause cl in andList)
            {
                String headId = cl.Head.UniqueID;
                for (int index = 0; index < cl.Body.Count; index++)
                {
                    String id2 = cl.Body[index].UniqueID;
                    // 関係性のあるノードだったら親のAndリストに割り込む
                    if (nodeid == id2)
                    {
                        return getAndListHeadId(andList, headId);
                    }
                }
            }
            return nodeid;
        }

        /// <summary>
        /// ノードの親のIDを求める
        /// </summary>
        public String getParentId(List<Term> term, String id)
        {
            // Returns the id just before id in the row, or null when id is first or missing, with
            // negation ids normalised.
            for (int index = 0; index < term.Count; index++)
            {
                Term c = term[index];
                String termId = c.UniqueID;
                if (termId.StartsWith(@"\+"))
                {
                    Term nt = (Term)c.Args[0];
                    termId = @"\+" + nt.UniqueID;
                }
                if (id == termId)
                {
                    if (index > 0)
                    {
                        String prevId = term[index - 1].UniqueID;
                        if (prevId.StartsWith(@"\+"))
                        {
                            Term nt = (Term)term[index - 1].Args[0];
                            prevId = @"\+" + nt.UniqueID;
                        }
                        return prevId;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// ノードの子供のIDを求める
        /// </summary>
        public String getChildId(List<Term> term, String id)
        {
            // Returns the id just after id in the row, or null when id is last or missing; setNode
            // uses it to find this node's place among its siblings.
            for (int index = 0; index < term.Count; index++)
            {
                Term c = term[index];
                String termId = c.UniqueID;
                if (termId.StartsWith(@"\+"))
                {
                    Term nt = (Term)c.Args[0];
                    termId = @"\+" + nt.UniqueID;
                }
                if (id == termId)
                {
                    index++;
                    if (index < term.Count)
                    {
                        Term nc = term[index];
                        //現在のIDを取得する
                        String nextId = nc.UniqueID;
                        if (nextId.StartsWith(@"\+"))
                        {
                            Term nt = (Term)term[index].Args[0];
                            nextId = @"\+" + nt.UniqueID;
                        }
                        return nextId;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Adds a new child to currentNode through text. termSort first renumbers the node's
        /// sibling group, and the next free or and and numbers are read from the existing children.
        /// createToken builds the child's tokens, a "[tokens],NewNodeN()" line is inserted beside
        /// related lines, and the whole model is parsed again.
        /// </summary>
        private void addNode(bool isNegative, bool isAnd, bool isProtest)
        {
            Term currentTerm = getTerm(currentNode.ID.ToString());
            if (currentTerm == null)
            {
                return;
            }
            // termSort can renumber tokens and so change ids, which is why the term is looked up
            // again by the id it returns.
            String id = termSort(currentNode.ID.ToString(), currentTerm.RootNodeGUID);
            currentTerm = getTerm(id);
            if (currentTerm == null)
            {
                return;
            }
            List<Term> childTerms = getAllChildTermList(terms, andList, id);
            int headTokenLength = currentTerm.Token.Count;
            // A one-token term is a root and contributes no prefix, so the children's numbers are
            // read from the start of their tokens.
            if (headTokenLength == 1)
            {
                headTokenLength = 0;
            }
            int maxOrNumber = 0;
            int maxAndNumber = 0;
            // For each child, the or number sits one past the prefix and the and number three past
            // it, and the highest of each plus one is kept. For example, head tokens [o,0,a,0] and
            // child [o,0,a,0,o,2,a,1] give or 3 and and 2. Children without numbers there are
            // skipped by the empty catch.
            foreach (Term t in childTerms)
            {
                List<String> s = t.Token;
                if (headTokenLength < s.Count)
                {
                    try
                    {
                        int tempOrNumber = int.Parse(s[headTokenLength + 1]);
                        // 表示されている中で一番数の大きい値を取得するため
                        if (maxOrNumber <= tempOrNumber)
                        {
                            maxOrNumber = tempOrNumber + 1;
                        }
                        int tempAndNumber = int.Parse(s[headTokenLength + 3]);
                        // 表示されている中で一番数の大きい値を取得するため
                        if (maxAndNumber <= tempAndNumber)
                        {
                            maxAndNumber = tempAndNumber + 1;
                        }
                    }
                    catch (Exception e) { }
                }
            }
            // A protest child reuses the lowest or number among children that are exactly four
            // tokens longer and begin with the head's tokens followed by o. With no such child it
            // uses 0.
            if (isProtest)
            {
                maxOrNumber = -1;
                List<string> tempResetToken = new List<string>();
                foreach (String s in currentTerm.Token)
                {
                    if (!s.Equals(""))
                    {
                        tempResetToken.Add(s);
                    }
                }
                if (tempResetToken.Count > 0)
                {
                    tempResetToken.Add("o");
                }
                foreach (Term t in childTerms)
                {
                    if (t.Token.Count == currentTerm.Token.Count + 4 && prefixSearchToken(t.Token, tempResetToken))
                    {
                        int tempOrNumber = int.Parse(t.Token[t.Token.Count - 3]);
                        if (maxOrNumber == -1)
                        {
                            maxOrNumber = tempOrNumber;
                        }
                        if (tempOrNumber < maxOrNumber)
                        {
                            maxOrNumber = tempOrNumber;
                        }
                    }
                }
                if (maxOrNumber == -1)
                {
                    maxOrNumber = 0;
                }
            }
            // Protest positions that hold o are written as r in the new prefix, matching the text
            // getDataList produces, so addDataList can find the related lines.
            List<string> resetToken = new List<string>();
            for (int index = 0; index < currentTerm.Token.Count; index++)
            {
                if (currentTerm.Token[index].Equals("o") && currentTerm.isProtestIndex(index))
                {
                    resetToken.Add("r");
                }
                else
                {
                    resetToken.Add(currentTerm.Token[index]);
                }
            }
            List<string> childToken = createToken(resetToken, maxOrNumber, maxAndNumber, isNegative, isAnd, isProtest, currentTerm.RootNodeGUID);

            StringBuilder data = new StringBuilder();
            data.Append("[");
            data.Append(getTokenString(childToken));
            data.Append("]");

            // NewNodeN is the first name not already used by any term.
            data.Append("," + getNewNodeName() + "()");

            List<PrologData> datalist = getDataList(currentTerm.RootNodeGUID);
            datalist = addDataList(datalist, data.ToString(), isNegative, isAnd, isProtest, currentTerm.RootNodeGUID);
            // The snapshot is stored just before the new model replaces the current one.
            nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
            Program p = new Program();
            p.resetTerm(datalist);
            chartControl1.NodeList.Clear();
            chartControl1.ConnectorList.Clear();
            Terms = p.Terms;
            AndList = p.AndList;
            // Only ids not seen before get entries, and true makes the new node visible; existing
            // entries keep their state.
            setNodeRelationList(Terms, true);
            setNode(p.Terms, p.AndList);
        }

        /// <summary>
        /// Deletes the node with all its descendants, plus the negation siblings attached to it and
        /// their descendants; searchDeleteNegativeNodeId returns none when the node has
        /// and-siblings. Their relation entries and data lines are removed, and the rest is parsed
        /// again.
        /// </summary>
        private void deleteNode()
        {
            Term currentTerm = getTerm(currentNode.ID.ToString());
            if (currentTerm == null)
            {
                return;
            }
            String id = termSort(currentNode.ID.ToString(), currentTerm.RootNodeGUID);
            currentTerm = getTerm(id);
            if (currentTerm == null)
            {
                return;
            }
            List<string> deleteNodeId = searchDeleteNodeId(id);
            deleteNodeId.Insert(0, id);
            // 自分の否定関係にあるものを削除する
            List<string> negativeList = searchDeleteNegativeNodeId(id);
            if (negativeList != null && negativeList.Count > 0)
            {
                deleteNodeId.AddRange(negativeList);
                foreach (string negId in negativeList)
                {
                    deleteNodeId.AddRange(searchDeleteNodeId(negId));
                }
            }
            foreach (String s in deleteNodeId)
            {
                deleteNodeRelation(s);
            }
            List<string> deleteDataId = new List<string>();
            List<PrologData> data = getDataList(currentTerm.RootNodeGUID);
            foreach (String ds in deleteNodeId)
            {
                // idToData with true renders r at protest positions exactly as getDataList does,
                // so removeData can find the same line.
                String tempData = idToData(ds, true);
                if (tempData != null)
                {
                    deleteDataId.Add(tempData);
                }
            }
            foreach (String ds in deleteDataId)
            {
                data = removeData(data, ds, currentTerm.RootNodeGUID);
            }

            nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
            Program p = new Program();
            p.resetTerm(data);
            chartControl1.NodeList.Clear();
            chartControl1.ConnectorList.Clear();
            Terms = p.Terms;
            AndList = p.AndList;
            setNode(p.Terms, p.AndList);
        }
		
        /// <summary>
        /// Cuts the node's subtree out into a new tree. Every term in it is written again with the
        /// node's token prefix removed and under a new RootNodeGUID. Each negation sibling brought
        /// along starts a new GUID of its own, which later terms in row order also take. The node
        /// and those siblings become roots, relation ids are renamed, and the original lines are
        /// removed.
        /// </summary>
        private void detachNode()
        {
            Term currentTerm = getTerm(currentNode.ID.ToString());
            if (currentTerm == null)
            {
                return;
            }
            String id = termSort(currentNode.ID.ToString(), currentTerm.RootNodeGUID);
            currentTerm = getTerm(id);
            if (currentTerm == null)
            {
                return;
            }
            List<string> deleteNodeId = searchDeleteNodeId(id);
            deleteNodeId.Insert(0, id);
            Hashtable deleteNodeHash = new Hashtable();
            // true in this table marks the negation siblings; changeParentNodeRelation later uses
            // that mark to make them roots.
            foreach (String s in deleteNodeId)
            {
                if (!deleteNodeHash.Contains(s))
                {
                    deleteNodeHash.Add(s, false);
                }
            }
            // 自分の否定関係にあるものを削除する
            List<string> negativeList = searchDeleteNegativeNodeId(id);
            if (negativeList != null && negativeList.Count > 0)
            {
                foreach (string negId in negativeList)
                {
                    deleteNodeId.Add(negId);
                    if (!deleteNodeHash.Contains(negId))
                    {
                        deleteNodeHash.Add(negId, true);
                    }
                    List<string> tempList = searchDeleteNodeId(negId);
                    foreach (string tempId in tempList)
                    {
                        deleteNodeId.Add(tempId);
                        if (!deleteNodeHash.Contains(tempId))
                        {
                            deleteNodeHash.Add(tempId, false);
                        }
                    }
                }
            }
            List<String> changeIdList = new List<string>();
            List<String> nonDupIds = new List<string>();
            // Puts the nodes to move in row order without duplicates, so the GUID assignment below
            // follows the rows.
            foreach (List<Term> nodeList in terms)
            {
                // 一致するものがあったら追加する
                foreach (Term termToExamine in nodeList)
                {
                    string deleteNodeIdFound = deleteNodeId.Find(
                        delegate(String id2)
                        {
                            Term t = getTerm(id2);
                            return t.UniqueID == termToExamine.UniqueID;
                        });
                    if (deleteNodeIdFound != null)
                    {
                        string nonDupIdFound = nonDupIds.Find(
                            delegate(String id2)
                            {
                                return id2 == deleteNodeIdFound;
                            });
                        if (nonDupIdFound == null)
                        {
                            nonDupIds.Add(deleteNodeIdFound);
                        }
                    }
                }
            }
            // Tokens before position fromLength are the node's own prefix, and dropping them makes
            // the node a root. For example, with the node at [o,0,a,0], a child [o,0,a,0,o,1,a,0]
            // becomes [o,1,a,0], and the node itself gets an empty token list.
            int fromLength = currentTerm.Token.Count;
            // 与えられたノード以下この処理で取れていないものを抽出する
            Guid g = Guid.NewGuid();
            String rootNodeGUID = g.ToString("N");
            List<PrologData> tempData = new List<PrologData>();
            foreach (string s in nonDupIds)
            {
                Term ct = getTerm(s);
                List<String> tempToken = new List<string>();
                for (int index = 0; index < ct.Token.Count; index++)
                {
                    if (index < fromLength)
                    {
                        continue;
                    }
                    if (ct.Token[index].Equals("o") && ct.isProtestIndex(index))
                    {
                        tempToken.Add("r");
                    }
                    else
                    {
                        tempToken.Add(ct.Token[index]);
                    }
                }
                StringBuilder termsb = new StringBuilder();
                if (ct.ToString().StartsWith(@"\+"))
                {
                    Term nt = (Term)ct.Args[0];
                    termsb.Append(nt.ToString());
                }
                else
                {
                    termsb.Append(ct.ToString());
                }
                string tempTokenString = tempToken.Count == 0 ? "" : getTokenString(tempToken);
                PrologData tempProlog = new PrologData();
                tempProlog.Data = "[" + tempTokenString + "]," + termsb.ToString();
                if (deleteNodeHash.Contains(s) && (bool)deleteNodeHash[s])
                {
                    g = Guid.NewGuid();
                    rootNodeGUID = g.ToString("N");
                    tempProlog.RootNodeGUID = rootNodeGUID;
                }
                else
                {
                    tempProlog.RootNodeGUID = rootNodeGUID;
                }
                tempData.Add(tempProlog);
                // A second copy keeps o unchanged and is parsed only to learn the id the term will
                // have after detaching; that id is used to rename its relation entry.
                List<String> defaultChangeToken = new List<string>();
                for (int index = 0; index < ct.Token.Count; index++)
                {
                    if (index < fromLength)
                    {
                        continue;
                    }
                    defaultChangeToken.Add(ct.Token[index]);
                }
                string changeTokenString = defaultChangeToken.Count == 0 ? "" : getTokenString(defaultChangeToken);
                PrologData defaultTempProlog = new PrologData();
                defaultTempProlog.Data = "[" + changeTokenString + "]," + termsb.ToString();
                defaultTempProlog.RootNodeGUID = rootNodeGUID;
                Term chTerm = Program.CreateTerm(Program.TreeSet(defaultTempProlog.Data, defaultTempProlog.RootNodeGUID)); 
                changeIdList.Add(getTermNodeid(chTerm));
            }
            // 親子関係を変更する
            changeParentNodeRelation(id, id);
            // The negation siblings marked true become their own parents, which makes them roots
            // like the detached node.
            foreach (DictionaryEntry obj in deleteNodeHash)
            {
                if ((bool)obj.Value)
                {
                    changeParentNodeRelation(obj.Key.ToString(), obj.Key.ToString());
                }
            }
            for (int chIdLoop = 0; chIdLoop < changeIdList.Count; chIdLoop++)
            {
                changeNodeRelation(nonDupIds[chIdLoop], changeIdList[chIdLoop]);
            }

            // New lines are appended to the full data set, and the old lines are then removed from
            // the original tree only.
            List<PrologData> data = getDataList(currentTerm.RootNodeGUID);
            foreach (PrologData ts in tempData)
            {
                 data.Add(ts);
            }

            List<String> deleteDataId = new List<string>();
            foreach (String ds in deleteNodeId)
            {
                String dataToDelete = idToData(ds, true);
                if (dataToDelete != null)
                {
                    deleteDataId.Add(dataToDelete);
                }
            }
            foreach (String ds in deleteDataId)
            {
                data = removeData(data, ds, currentTerm.RootNodeGUID);
            }
            nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
            Program p = new Program();
            p.resetTerm(data);
            chartControl1.NodeList.Clear();
            chartControl1.ConnectorList.Clear();
            Terms = p.Terms;
            AndList = p.AndList;
            setNodeRelationList(Terms, true);
            setNode(p.Terms, p.AndList);
        }

        /// <summary>
        /// Lists all descendants through the relation list, depth first, each child before its own
        /// descendants. Self-parented roots are skipped, so the recursion stops at them.
        /// </summary>
        private List<string> searchDeleteNodeId(String id)
        {
            List<string> deleteNodeId = new List<string>();
            foreach (var vn in nodeRelationList)
            {
                // 自分が指定ノードの子供だったら
                if (vn.NodeId != vn.ParentId && vn.ParentId == id)
                {
                    deleteNodeId.Add(vn.NodeId);
                    deleteNodeId.AddRange(searchDeleteNodeId(vn.NodeId));
                }
            }
            return deleteNodeId;
        }

        /// <summary>
        /// Removes only the first entry with this id.
        /// </summary>
        private void deleteNodeRelation(String id)
        {
            int index = -1;
            int position = 0;
            foreach (var vn in nodeRelationList)
            {
                if (id.Equals(vn.NodeId))
                {
                    index = position;
                    break;
                }
                position++;
            }
            if (index != -1)
            {
                nodeRelationList.RemoveAt(index);
            }
        }

        /// <summary>
        /// Siblings are terms in the same tree with the same token count whose tokens match except
        /// for the last two, the kind and the number. Returns the ids of siblings whose kind is e,
        /// a negation. If any a sibling has an Id different from the node's, the list comes back
        /// empty, because the node then belongs to an and-group and its negations are left in
        /// place.
        /// </summary>
        private List<string> searchDeleteNegativeNodeId(String id)
        {
            Term term = getTerm(id);
            if (term == null)
            {
                return null;
            }
            List<string> deleteNodeId = new List<string>();
            List<Term> deleteTermNode = new List<Term>();
            foreach (List<Term> nodeList in terms)
            {
                foreach (Term t in nodeList)
                {
                    if (term.RootNodeGUID != t.RootNodeGUID)
                    {
                        continue;
                    }
                    if (t.Token.Count > 1 && term.Token.Count == t.Token.Count)
                    {
                        bool flg = true;
                        for (int i = 0; i < t.Token.Count - 2; i++)
                        {
                            if (!t.Token[i].Equals(term.Token[i]))
                            {
                                flg = false;
                            }
                        }
                        if (flg)
                        {
                            Term listedTerm = deleteTermNode.Find(
                                delegate(Term candidate)
                                {
                                    return candidate.UniqueID == t.UniqueID;
                                });
                            if (listedTerm == null)
                            {
                                deleteTermNode.Add(t);
                            }
                        }
                    }
                }
            }
            bool flgforcheck = true;
            if (deleteTermNode.Count > 0)
            {
                foreach (Term t in deleteTermNode)
                {
                    if (term.RootNodeGUID != t.RootNodeGUID)
                    {
                        continue;
                    }
                    if (t.Token[t.Token.Count - 2].Equals("a"))
                    {
                        if (t.Id != term.Id)
                        {
                            flgforcheck = false;
                            break;
                        }
                    }
                    else if (t.Token[t.Token.Count - 2].Equals("e"))
                    {
                        deleteNodeId.Add(TermToNodeID(t));
                    }
                }
            }
            if (!flgforcheck)
            {
                return new List<string>();
            }
            return deleteNodeId;
        }
		
        /// <summary>
        /// Removes the first line with this text within the given tree. Lines of other trees are
        /// passed over and only counted for the index.
        /// </summary>
        private List<PrologData> removeData(List<PrologData> data, String s, String rootNodeGUID)
        {
            int index = -1;
            int position = 0;
            foreach (var td in data)
            {
                if (rootNodeGUID != td.RootNodeGUID)
                {
                    position++;
                }
                else
                {
                    if (td.Data.Equals(s))
                    {
                        index = position;
                        break;
                    }
                    position++;
                }
            }
            if (index != -1)
            {
                data.RemoveAt(index);
            }
            return data;
        }

        /// <summary>
        /// Compares by node id, so a \+ wrapper and its inner term count as the same node.
        /// </summary>
        private bool findTerm(List<Term> termList, Term term)
        {
            foreach (var found in termList)
            {
                string nodeIdFound = TermToNodeID(found);
                string nodeIdTerm = TermToNodeID(term);
                // 一致するものがあったら追加する
                if (nodeIdFound.Equals(nodeIdTerm))
                {
                    return true;
                }
            }
            return false;
        }

        private Term getTerm(String id)
        {
            return getTerm(id, false);
        }

        /// <summary>
        /// Returns the first term in row order whose node id, or raw UniqueID when isUniqueIDMatch
        /// is set, equals id, or null. The same node can appear in several rows, and the first one
        /// found is returned.
        /// </summary>
        private Term getTerm(String id, bool isUniqueIDMatch)
        {
            foreach (List<Term> nodeList in terms)
            {
                foreach (Term term in nodeList)
                {
                    if (isUniqueIDMatch)
                    {
                        if (id != term.UniqueID)
                        {
                            continue;
                        }
                    }
                    else
                    {
                        if (id != TermToNodeID(term))
                        {
                            continue;
                        }
                    }
                    return term;
                }
            }
            return null;
        }

        /// <summary>
        /// Same lookup over another list of rows; termSort uses it on its cloned snapshot.
        /// </summary>
        private Term getTempTerm(List<Object> tempTerms, String id)
        {
            foreach (List<Term> nodeList in tempTerms)
            {
                foreach (Term term in nodeList)
                {
                    if (id != TermToNodeID(term))
                    {
                        continue;
                    }
                    return term;
                }
            }
            return null;
        }

        private String TermToNodeID(Term term)
        {
            String nodeid = "";
            if (term.ToString().StartsWith(@"\+"))
            {
                Term nt = (Term)term.Args[0];
                nodeid = @"\+" + nt.UniqueID;
            }
            else
            {
                nodeid = term.UniqueID;
            }
            return nodeid;
        }

        /// <summary>
        /// Builds the new child's tokens. A negation copies all but the last two tokens and adds e
        /// with the next free and number, for example [o,0,a,1] giving [o,0,e,2] when a,0 and a,1
        /// exist. A negative protest appends r, or number, e, and number. An and-member replaces
        /// the last number with the next free one. A plain child appends o, or number, a, 0.
        /// </summary>
        private List<string> createToken(List<string> token, int oNum, int andNum, bool isNegative, bool isAnd, bool isProtest, string rootNodeGUID)
        {
            List<string> childToken = new List<string>();
            if (isNegative && !isProtest)
            {
                int tokenLength = token.Count;
                int loopCount = 0;
                foreach (string s in token)
                {
                    // 不要なToken情報は格納しない(否定がある時はOR情報が必要ないため)
                    if (!s.Equals("") && loopCount < tokenLength - 2)
                    {
                        childToken.Add(s);
                    }
                    loopCount++;
                }
                childToken.Add("e");
                childToken.Add(getTokenMaxAndNum(token, rootNodeGUID).ToString());
            }
            else if (isNegative && isProtest != false)
            {
                foreach (string s in token)
                {
                    // 不要なToken情報は格納しない(否定がある時はOR情報が必要ないため)
                    if (!s.Equals(""))
                    {
                        childToken.Add(s);
                    }
                }
                childToken.Add("r");
                childToken.Add(oNum.ToString());
                childToken.Add("e");
                childToken.Add(andNum.ToString());
            }
            else
            {
                foreach (string s in token)
                {
                    // 不要なToken情報は格納しない(否定がある時はOR情報が必要ないため)
                    if (!s.Equals(""))
                    {
                        childToken.Add(s);
                    }
                }
                if (isAnd)
                {
                    childToken.RemoveAt(childToken.Count - 1);
                    childToken.Add(getTokenMaxAndNum(token, rootNodeGUID).ToString());
                }
                else
                {
                    childToken.Add("o");
                    childToken.Add(oNum.ToString());
                    childToken.Add("a");
                    childToken.Add("0");
                }
            }
            return childToken;
        }

        /// <summary>
        /// Joins tokens with commas; the list must not be empty, because the last character is
        /// removed.
        /// </summary>
        private string getTokenString(List<String> token)
        {
            StringBuilder childData = new StringBuilder();
            foreach (String s in token)
            {
                childData.Append(s + ",");
            }
            childData.Remove(childData.Length - 1, 1);
            return childData.ToString();
        }


        /// <summary>
        /// IDからTermを取得する
        /// </summary>
        private List<Term> getAllChildTermList(List<object> terms, List<Clause> andList, String nodeid)
        {
            // Turns getAllChildList's ids into terms, keeping one term per node id.
            List<Term> findList = new List<Term>();
            List<string> parentAndList = getAllChildList(terms, andList, nodeid);
            foreach (string s in parentAndList)
            {
                foreach (List<Term> nodeList in terms)
                {
                    foreach (Term t in nodeList)
                    {
                        if (s == TermToNodeID(t))
                        {
                            if (!findTerm(findList, t))
                            {
                                findList.Add(t);
                            }
                        }
                    }
                }
            }
            return findList;
        }

        /// <summary>
        /// リスト配列からトークンと一致する最大番号を求める
        /// </summary>
        private int getTokenMaxAndNum(List<string> token, string rootNodeGUID)
        {
            // Gives the next free number for the last token. Terms in the same tree with the same
            // length are checked, and their tokens must agree except the last two, where a protest
            // position may match r. For example, matches ending in 0 and 3 give 4, and no match
            // gives 0.
            int maxNumber = 0;
            foreach (List<Term> nodeList in terms)
            {
                foreach (Term t in nodeList)
                {
                    if (rootNodeGUID != t.RootNodeGUID)
                    {
                        continue;
                    }
                    if (t.Token.Count == token.Count)
                    {
                        bool flg = true;
                        for (int i = 0; i < t.Token.Count - 2; i++)
                        {
                            if (!t.Token[i].Equals(token[i]))
                            {
                                if (!t.isProtestIndex(i) || !token[i].Equals("r"))
                                {
                                    flg = false;
                                    break;
                                }
                            }
                        }
                        if (flg)
                        {
                            try
                            {
                                int tempNum = int.Parse(t.Token[t.Token.Count - 1]);
                                // 表示されている中で一番数の大きい値を取得するため
                                if (maxNumber <= tempNum)
                                {
                                    maxNumber = tempNum + 1;
                                }
                            }
                            catch (Exception e) { }
                        }
                    }
                }
            }
            return maxNumber;
        }

        private List<string> addDataList(List<string> dataList, String data, bool isNegative, bool isAnd, bool isProtest)
        {
            int findIndex = 1;
            int sortIndex = 0;
            bool findFlg = false;
            List<String> tempToken = Program.datatoken(data);
            if (isProtest)
            {
                tempToken[tempToken.Count - 4] = "o";
            }
            foreach (String s in dataList)
            {
                sortIndex++;
                if (isProtest)
                {
                    tempToken[tempToken.Count - 4] = "o";
                }
                List<String> dl = Program.datatoken(s);
                if (tokenMatch(dl, tempToken, isNegative, isAnd))
                {
                    findFlg = true;
                    findIndex = sortIndex;
                }
                if (isProtest)
                {
                    tempToken[tempToken.Count - 4] = "r";
                }
                if (tokenMatch(dl, tempToken, isNegative, isAnd))
                {
                    findFlg = true;
                    findIndex = sortIndex;
                }
            }
            if (findFlg)
            {
                dataList.Insert(findIndex, data);
            }
            else
            {
                dataList.Add(data);
            }
            return dataList;
        }

        private List<PrologData> addDataList(List<PrologData> dataList, String data, bool isNegative, bool isAnd, bool isProtest, String rootNodeGUID)
        {
            return addDataList(dataList, data, isNegative, isAnd, isProtest, rootNodeGUID, false);
        }

        /// <summary>
        /// Inserts the new line just after the last line in the same tree whose tokens share its
        /// prefix, so siblings stay together; with no match the line goes to the end. findIndex
        /// counts lines of every tree, so the new line lands right after the match in the full
        /// list. The root id is set on the new entry only when setRootNodeGUID is true.
        /// </summary>
        private List<PrologData> addDataList(List<PrologData> dataList, String data, bool isNegative, bool isAnd, bool isProtest, String rootNodeGUID, bool setRootNodeGUID)
        {
            int findIndex = 1;
            int sortIndex = 0;
            bool findFlg = false;
            List<String> tempToken = Program.datatoken(data);
            // A protest line is tried with o and with r at its fourth-last token, since existing
            // lines may hold either form at that spot.
            if (isProtest)
            {
                tempToken[tempToken.Count - 4] = "o";
            }
            foreach (PrologData s in dataList)
            {
                sortIndex++;
                if (s.RootNodeGUID == rootNodeGUID)
                {
                    if (isProtest)
                    {
                        tempToken[tempToken.Count - 4] = "o";
                    }
                    List<String> dl = Program.datatoken(s.Data);
                    if (tokenMatch(dl, tempToken, isNegative, isAnd))
                    {
                        findFlg = true;
                        findIndex = sortIndex;
                    }
                    if (isProtest)
                    {
                        tempToken[tempToken.Count - 4] = "r";
                    }
                    if (tokenMatch(dl, tempToken, isNegative, isAnd))
                    {
                        findFlg = true;
                        findIndex = sortIndex;
                    }
                }
            }
            if (findFlg)
            {
                PrologData tempData = new PrologData();
                tempData.Data = data;
                if (setRootNodeGUID)
                {
                    tempData.RootNodeGUID = rootNodeGUID;
                }
                dataList.Insert(findIndex, tempData);
            }
            else
            {
                PrologData tempData = new PrologData();
                tempData.Data = data;
                if (setRootNodeGUID)
                {
                    tempData.RootNodeGUID = rootNodeGUID;
                }
                dataList.Add(tempData);
            }
            return dataList;
        }

        /// <summary>
        /// Sets how much of the tail to ignore: 4 for a plain child, whose own o, n, a, m are
        /// skipped, 2 for a negation and 1 for an and-member, with and taking priority. For
        /// example, a new child [o,0,a,0,o,3,a,0] matches lines starting with [o,0,a,0].
        /// </summary>
        private bool tokenMatch(List<String> token, List<String> findToken, bool isNegative, bool isAnd)
        {
            int matchIndex = 4;
            if (isNegative)
            {
                matchIndex = 2;
            }
            if (isAnd)
            {
                matchIndex = 1;
            }
            return tokenMatch(token, findToken, matchIndex);
        }

        /// <summary>
        /// True when token begins with findToken minus its last matchindex entries, and false when
        /// token is shorter than that prefix.
        /// </summary>
        private bool tokenMatch(List<String> token, List<String> findToken, int matchindex)
        {
            if (token.Count >= findToken.Count - matchindex)
            {
                for (int i = 0; i < findToken.Count - matchindex; i++)
                {
                    if (!findToken[i].Equals(token[i]))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when token begins with all of findToken.
        /// </summary>
        public static bool prefixSearchToken(List<string> token, List<string> findToken)
        {
            if (token.Count < findToken.Count)
            {
                return false;
            }
            for (int i = 0; i < findToken.Count; i++)
            {
                if (!findToken[i].Equals(token[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool TokenEquals(List<string> token1, List<string> token2)
        {
            return TokenEquals(token1, token2, 0);
        }

        /// <summary>
        /// Lists of different lengths are never equal, and the last ignoredTailCount positions are
        /// not compared. For example, [o,0,a,1] and [o,0,e,2] are equal when 2 are ignored.
        /// </summary>
        public static bool TokenEquals(List<string> token1, List<string> token2, int ignoredTailCount)
        {
            if (token1.Count != token2.Count)
            {
                return false;
            }
            for (int i = 0; i < token1.Count - ignoredTailCount; i++)
            {
                if (!token2[i].Equals(token1[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Tries NewNode1 up to NewNode999 and returns the first name no term uses; if all are
        /// taken it returns NewNode.
        /// </summary>
        private string getNewNodeName()
        {
            string newNodeName = "NewNode";
            for (int i = 1; i < 1000; i++)
            {
                if (!findNodeName(newNodeName + i))
                {
                    return newNodeName + i;
                }
            }
            return newNodeName;
        }

        private bool findNodeName(string nodeName)
        {
            foreach (List<Term> nodeList in terms)
            {
                foreach (Term t in nodeList)
                {
                    string findName = t.Name;
                    // ディフォルトノードだった場合引数一個目の値にする
                    if (findName.Equals(@"\+"))
                    {
                        Term nt = (Term)t.Args[0];
                        findName = nt.Name;
                    }
                    if (nodeName.Equals(findName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        public string idToData(string id)
        {
            return idToData(id, false);
        }

        /// <summary>
        /// Renders a term as "[tokens],term" the way getDataList does when protest is true; without
        /// it, o is kept at protest positions. Returns null for an unknown id.
        /// </summary>
        public string idToData(string id, bool protest)
        {
            Term term = getTerm(id);
            if (term == null)
            {
                return null;
            }
            StringBuilder termsb = new StringBuilder();
            termsb.Append("[");
            if (protest)
            {
                for (int index = 0; index < term.Token.Count; index++)
                {
                    string rs = term.Token[index];
                    if (rs.Equals("o") && term.isProtestIndex(index))
                    {
                        termsb.Append("r,");
                    }
                    else
                    {
                        termsb.Append(rs + ",");
                    }
                }
            }
            else
            {
                foreach (string rs in term.Token)
                {
                    termsb.Append(rs + ",");
                }
            }
            termsb.Remove(termsb.Length - 1, 1);
            termsb.Append("]");
            termsb.Append(",");
            if (term.ToString().StartsWith(@"\+"))
            {
                Term nt = (Term)term.Args[0];
                termsb.Append(nt.ToString());
            }
            else
            {
                termsb.Append(term.ToString());
            }
            return termsb.ToString();
        }

        /// <summary>
        /// Renumbers the node's sibling group, and-members first and then negations, as 0, 1, 2 in
        /// the last token. The change is made in every term of the tree whose tokens start with a
        /// sibling's tokens, so descendants follow. Matching runs on a cloned snapshot, so a term
        /// already renumbered cannot match another sibling. Changes reach the live terms through
        /// changeTermToken by position. For example, a,2 and a,5 become a,0 and a,1.
        /// </summary>
        private string termSort(String id, string rootNodeGUID)
        {
            // 履歴用のターム情報保存用
            List<String> histIdList = searchHierarchyNodeId(id, rootNodeGUID);
            List<Object> clonedTerms = new List<object>();
            foreach (List<Term> nodeList in Terms)
            {
                List<Term> newNodeList = new List<Term>();
                foreach (Term t in nodeList)
                {
                    newNodeList.Add((Term)t.Clone());
                }
                clonedTerms.Add(newNodeList);
            }
            Term currentTerm = getTerm(id);
            int i = 0;
            int listIndex = 0;
            int termIndex = 0;
            foreach (String s in histIdList)
            {
                Term siblingTerm = getTempTerm(clonedTerms, s);
                listIndex = 0;
                foreach (List<Term> clonedNodeList in clonedTerms)
                {
                    termIndex = 0;
                    foreach (Term term in clonedNodeList)
                    {
                        if (rootNodeGUID != term.RootNodeGUID)
                        {
                            continue;
                        }
                        if (tokenMatch(term.Token, siblingTerm.Token, 0))
                        {
                            Term resetTerm = (Term)term.Clone();
                            List<string> tokenList = resetTerm.Token;
                            // Replaces only the position that holds the sibling's own number, so a
                            // descendant [o,0,a,5,o,0,a,0] of sibling a,5 becomes
                            // [o,0,a,1,o,0,a,0].
                            tokenList[siblingTerm.Token.Count - 1] = i.ToString();
                            resetTerm.Token = tokenList;
                            changeTermToken(resetTerm, listIndex, termIndex);
                        }
                        termIndex = termIndex + 1;
                    }
                    listIndex = listIndex + 1;
                }
                i++;
            }
            // The id is read after renumbering from the live term that changeTermToken updated, so
            // callers look the node up by its new id.
            return getTermNodeid(currentTerm);
        }

        /// <summary>
        /// Writes the new tokens into the live term at the same row and position and recomputes its
        /// Id from its text through Program.tdata. Both are copied into the inner term of a \+
        /// wrapper. Relation entries are renamed when the node id changed, so visibility is kept.
        /// </summary>
        private void changeTermToken(Term t, int listIndex, int termIndex)
        {
            List<Term> nodeList = (List<Term>)terms[listIndex];
            Term targetTerm = nodeList[termIndex];
            String oldNodeId = getTermNodeid(targetTerm);
            targetTerm.Token = t.Token;
            targetTerm.Id = Program.tdata(idToData(oldNodeId));
            if (t.ToString().StartsWith(@"\+"))
            {
                Term nt = (Term)targetTerm.Args[0];
                nt.Token = targetTerm.Token;
                nt.Id = targetTerm.Id;
            }
            // 新しいノードIDで親子関係を更新する
            String newNodeId = getTermNodeid(targetTerm);
            if (oldNodeId != newNodeId)
            {
                changeNodeRelation(oldNodeId, newNodeId);
            }
        }

        /// <summary>
        /// IDから親以下のAndリストを作成する
        /// </summary>
        private List<string> searchHierarchyNodeId(String id, string rootNodeGUID)
        {
            // Finds the sibling group of id: terms in the same tree with the same length and the
            // same tokens except the last two, one per distinct token list. a siblings come first,
            // then e siblings, and any other kind is dropped. Returns null when id is unknown.
            Term term = getTerm(id);
            if (term == null)
            {
                return null;
            }
            List<string> andNodeIds = new List<string>();
            List<string> negativeNodeIds = new List<string>();

            List<Term> siblingTerms = new List<Term>();
            List<String> siblingIds = new List<String>();
            foreach (List<Term> nodeList in terms)
            {
                foreach (Term t in nodeList)
                {
                    if (rootNodeGUID != t.RootNodeGUID)
                    {
                        continue;
                    }
                    if (t.Token.Count > 1 && term.Token.Count == t.Token.Count)
                    {
                        bool flg = true;
                        for (int i = 0; i < t.Token.Count - 2; i++)
                        {
                            if (!t.Token[i].Equals(term.Token[i]))
                            {
                                flg = false;
                            }
                        }
                        if (flg)
                        {
                            bool alreadyListed = siblingTerms.Exists(
                                delegate(Term vn)
                                {
                                    return TokenEquals(vn.Token, t.Token);
                                });
                            if (!alreadyListed)
                            {
                                siblingTerms.Add(t);
                            }
                        }
                    }
                }
            }
            if (siblingTerms.Count > 0)
            {
                foreach (Term t in siblingTerms)
                {
                    if (t.Token[t.Token.Count - 2].Equals("a"))
                    {
                        andNodeIds.Add(TermToNodeID(t));

                    }
                    else if (t.Token[t.Token.Count - 2].Equals("e"))
                    {
                        negativeNodeIds.Add(TermToNodeID(t));
                    }
                }
            }
            if (andNodeIds.Count > 0)
            {
                siblingIds.AddRange(andNodeIds);
            }
            if (negativeNodeIds.Count > 0)
            {
                siblingIds.AddRange(negativeNodeIds);
            }
            return siblingIds;
        }

        /// <summary>
        /// Counts the distinct first terms of rows that are one-token roots; the node menu uses
        /// this count to decide whether a root may be deleted or attached elsewhere.
        /// </summary>
        public int getRootNodeCount()
        {
            System.Collections.Hashtable tempRHash = new Hashtable();
            int rootCount = 0;
            foreach (List<Term> tl in terms)
            {
                if (tl[0].Token.Count == 1 && !tempRHash.Contains(tl[0].UniqueID))
                {
                    tempRHash.Add(tl[0].UniqueID, null);
                    rootCount++;
                }
            }
            return rootCount;
        }

        private void AddNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editFlg = true;
            // The three flags are negative, and, protest; all false adds a plain child on a new
            // or-branch.
            addNode(false,false,false);
        }

        private void AddNegativeNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editFlg = true;
            addNode(true, false, false);
        }

        private void DeleteNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editFlg = true;
            deleteNode();
        }

        private void AndNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editFlg = true;
            addNode(false, true, false);
        }

        private void AddProtestNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editFlg = true;
            // A protest child is created as a negative protest, which gives it the r, number, e,
            // number tail.
            addNode(true, false, true);
        }

        private void saveAsTextWithTreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Saves only the clicked node's tree. It clears editFlg like the full save.
            if (saveFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                editFlg = false;
                Term currentTerm = getTerm(currentNode.ID.ToString());
                saveAsTextWithAllNodes(currentTerm.RootNodeGUID);
            }
        }

        private void saveAsTextWithOpenedNodesOfTreeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (saveFileDialog2.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Term currentTerm = getTerm(currentNode.ID.ToString());
                saveAsTextWithOpenedNodes(currentTerm.RootNodeGUID);
            }
        }

        private void DetachNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            editFlg = true;
            detachNode();
        }

        private void AddToAnotherNormalNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Passes the source's tree id so that only nodes of other trees can be chosen as
            // targets.
            changeSelectable(false, false, false, ((ClassNode)currentNode).RootNodeGUID);
        }

        private void AddToAnotherAndNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeSelectable(false, true, false, ((ClassNode)currentNode).RootNodeGUID);
        }

        private void AddToAnotherNegativeNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeSelectable(true, false, false, ((ClassNode)currentNode).RootNodeGUID);
        }

        private void AddToAnotherProtestNodeToolStripMenuItem_Click(object sender, EventArgs e)
        {
            changeSelectable(true, false, true, ((ClassNode)currentNode).RootNodeGUID);
        }

        private void resetSelectable()
        {
            resetSelectable(true);
        }
        /// <summary>
        /// Clears all highlights; callers that change more afterwards pass false to skip the extra
        /// redraw.
        /// </summary>
        private void resetSelectable(bool isUpdate)
        {
            foreach (ElriBex.ChartControl.Nodes.Node node in chartControl1.NodeList)
            {
                if (node is ClassNode)
                {
                    ((ClassNode)node).Selectable = false;
                }
            }
            if (isUpdate)
            {
                chartControl1.Update();
            }
        }

        /// <summary>
        /// Remembers currentNode and the join kind in srcNode_, clears the highlights, then
        /// highlights valid targets in other trees. A root target is allowed only for a plain or
        /// protest join, and a protest join needs a target with children. Negative, and and protest
        /// joins exclude \+ targets and protest-flagged targets. Selection mode turns on only when
        /// at least one node qualifies.
        /// </summary>
        private void changeSelectable(bool isNegative, bool isAnd, bool isProtest, string rootNodeGUID)
        {
            // src情報を更新する
            if (srcNode_ == null)
            {
                srcNode_ = new SrcNode();
            }
            srcNode_.Node = currentNode;
            srcNode_.IsNegative = isNegative;
            srcNode_.IsAnd = isAnd;
            srcNode_.IsProtest = isProtest;
            resetSelectable(false);
            foreach (ElriBex.ChartControl.Nodes.Node node in chartControl1.NodeList)
            {
                if (node is ClassNode)
                {
                    Term term = getTerm(node.ID.ToString());
                    if (term != null)
                    {
                        if (rootNodeGUID != term.RootNodeGUID)
                        {
                            if ((!isAnd && (!isNegative || isProtest)) || term.Token.Count != 1)
                            {
                                if (!isProtest || getChildList(terms, getTermNodeid(term)).Count != 0)
                                {
                                    if ((!isNegative && !isAnd && !isProtest) || !getTermNodeid(term).StartsWith(@"\+"))
                                    {
                                        if ((!isNegative && !isAnd && !isProtest) || !term.ProtestFlg)
                                        {
                                            ((ClassNode)node).Selectable = true;
                                            selectMode_ = true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            this.chartControl1.Update();
        }

        /// <summary>
        /// Moves the remembered source subtree under the clicked target. termSort renumbers the
        /// target's siblings, the next numbers are found as in addNode, and createToken builds the
        /// join prefix. Each moved term is written again with that prefix before its own tokens,
        /// inside the target's tree. The old lines are removed from the source tree, relation
        /// parents are redirected, and everything is parsed again.
        /// </summary>
        public void attachNode()
        {
            if (srcNode_ == null)
            {
                return;
            }
            bool isAnd = srcNode_.IsAnd;
            bool isNegative = srcNode_.IsNegative;
            bool isProtest = srcNode_.IsProtest;
            // 移動元ノードを取得する
            Term fromTerm = getTerm(srcNode_.Node.ID.ToString());
            if (fromTerm == null)
            {
                return;
            }
            String fromId = getTermNodeid(fromTerm);
            // 移動先ノードを取得する
            Term currentTerm = getTerm(currentNode.ID.ToString());
            if (currentTerm == null)
            {
                return;
            }
            String id = termSort(currentNode.ID.ToString(), currentTerm.RootNodeGUID);
            currentTerm = getTerm(id);
            if (currentTerm == null)
            {
                return;
            }
            List<Term> childTerms = getAllChildTermList(terms, andList, id);
            int targetLength = currentTerm.Token.Count;
            if (targetLength == 1)
            {
                targetLength = 0;
            }
            int maxOrNumber = 0;
            int maxAndNumber = 0;
            foreach (Term t in childTerms)
            {
                List<String> s = t.Token;
                if (targetLength < s.Count)
                {
                    try
                    {
                        int tempOrNumber = int.Parse(s[targetLength + 1]);
                        // 表示されている中で一番数の大きい値を取得するため
                        if (maxOrNumber <= tempOrNumber)
                        {
                            maxOrNumber = tempOrNumber + 1;
                        }
                        int tempAndNumber = int.Parse(s[targetLength + 3]);
                        // 表示されている中で一番数の大きい値を取得するため
                        if (maxAndNumber <= tempAndNumber)
                        {
                            maxAndNumber = tempAndNumber + 1;
                        }
                    }
                    catch (Exception e) { }
                }
            }
            if (isProtest)
            {
                maxOrNumber = -1;
                List<string> tempResetToken = new List<string>();
                foreach (String s in currentTerm.Token)
                {
                    if (!s.Equals(""))
                    {
                        tempResetToken.Add(s);
                    }
                }
                if (tempResetToken.Count > 0)
                {
                    tempResetToken.Add("o");
                }

                foreach (Term t in childTerms)
                {
                    if (t.Token.Count == currentTerm.Token.Count + 4 && prefixSearchToken(t.Token, tempResetToken))
                    {
                        int tempOrNumber = int.Parse(t.Token[t.Token.Count - 3]);
                        if (maxOrNumber == -1)
                        {
                            maxOrNumber = tempOrNumber;
                        }
                        if (tempOrNumber < maxOrNumber)
                        {
                            maxOrNumber = tempOrNumber;
                        }
                    }
                }
                if (maxOrNumber == -1)
                {
                    maxOrNumber = 0;
                }
            }
            List<string> resetToken = new List<string>();
            for (int index = 0; index < currentTerm.Token.Count; index++)
            {
                if (currentTerm.Token[index].Equals("o") && currentTerm.isProtestIndex(index))
                {
                    resetToken.Add("r");
                }
                else
                {
                    resetToken.Add(currentTerm.Token[index]);
                }
            }
            List<string> childToken = createToken(resetToken, maxOrNumber, maxAndNumber, isNegative, isAnd, isProtest,currentTerm.RootNodeGUID);
            // Collects the source node, its descendants, and its negation siblings with their
            // descendants.
            List<string> deleteNodeId = searchDeleteNodeId(fromId);
            deleteNodeId.Insert(0, fromId);
            // 自分の否定関係にあるものを削除する
            List<string> negativeList = searchDeleteNegativeNodeId(fromId);
            if (negativeList != null && negativeList.Count > 0)
            {
                foreach (string negId in negativeList)
                {
                    deleteNodeId.Add(negId);
                    List<string> tempList = searchDeleteNodeId(negId);
                    foreach (string tempId in tempList)
                    {
                        deleteNodeId.Add(tempId);
                    }
                }
            }
            List<string> changeIdList = new List<string>();
            List<String> nonDupIds = new List<string>();
            foreach (List<Term> nodeList in terms)
            {
                // 一致するものがあったら追加する
                foreach (Term termToExamine in nodeList)
                {
                    string deleteNodeIdFound = deleteNodeId.Find(
                        delegate(String id2)
                        {
                            Term t = getTerm(id2);
                            return t.UniqueID == termToExamine.UniqueID;
                        });
                    if (deleteNodeIdFound != null)
                    {
                        string nonDupIdFound = nonDupIds.Find(
                            delegate(String id2)
                            {
                                return id2 == deleteNodeIdFound;
                            });
                        if (nonDupIdFound == null)
                        {
                            nonDupIds.Add(deleteNodeIdFound);
                        }
                    }
                }
            }
            // 移動先のツリーのルートIDを使用する
            String rootNodeGUID = currentTerm.RootNodeGUID;
            List<PrologData> tempData = new List<PrologData>();
            foreach (string s in nonDupIds)
            {
                Term ct = getTerm(s);
                List<String> tempToken = new List<string>();
                foreach (string str in childToken)
                {
                    tempToken.Add(str);
                }
                for (int index = 0; index < ct.Token.Count; index++)
                {
                    if (ct.Token[index] == "")
                    {
                        continue;
                    }
                    if (ct.Token[index].Equals("o") && ct.isProtestIndex(index))
                    {
                        tempToken.Add("r");
                    }
                    else
                    {
                        tempToken.Add(ct.Token[index]);
                    }
                }
                StringBuilder termsb = new StringBuilder();
                if (ct.ToString().StartsWith(@"\+"))
                {
                    Term nt = (Term)ct.Args[0];
                    termsb.Append(nt.ToString());
                }
                else
                {
                    termsb.Append(ct.ToString());
                }
                string tempTokenString = tempToken.Count == 0 ? "" : getTokenString(tempToken);
                PrologData tempProlog = new PrologData();
                tempProlog.Data = "[" + tempTokenString + "]," + termsb.ToString();
                tempProlog.RootNodeGUID = rootNodeGUID;
                tempProlog.IsNegative = ct.Fail;
                tempProlog.IsProtest = ct.ProtestFlg;
                // Terms that sit in some and-clause body are flagged IsAnd, so addDataList places
                // them beside their head's line. The source root itself takes the chosen join
                // kind.
                string tempRoot = getAndListHeadId(andList, s);
                if (tempRoot != s)
                {
                    tempProlog.IsAnd = true;
                }
                if (ct.Token.Count == 1)
                {
                    tempProlog.IsAnd = isAnd;
                    tempProlog.IsNegative = isNegative;
                    tempProlog.IsProtest = isProtest;
                }
                tempData.Add(tempProlog);
                // The id after the move is worked out from a copy with r turned back into o,
                // parsed the way Program would, and used to rename the relation entry.
                List<String> defaultChangeToken = new List<string>();
                foreach (string str in childToken)
                {
                    if (str == "r")
                    {
                        defaultChangeToken.Add("o");
                    }
                    else
                    {
                        defaultChangeToken.Add(str);
                    }
                }
                for (int index = 0; index < ct.Token.Count; index++)
                {
                    if (!ct.Token[index].Equals(""))
                    {
                        defaultChangeToken.Add(ct.Token[index]);
                    }
                }
                string changeTokenString = defaultChangeToken.Count == 0 ? "" : getTokenString(defaultChangeToken);
                PrologData defaultTempProlog = new PrologData();
                defaultTempProlog.Data = "[" + changeTokenString + "]," + termsb.ToString();
                defaultTempProlog.RootNodeGUID = rootNodeGUID;
                Term chTerm = Program.CreateTerm(Program.TreeSet(defaultTempProlog.Data, defaultTempProlog.RootNodeGUID));
                changeIdList.Add(getTermNodeid(chTerm));
            }
            // 親子関係を変更する
            if (!isProtest && (isAnd || isNegative))
            {
                // And and negation joins make the source a sibling of the target, so it takes the
                // target's parent. Plain and protest joins make the target its parent.
                string parentId = getParentNodeRelationId(id);
                if (parentId != null)
                {
                    changeParentNodeRelation(fromId, parentId);
                }
            }
            else
            {
                changeParentNodeRelation(fromId, id);
            }
            for (int chIdLoop = 0; chIdLoop < changeIdList.Count; chIdLoop++)
            {
                changeNodeRelation(nonDupIds[chIdLoop], changeIdList[chIdLoop]);
            }
            List<PrologData> data = getDataList(currentTerm.RootNodeGUID);
            foreach (PrologData ts in tempData)
            {
                // Each moved line is inserted beside its related lines in the target tree and
                // given the target's root id.
                data = addDataList(data, ts.Data, ts.IsNegative, ts.IsAnd, ts.IsProtest, currentTerm.RootNodeGUID, true);
            }
            List<String> deleteDataId = new List<string>();
            foreach (String ds in deleteNodeId)
            {
                String dataToDelete = idToData(ds, true);
                if (dataToDelete != null)
                {
                    deleteDataId.Add(dataToDelete);
                }
            }
            foreach (String ds in deleteDataId)
            {
                // Lines are removed from the source tree, matched by the text they had before the
                // move.
                data = removeData(data, ds, fromTerm.RootNodeGUID);
            }
            nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
            Program p = new Program();
            p.resetTerm(data);
            chartControl1.NodeList.Clear();
            chartControl1.ConnectorList.Clear();
            Terms = p.Terms;
            AndList = p.AndList;
            setNodeRelationList(Terms, true);
            setNode(p.Terms, p.AndList);
        }

        private void addRootNodeToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Appends a "[],root()" line with no tokens and parses everything again, which adds a
            // separate root tree.
            nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
            List<PrologData> data = getDataList(null);
            PrologData tempData = new PrologData();
            tempData.Data = "[],root()";
            data.Add(tempData);
            Program program = new Program();
            program.resetTerm(data);
            chartControl1.NodeList.Clear();
            chartControl1.ConnectorList.Clear();
            Terms = program.Terms;
            AndList = program.AndList;
            setNodeRelationList(Terms, true);
            setNode(program.Terms, program.AndList);
        }

        private void undoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The manager receives the current state and returns the state to restore, or null
            // when there is nothing to undo. nodeStateManager is static, so every open trace form
            // shares one history. All four parts are swapped in before the redraw.
            NodeState state = nodeStateManager.Undo(terms, andList, nodeRelationList, attributeClosedHash_);
            if (state != null)
            {
                chartControl1.NodeList.Clear();
                chartControl1.ConnectorList.Clear();
                Terms = state.Terms;
                AndList = state.AndList;
                nodeRelationList = state.NodeRelationList;
                AttributeClosedHash = state.AttributeClosedHash;
                setNode(Terms, AndList);
            }
        }

        private void redoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            NodeState state = nodeStateManager.Redo(terms, andList, nodeRelationList, attributeClosedHash_);
            if (state != null)
            {
                chartControl1.NodeList.Clear();
                chartControl1.ConnectorList.Clear();
                Terms = state.Terms;
                AndList = state.AndList;
                nodeRelationList = state.NodeRelationList;
                AttributeClosedHash = state.AttributeClosedHash;
                setNode(Terms, AndList);
            }
        }

        /// <summary>
        /// When a variable was bound, collects the terms to rewrite: every term with the clicked
        /// node's tokens in its tree, the body members of and-clauses headed there, and the
        /// ancestors back along the row with their and-bodies. The walk stops at the first ancestor
        /// with more than one non-failing child whose tokens differ from the path's child beyond
        /// the last two positions, which is a branch point.
        /// </summary>
        private List<Term> getVariableUpdateTerm(Term currentTerm, bool isVariableUpdated)
        {
            List<Term> updateTermList = new List<Term>();
            if (isVariableUpdated)
            {
                foreach (List<Term> nodeList in terms)
                {
                    for (int termIndex = 0; termIndex < nodeList.Count; termIndex++)
                    {
                        Term checkTerm = nodeList[termIndex];
                        if (TokenEquals(checkTerm.Token, currentTerm.Token) && checkTerm.RootNodeGUID.Equals(currentTerm.RootNodeGUID))
                        {
                            updateTermList.Add(checkTerm);
                            foreach (var basicStatement in AndList)
                            {
                                if (TokenEquals(basicStatement.Head.Token, currentTerm.Token) && basicStatement.Head.RootNodeGUID.Equals(currentTerm.RootNodeGUID))
                                {
                                    foreach (var basicStatementBody in basicStatement.Body)
                                    {
                                        updateTermList.Add(basicStatementBody);
                                    }
                                }
                            }
                            Term parentTerm = (Term)currentTerm.Clone();
                            for (int parentIndex = termIndex - 1; parentIndex >= 0; parentIndex--)
                            {
                                if (checkOrNode(parentTerm, nodeList[parentIndex]) > 1)
                                {
                                    break;
                                }
                                parentTerm = (Term)nodeList[parentIndex].Clone();
                                updateTermList.Add(nodeList[parentIndex]);
                                foreach (var basicStatement in AndList)
                                {
                                    if (TokenEquals(basicStatement.Head.Token, nodeList[parentIndex].Token) && basicStatement.Head.RootNodeGUID.Equals(nodeList[parentIndex].RootNodeGUID))
                                    {
                                        foreach (var basicStatementBody in basicStatement.Body)
                                        {
                                            updateTermList.Add(basicStatementBody);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return updateTermList;
        }

        /// <summary>
        /// Counts the parent's non-failing children of the same length whose tokens differ from
        /// currentTerm's beyond the last two positions, meaning other branches rather than and or
        /// negation siblings.
        /// </summary>
        private int checkOrNode(Term currentTerm, Term parentTerm)
        {
            int orCount = 0;
            List<Term> orNodeTerm = getOrNode(parentTerm);
            foreach (Term t in orNodeTerm)
            {
                if (currentTerm.Token.Count == t.Token.Count && !TokenEquals(currentTerm.Token, t.Token, 2))
                {
                    orCount++;
                }
            }
            return orCount;
        }

        private List<Term> getOrNode(Term currentTerm)
        {
            List<Term> orList = new List<Term>();
            List<string> childlist = getChildList(terms, getTermNodeid(currentTerm));
            foreach (string id in childlist)
            {
                Term childTerm = getTerm(id);
                if (!childTerm.Fail)
                {
                    orList.Add(childTerm);
                }
            }
            return orList;
        }


        /// <summary>
        /// Matches by exact token list and root id, not by object, because the rows hold separate
        /// term objects for the same node.
        /// </summary>
        private bool containsTerm(List<Term> termList, Term term)
        {
            foreach (Term t in termList)
            {
                if (TokenEquals(t.Token, term.Token) && t.RootNodeGUID.Equals(term.RootNodeGUID))
                {
                    return true;
                }
            }
            return false;
        }

        private void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ProlegSettingDialog setting = new ProlegSettingDialog();
            setting.ShowDialog();

        }

        /// <summary>
        /// Runs the tree through the configured swipl executable. Header lines are read from the
        /// header file and written together with every node line to the modified file in UTF-8
        /// without a byte order mark. swipl is started with the configured arguments and given up
        /// to 30 seconds, and the tree is rebuilt from the result file. Any failure shows a warning
        /// and leaves the tree unchanged.
        /// </summary>
        private void updateToolStripMenuItem_Click(object sender, EventArgs e)
        {
            string swiplPath = Properties.Settings.Default.Proleg_Swipl;
            string commandLine = Properties.Settings.Default.Proleg_CommandLineArguments;
            string workingDirectory = Properties.Settings.Default.Proleg_WorkingDirectory;
            string headerFilePath = Properties.Settings.Default.Proleg_HeaderFile;
            string modifiedFilePath = Properties.Settings.Default.Proleg_ModifiedFile;
            string resultFilePath = Properties.Settings.Default.Proleg_ResultFile;

            if (swiplPath == null || swiplPath.Length <= 0)
            {
                MessageBox.Show("Swiplの設定が未設定です。", "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            if (workingDirectory == null || workingDirectory.Length <= 0)
            {
                // Empty path settings fall back to the working folder and files beside the
                // application.
                workingDirectory = Application.StartupPath;
            }

            headerFilePath = Properties.Settings.Default.Proleg_HeaderFile;
            if (headerFilePath == null || headerFilePath.Length <= 0)
            {
                headerFilePath = Application.StartupPath + @"\header.pl";
            }

            modifiedFilePath = Properties.Settings.Default.Proleg_ModifiedFile;
            if (modifiedFilePath == null || modifiedFilePath.Length <= 0)
            {
                modifiedFilePath = Application.StartupPath + @"\prolegmodified.pl";
            }

            resultFilePath = Properties.Settings.Default.Proleg_ResultFile;
            if (resultFilePath == null || resultFilePath.Length <= 0)
            {
                resultFilePath = Application.StartupPath + @"\prolegresult.trc";
            }

            // A null root id means that lines of every tree are written.
            string rootNodeGUID = null;

            List<string> headerData = readHeaderFile(headerFilePath);

            if (headerData == null)
            {
                return;
            }
                       
            List<PrologData> data = new List<PrologData>();
            Hashtable tempRHash = new Hashtable();
            List<Term> tl = getTermList();
            // Same serialization as the full text save, including the renumbering of protest
            // branches to r.
            foreach (Term t in tl)
            {
                List<string> tempToken = new List<string>();
                List<string> resetToken = new List<string>();
                String nodeid = "";
                StringBuilder termsb = new StringBuilder();
                termsb.Append("[");
                for (int index = 0; index < t.Token.Count; index++)
                {
                    string s = t.Token[index];
                    if (s.Equals("o") && t.Token.Count - 4 == index && t.ProtestFlg)
                    {
                        string tempString = "";
                        tempToken.Add(t.Token[index]);
                        tempToken.Add(t.Token[index + 1]);
                        tempToken.Add(t.Token[index + 2]);
                        foreach (string tempStr in tempToken)
                        {
                            tempString += tempStr;
                        }
                        tempToken.Add(t.Token[index + 3]);
                        // 同じ番号情報がないかどうかチェックする
                        int tempRNum = 0;
                        if (!tempRHash.ContainsKey(tempString))
                        {
                            tempRHash.Add(tempString, 0);
                        }
                        else
                        {
                            // 表示されている中で一番数の大きい値を取得するため
                            if ((int)tempRHash[tempString] >= 0)
                            {
                                tempRNum = (int)tempRHash[tempString] + 1;
                                tempRHash[tempString] = tempRNum;
                            }
                        }
                        resetToken.Add("r");
                        resetToken.Add(tempRNum.ToString());
                        termsb.Append("r,");
                        termsb.Append(tempRNum.ToString() + ",");
                        index++;
                        // Token = o,0,a,0番以下のToken情報を変更する
                        changeChildToken(tl, tempToken, resetToken);
                    }
                    else
                    {
                        tempToken.Add(t.Token[index]);
                        resetToken.Add(t.Token[index]);
                        termsb.Append(s + ",");
                    }
                }
                termsb.Remove(termsb.Length - 1, 1);
                termsb.Append("]");
                termsb.Append(",");
                if (t.ToString().StartsWith(@"\+"))
                {
                    Term nt = (Term)t.Args[0];
                    termsb.Append(nt.ToString());
                    nodeid = @"\+" + nt.UniqueID;
                }
                else
                {
                    termsb.Append(t.ToString());
                    nodeid = t.UniqueID;
                }
                // 既に格納されているかどうか
                PrologData found =
                    data.Find(
                        delegate(PrologData s)
                        {
                            return s.Data == termsb.ToString() && s.RootNodeGUID == t.RootNodeGUID;
                        });
                NodeRelation foundRelation =
                    nodeRelationList.Find(
                        delegate(NodeRelation vn)
                        {
                            return vn.NodeId == nodeid;
                        });
                if (found == null && foundRelation != null)
                {
                    if (rootNodeGUID == null || (rootNodeGUID != null && rootNodeGUID == t.RootNodeGUID))
                    {
                        PrologData tempProlog = new PrologData();
                        tempProlog.Data = termsb.ToString();
                        tempProlog.RootNodeGUID = t.RootNodeGUID;
                        data.Add(tempProlog);
                    }
                }
            }

            try
            {
                // false means no byte order mark is written at the start of the file.
                Encoding utf8Encoding = new UTF8Encoding(false);
                using (StreamWriter writer = new StreamWriter(modifiedFilePath, false, utf8Encoding))
                {
                    foreach (string header in headerData)
                    {
                        writer.WriteLine(header);
                    }
                    foreach (PrologData d in data)
                    {
                        if (newFormat)
                        {
                            writer.WriteLine(@"node(" + d.Data + @").");
                        }
                        else
                        {
                            writer.WriteLine(d.Data);
                        }
                    }
                    writer.Close();
                }
            }
            catch (Exception)
            {
                string message = string.Format("ファイルの書き込みに失敗しました。 [{0}]", modifiedFilePath);
                MessageBox.Show(message, "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            Process process = null;

            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo
                {
                    FileName = swiplPath,
                    Arguments = commandLine,
                    WorkingDirectory = workingDirectory,
                    CreateNoWindow = false,
                    UseShellExecute = false
                };
                process = Process.Start(processStartInfo);
                // If swipl is still running after 30 seconds, reading ExitCode throws. The catch
                // below then kills the process and reports the failure.
                process.WaitForExit(30000);

                int exitCode = process.ExitCode;
                if (exitCode != 0)
                {
                    string message = string.Format("コマンドの実行に失敗しました。 code[{0}]", exitCode);
                    MessageBox.Show(message, "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
            catch (Exception)
            {
                if (process != null)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (Exception)
                    {
                        string messageText = string.Format("コマンドの終了に失敗しました。 [{0} {1}]", swiplPath, commandLine);
                        MessageBox.Show(messageText, "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                string message = string.Format("コマンドの実行に失敗しました。 [{0} {1}]", swiplPath, commandLine);
                MessageBox.Show(message, "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                // The process object is disposed on every path, whether it succeeded, failed or
                // was killed.
                if (process != null)
                {
                    process.Dispose();
                }
            }

            try
            {
                List<PrologData> prologDatas = getPrologDataList(resultFilePath);
                if (prologDatas != null)
                {

                    // The snapshot is taken only once a result has been read, so a failed run
                    // leaves no undo step.
                    nodeStateManager.Change(terms, andList, nodeRelationList, attributeClosedHash_);
                    Program program = new Program();
                    program.resetTerm(prologDatas);
                    chartControl1.NodeList.Clear();
                    chartControl1.ConnectorList.Clear();
                    Terms = program.Terms;
                    AndList = program.AndList;
                    setNodeRelationList(Terms, true);
                    setNode(program.Terms, program.AndList);
                }
                else
                {
                    return;
                }
            }
            catch (Exception)
            {
                string message = string.Format("ファイルの読み込みに失敗しました。 [{0}]", resultFilePath);
                MessageBox.Show(message, "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Keeps only blank lines and directive lines starting with :- from the header file. The
        /// encoding is detected from the bytes by Program.GetCode, with UTF-8 when it returns null.
        /// A missing file shows a warning and returns null, which stops the update.
        /// </summary>
        public List<string> readHeaderFile(string path)
        {
            List<string> headerData = new List<string>();
            if (File.Exists(path))
            {
                FileStream openFileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                byte[] fileBytes = new byte[openFileStream.Length];
                openFileStream.Read(fileBytes, 0, fileBytes.Length);
                openFileStream.Close();

                Encoding fileCode = Program.GetCode(fileBytes);
                String readLine = "";
                using (StreamReader reader = new StreamReader(path, fileCode ?? Encoding.UTF8))
                {
                    while ((readLine = reader.ReadLine()) != null)
                    {
                        if (readLine.Length == 0 || readLine.StartsWith(@":-"))
                        {
                            headerData.Add(readLine);
                        }
                    }
                    reader.Close();
                }
            }
            else
            {
                string message = string.Format("ファイルの読み込みに失敗しました。 [{0}]", path);
                MessageBox.Show(message, "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            return headerData;
        }

        /// <summary>
        /// Reads result lines, skipping blanks and directives, and takes the inner text of
        /// node(...). wrappers; for example node([o,0,a,0],p(a)). becomes [o,0,a,0],p(a). Lines
        /// without the wrapper are used as they are. An empty result yields a single [],root() line
        /// so a tree always exists, and a missing file returns null after a warning.
        /// </summary>
        public List<PrologData> getPrologDataList(string path)
        {
            List<PrologData> prologDataList = new List<PrologData>();
            if (File.Exists(path))
            {
                FileStream openFileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
                byte[] fileBytes = new byte[openFileStream.Length];
                openFileStream.Read(fileBytes, 0, fileBytes.Length);
                openFileStream.Close();

                Encoding fileCode = Program.GetCode(fileBytes);
                String readLine = "";
                using (StreamReader reader = new StreamReader(path, fileCode ?? Encoding.UTF8))
                {
                    while ((readLine = reader.ReadLine()) != null)
                    {
                        if (readLine.Length == 0 || readLine.StartsWith(@":-"))
                        {
                            continue;
                        }
                        if (readLine.StartsWith("node(") && readLine.EndsWith(")."))
                        {
                            readLine = readLine.Substring("node(".Length, readLine.Length - "node(".Length - ").".Length);
                        }
                        PrologData prologData = new PrologData();
                        prologData.Data = readLine;
                        prologDataList.Add(prologData);
                    }
                    reader.Close();
                }
                if (prologDataList.Count <= 0)
                {
                    PrologData prologData = new PrologData();
                    prologData.Data = "[],root()";
                    prologDataList.Add(prologData);
                }
            }
            else
            {
                string message = string.Format("ファイルの読み込みに失敗しました。 [{0}]", path);
                MessageBox.Show(message, "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return null;
            }
            return prologDataList;
        }
    }
}

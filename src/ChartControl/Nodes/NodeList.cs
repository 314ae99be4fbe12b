/*
 * Keeps a chart's nodes in paint order and adds lookup, hit testing, selection and group dragging.
 * Index order is z-order: DrawList paints from first to last, and ContainsList searches from last
 * to first, so the node painted on top is the one hit. A drag runs BeginDraggingSelectedNode, then
 * DraggingList for each move, then EndDragList; dragList and dragPt carry the state between those
 * calls. Add copies Owner into each node and is the only insertion path that sets it.
 */
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace ElriBex.ChartControl.Nodes
{
    /// <summary>
    /// チャートのノードのリストです。選択とドラッグを管理します。
    /// </summary>
    public class NodeList : ArrayList
    {
        // ドラッグ中のノード
        private ArrayList dragList = new ArrayList();
        // 直前のドラッグ位置
        private Point dragPt;
        // ノードを表示しているコントロール
        internal Control Owner;

        public override int Add(object value)
        {
            ((Node)value).Owner = Owner;
            // A value that is not a Node throws on the cast before anything is stored. Owner must
            // already be set, because nodes keep the value they receive here.
            return base.Add(value);
        }

        /// <summary>
        /// IDでノードを検索します。
        /// </summary>
        public Node FindNode(string id)
        {
            foreach (Node node in this)
            {
                // Uses ordinal string comparison. With duplicate IDs, such as those from Clone,
                // the earliest node wins; no match returns null.
                if (node.ID == id)
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 点にある表示中のノード（最前面）を返します。
        /// </summary>
        public Node ContainsList(Point pt)
        {
            return ContainsList(pt, null);
        }

        /// <summary>
        /// 点にある表示中のノード（除外ノード以外の最前面）を返します。
        /// </summary>
        public Node ContainsList(Point pt, Node except)
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                Node node = (Node)this[i];
                // except lets a caller skip one node, such as one being dragged, to find what lies
                // beneath it. Hidden nodes are never hit.
                if (node != except && node.Visible && node.Contains(pt))
                {
                    return node;
                }
            }
            return null;
        }

        /// <summary>
        /// 点にあるノードを選択状態にします。
        /// </summary>
        public void selectNode(Point pt)
        {
            Node node = ContainsList(pt);
            if (node != null)
            {
                // Adds to the selection; all other nodes keep their Selected state.
                node.Selected = true;
            }
        }

        public ArrayList getSelectList()
        {
            ArrayList list = new ArrayList();
            foreach (Node node in this)
            {
                if (node.Selected)
                {
                    list.Add(node);
                }
            }
            return list;
        }

        public void AllClearSelectNode()
        {
            foreach (Node node in this)
            {
                node.Selected = false;
            }
        }

        /// <summary>
        /// 複数のノードが選択されているかどうか
        /// </summary>
        public bool checkMultiSelect()
        {
            return getSelectList().Count >= 2;
        }

        /// <summary>
        /// 選択中のノードとその子ノードのドラッグを開始します。
        /// </summary>
        public void BeginDraggingSelectedNode(Point pt)
        {
            dragPt = pt;
            dragList.Clear();
            // Only direct children join, not grandchildren. The Contains checks keep each node in
            // the list once, so a selected child of a selected parent still moves only once per
            // step.
            foreach (Node node in getSelectList())
            {
                if (!dragList.Contains(node))
                {
                    dragList.Add(node);
                }
                foreach (Node child in node.Child)
                {
                    if (!dragList.Contains(child))
                    {
                        dragList.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// ドラッグ中のノードを点まで移動します。
        /// </summary>
        public void DraggingList(Point pt)
        {
            foreach (Node node in dragList)
            {
                // Moves by the change since the previous point: dragPt (10,10) and pt (15,8) shift
                // every dragged node by (+5,-2). Updating dragPt afterwards keeps later calls
                // incremental.
                node.Location = new Point(node.Left + pt.X - dragPt.X, node.Top + pt.Y - dragPt.Y);
            }
            dragPt = pt;
        }

        /// <summary>
        /// ドラッグを終了し、ドラッグしていたノードの数を返します。
        /// </summary>
        public int EndDragList()
        {
            int count = dragList.Count;
            dragList.Clear();
            return count;
        }

        public void DrawList(Graphics g)
        {
            foreach (Node node in this)
            {
                if (node.Visible)
                {
                    node.Draw(g);
                }
            }
        }
    }
}

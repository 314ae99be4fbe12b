/*
 * Models one rectangular chart element: a location and size in chart coordinates, colours, a font,
 * visibility and selection flags, and a parent with a list of children. The bounds drive three hit
 * tests: Contains counts the edges as inside, resizeAreaContains finds the right and bottom grip
 * strips, and NodeIntersectsWith uses Rectangle overlap. resize then moves those edges while the
 * top-left corner stays fixed, never going below MinimumSize. Owner is set by NodeList.Add;
 * Invalidate and changeResizeCursor act on it and do nothing while it is null.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ElriBex.ChartControl.Edges;

namespace ElriBex.ChartControl.Nodes
{
    /// <summary>
    /// チャート上に描画される矩形のノードです。
    /// </summary>
    public class Node : ICloneable
    {
        private Point location;
        /// <summary>
        /// Defaults to 100x50. MinimumSize defaults to 0x0, so resize can shrink a node to nothing
        /// unless a minimum is set.
        /// </summary>
        private Size size = new Size(100, 50);
        private Size minimumSize;
        private string id = "";
        private Node parent;
        private List<Node> child = new List<Node>();
        private Color foreColor = Color.Black;
        private Color backColor = Color.White;
        /// <summary>
        /// Each node creates its own Font, but Clone shares it between the original and the copy.
        /// </summary>
        private Font drawFont = new Font("Arial", 8);
        private bool isResize;
        private bool visible = true;
        private bool selected;

        // ノードを表示しているコントロール（NodeList に追加された時に設定）
        internal Control Owner;

        public Point Location
        {
            get { return location; }
            set { location = value; }
        }

        public Size Size
        {
            get { return size; }
            set { size = value; }
        }

        public Size MinimumSize
        {
            get { return minimumSize; }
            set { minimumSize = value; }
        }

        public int Left
        {
            get { return location.X; }
        }

        public int Top
        {
            get { return location.Y; }
        }

        public int Right
        {
            get { return location.X + size.Width; }
        }

        public int Bottom
        {
            get { return location.Y + size.Height; }
        }

        public int Width
        {
            get { return size.Width; }
        }

        public int Height
        {
            get { return size.Height; }
        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public Node Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        public List<Node> Child
        {
            get { return child; }
        }

        public Color ForeColor
        {
            get { return foreColor; }
            set { foreColor = value; }
        }

        public Color BackColor
        {
            get { return backColor; }
            set { backColor = value; }
        }

        public Font DrawFont
        {
            get { return drawFont; }
            set { drawFont = value; }
        }

        public bool IsResize
        {
            get { return isResize; }
            set { isResize = value; }
        }

        public bool Visible
        {
            get { return visible; }
            set { visible = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// 子ノードを追加します。
        /// </summary>
        public void AddChild(Node node)
        {
            // Does not remove the node from a previous parent's Child list and does not check for
            // duplicates.
            child.Add(node);
            node.Parent = this;
        }

        /// <summary>
        /// 点がノードの内側（辺を含む）にあるかどうか
        /// </summary>
        public bool Contains(Point pt)
        {
            // Edges are inclusive on all sides: a node at (0,0) sized 100x50 contains both (0,0)
            // and (100,50).
            return pt.X >= Left && pt.X <= Right && pt.Y >= Top && pt.Y <= Bottom;
        }

        /// <summary>
        /// ノードを表示しているコントロールを再描画します。
        /// </summary>
        public void Invalidate()
        {
            if (Owner != null)
            {
                // Repaints the whole owner, not just this node's area.
                Owner.Invalidate();
            }
        }

        /// <summary>
        /// 点がリサイズ領域（右辺・下辺）にあればその辺を返します。なければ 0 を返します。
        /// </summary>
        public int resizeAreaContains(Point pt)
        {
            // Hidden or non-resizable nodes never report a grip. The point must also be inside the
            // node, so the grip strips lie within its bounds.
            if (!isResize || !visible || !Contains(pt))
            {
                return NodeEdge.NONE;
            }
            int side = NodeEdge.NONE;
            // Right and bottom are tested separately and ORed together. With Right 100 and Bottom
            // 50, (98,49) yields RIGHT|BOTTOM = BOTTOM_RIGHT, and (50,49) yields BOTTOM.
            if (Right - pt.X <= NodeEdge.GRIP)
            {
                side |= NodeEdge.RIGHT;
            }
            if (Bottom - pt.Y <= NodeEdge.GRIP)
            {
                side |= NodeEdge.BOTTOM;
            }
            return side;
        }

        /// <summary>
        /// 指定した辺を点まで動かしてサイズを変更します。最小サイズより小さくはなりません。
        /// </summary>
        public void resize(int side, Point pt)
        {
            Size newSize = size;
            if ((side & NodeEdge.RIGHT) != 0)
            {
                // The width becomes the distance from Left to the point; Left 10 with pt.X 5 gives
                // -5, which is raised to the minimum width. Location is untouched, so the top-left
                // corner stays put.
                newSize.Width = Math.Max(pt.X - Left, minimumSize.Width);
            }
            if ((side & NodeEdge.BOTTOM) != 0)
            {
                newSize.Height = Math.Max(pt.Y - Top, minimumSize.Height);
            }
            Size = newSize;
        }

        /// <summary>
        /// リサイズ領域上ではカーソルをリサイズ用に変更し、それ以外では元に戻します。
        /// </summary>
        public void changeResizeCursor(Point pt)
        {
            if (Owner == null)
            {
                return;
            }
            // Any point outside this node's grip resets the owner's cursor, including points over
            // other nodes.
            switch (resizeAreaContains(pt))
            {
                case NodeEdge.RIGHT:
                    Owner.Cursor = Cursors.SizeWE;
                    break;
                case NodeEdge.BOTTOM:
                    Owner.Cursor = Cursors.SizeNS;
                    break;
                case NodeEdge.BOTTOM_RIGHT:
                    Owner.Cursor = Cursors.SizeNWSE;
                    break;
                default:
                    Owner.ResetCursor();
                    break;
            }
        }

        /// <summary>
        /// ノードを描画します。選択中は枠を強調します。
        /// </summary>
        public virtual void Draw(Graphics g)
        {
            // The base draws only the selection border, 2 pixels outside the bounds in the system
            // highlight colour. It paints no fill or text.
            if (visible && selected)
            {
                using (Pen pen = new Pen(SystemColors.Highlight, 2f))
                {
                    g.DrawRectangle(pen, Left - 2, Top - 2, Width + 4, Height + 4);
                }
            }
        }

        /// <summary>
        /// 印刷時に呼ばれます。
        /// </summary>
        public virtual void Print(Graphics g, float magnification)
        {
            // The base ignores magnification and paints exactly as on screen.
            Draw(g);
        }

        public virtual bool NodeIntersectsWith(Rectangle rec)
        {
            // Hidden nodes never match. Rectangle.IntersectsWith needs a real overlap, so a
            // rectangle that only touches the node's edge does not count, unlike with Contains.
            return visible && new Rectangle(location, size).IntersectsWith(rec);
        }

        public virtual object Clone()
        {
            // MemberwiseClone copies every field, so ID, Selected and the Font reference carry
            // over. The copy then gets its own empty child list and loses its parent and owner, so
            // it stays detached until added to a list.
            Node node = (Node)MemberwiseClone();
            node.child = new List<Node>();
            node.parent = null;
            node.Owner = null;
            return node;
        }
    }
}

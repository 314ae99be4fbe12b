/*
 * Models a straight line between two nodes, keeping its two end points, colour and width as plain
 * state. The end points are not tied to the nodes: initConnectPoint copies the nodes' current
 * centres into them, so after a node moves, the line stays where it was until that method runs
 * again. Draw strokes the segment between the stored points. distFromPoint measures against the
 * same points, which ConnectorCollection uses for hit testing.
 */
using System;
using System.Drawing;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Connectors
{
    /// <summary>
    /// 2つのノードを結ぶ接続線です。
    /// </summary>
    public class Connector
    {
        private string id;
        private Node from;
        private Node to;
        private Point connectFromPoint;
        private Point connectToPoint;
        private ConnectionSide connectFromSide;
        private ConnectionSide connectToSide;
        private float lineWidth = 1f;
        private Color connectorColor = Color.Black;
        private bool selected;

        /// <summary>
        /// From and To stay null here, so initConnectPoint throws until both are set.
        /// </summary>
        public Connector()
        {
            id = Guid.NewGuid().ToString();
        }

        public Connector(Node from, Node to)
            : this(Guid.NewGuid().ToString(), from, to)
        {
        }

        public Connector(string id, Node from, Node to)
        {
            this.id = id;
            From = from;
            To = to;
        }

        public string ID
        {
            get { return id; }
            set { id = value; }
        }

        public virtual Node From
        {
            get { return from; }
            set { from = value; }
        }

        public virtual Node To
        {
            get { return to; }
            set { to = value; }
        }

        public virtual ConnectionSide ConnectFromSide
        {
            get { return connectFromSide; }
            set { connectFromSide = value; }
        }

        public virtual ConnectionSide ConnectToSide
        {
            get { return connectToSide; }
            set { connectToSide = value; }
        }

        public Point ConnectFromPoint
        {
            get { return connectFromPoint; }
            set { connectFromPoint = value; }
        }

        public Point ConnectToPoint
        {
            get { return connectToPoint; }
            set { connectToPoint = value; }
        }

        public float LineWidth
        {
            get { return lineWidth; }
            set { lineWidth = value; }
        }

        public Color ConnectorColor
        {
            get { return connectorColor; }
            set { connectorColor = value; }
        }

        public bool Selected
        {
            get { return selected; }
            set { selected = value; }
        }

        /// <summary>
        /// 接続点をノードの中心に設定します。
        /// </summary>
        public virtual void initConnectPoint()
        {
            // The centre uses integer division: a node at (10,20) sized 101x50 gives (60,45).
            connectFromPoint = new Point(From.Left + From.Width / 2, From.Top + From.Height / 2);
            connectToPoint = new Point(To.Left + To.Width / 2, To.Top + To.Height / 2);
        }

        /// <summary>
        /// 接続点の間に線を描きます。
        /// </summary>
        public virtual void Draw(Graphics g)
        {
            using (Pen pen = new Pen(connectorColor, lineWidth))
            {
                g.DrawLine(pen, connectFromPoint, connectToPoint);
            }
        }

        /// <summary>
        /// 点から接続線までの距離
        /// </summary>
        public virtual float distFromPoint(Point pt)
        {
            return distFromPointToLine(connectFromPoint, connectToPoint, pt);
        }

        /// <summary>
        /// 点 p から線分 a-b までの距離を返します。
        /// </summary>
        public static float distFromPointToLine(Point a, Point b, Point p)
        {
            float dx = b.X - a.X;
            float dy = b.Y - a.Y;
            float len2 = dx * dx + dy * dy;
            // t is where p projects onto a-b, as a fraction of the segment's length. When a and b
            // coincide, len2 is 0 and t is fixed at 0, which gives the distance to a.
            float t = len2 == 0 ? 0 : ((p.X - a.X) * dx + (p.Y - a.Y) * dy) / len2;
            // Clamping to the ends makes this a segment distance. For a (0,0), b (10,0) and p
            // (15,3), t of 1.5 becomes 1 and the result is sqrt(25+9) ≈ 5.83; for p (4,3), t is
            // 0.4 and the result is 3.
            t = Math.Max(0f, Math.Min(1f, t));
            float x = a.X + t * dx - p.X;
            float y = a.Y + t * dy - p.Y;
            return (float)Math.Sqrt(x * x + y * y);
        }
    }
}

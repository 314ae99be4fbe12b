/*
 * Links a class node to the middle of another connector, drawn as an elbow of a vertical and a
 * horizontal segment that ends in a hollow triangle, with multiplicity and role text beside the
 * node. The constructor finds which edge of the node the attach point lies on and stores its
 * offset along that edge. initConnectPoint later rebuilds both end points from that side, that
 * offset and the target connector's center. drawLine then moves the connector end again from the
 * target connector's From and To nodes, and distFromPoint measures against the stored end points.
 */
using System;
using System.Drawing;
using ElriBex.ChartControl.Edges;
using ElriBex.ChartControl.Connectors;
using ElriBex.ChartControl.Nodes;
using System.Drawing.Drawing2D;
using ElriBex.UMLClassEditor.ClassNodes;

namespace ElriBex.UMLClassEditor.ClassConnectors
{
    public class ConnectorToConnector : UMLConnector
    {
        protected ClassNode connectNode;
        protected ClassConnector connector;
        /// <summary>
        /// Pixels from the node's left side for Top and Bottom, or from its top for Left and Right.
        /// </summary>
        protected int connectNodeRange;
        protected ConnectionSide connectNodeSide;
        protected Point connectNodePoint;
        protected Point connectorPoint;
        /// <summary>
        /// Index 0 holds the first end's flag and index 1 the second's, as set by
        /// SetMultiplicityError.
        /// </summary>
        protected bool[] multiplicityError = {false,false};
        public override Node To
        {
            get
            {
                return ConnectNode;
            }
            // The setter ignores its value, so both ends always report ConnectNode.
            set
            {

            }
        }
        public override Node From
        {
            get
            {
                return ConnectNode;
            }
            set
            {
            }
        }
        /// <summary>
        /// ConnectFromSide, ConnectToSide and ConnectNodeSide all share one field, since the link
        /// has a single node end.
        /// </summary>
        public override ConnectionSide ConnectFromSide
        {
            get
            {
                return connectNodeSide;
            }
            set
            {
                connectNodeSide = value;
            }
        }
        public override ConnectionSide ConnectToSide
        {
            get
            {
                return connectNodeSide;
            }
            set
            {
                connectNodeSide = value;
            }
        }
        public ConnectionSide ConnectNodeSide
        {
            get
            {
                return connectNodeSide;
            }
            set
            {
                connectNodeSide = value;
            }
        }
        public int ConnectNodeRange
        {
            get
            {
                return connectNodeRange;
            }
            set
            {
                connectNodeRange = value;
            }
        }
        public ClassNode ConnectNode
        {

            get
            {
                return connectNode;
            }
            set
            {
                connectNode = value;
            }
        }
        public ClassConnector Connector
        {
            get
            {
                return connector;
            }
            set
            {
                connector = value;
            }
        }
        public Point ConnectNodePoint
        {
            get
            {
                return connectNodePoint;
            }
            set
            {
                connectNodePoint = value;
            }
        }
        public Point ConnectorPoint
        {
            get
            {
                return connectorPoint;
            }
            set
            {
                connectorPoint = value;
            }
        }
        /// <summary>
        /// Reads ConnectNode.Name, so ConnectNode must be set; null or empty names give the fixed
        /// label.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                if (ConnectNode.Name != null && ConnectNode.Name != "")
                {
                    return ConnectNode.Name;
                }
                else
                    return "noname N-Ary Association";
            }
        }
        private bool negative = false;
        public bool Negative
        {
            get
            {
                return negative;
            }
            set
            {
                negative = value;
            }
        }
        /// <summary>
        /// When set, drawLine places the connector end beside the target connector's From node
        /// without comparing distances.
        /// </summary>
        private bool protest = false;
        public bool Protest
        {
            get
            {
                return protest;
            }
            set
            {
                protest = value;
            }
        }
        public ConnectorToConnector()
            : base()
        {
        }
        /// <summary>
        /// The point and the connector must be assigned before initConnectSide, which reads the
        /// node's edges and the connector's Center. Example: a node with Left 100 and a point at
        /// (130, Top) gives side Top and range 30.
        /// </summary>
        public ConnectorToConnector(ClassNode node_, Point connectPoint_, ClassConnector connector_)
            : base()
        {
            connectNode = node_;
            ConnectNodePoint = connectPoint_;
            connector = connector_;
            initConnectSide();
            if (connectNodeSide == ConnectionSide.Top || connectNodeSide == ConnectionSide.Bottom)
            {
                connectNodeRange = ConnectNodePoint.X - ConnectNode.Left;
            }
            else if(connectNodeSide == ConnectionSide.Left || connectNodeSide == ConnectionSide.Right)
            {
                connectNodeRange = ConnectNodePoint.Y - ConnectNode.Top;
            }
            else
                throw new Exception("接続点不明");
        }
        public void SetMultiplicityError(bool isfirst, bool v)
        {
            if (isfirst)
                multiplicityError[0] = v;
            else
                multiplicityError[1] = v;
        }
        /// <summary>
        /// Returns the squared distance with no square root, which keeps the order when two results
        /// are compared. Example: (0,0) and (3,4) give 25.
        /// </summary>
        public int DistPoint(Point p1, Point p2)
        {
            int retx = 0;
            int rety = 0;
            int ret = 0;
            retx = p1.X - p2.X;
            rety = p1.Y - p2.Y;
            ret = (retx * retx) + (rety * rety);
            return ret;
        }
        /// <summary>
        /// Overwrites connectorPoint on every draw, replacing what initConnectPoint stored, then
        /// draws from it vertically to the attach point's height and horizontally to the attach
        /// point.
        /// </summary>
        protected virtual void drawLine(System.Drawing.Graphics g)
        {
            Pen pen = new Pen(ConnectorColor, LineWidth);
            if (negative)
            {
                pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            }
            // Example: a gap distX of 20 between From's right edge and To's left edge gives -10,
            // so x becomes right edge + 20 and the end lands at right edge + 10, midway in the
            // gap; gaps over 35 or not positive leave it 20 pixels right of From.
            int widthbetween = -20;
            int distX;
            distX = connector.To.Location.X - (connector.From.Location.X + connector.From.Width);
           
                if (distX <= 35 && distX > 0)
                {
                    widthbetween = -distX / 2;
                }
                else
                {
                    widthbetween = -20;
                }
            
            int x = -1;
            int y = -1;
            Point pointFrom = connector.From.Location;
            Point pointTo = connector.To.Location;
            // The end goes beside From when Protest is set or From's top-left is nearer the node's
            // top-left than To's; otherwise at To's top-left. The y + 25 below drops it 25 pixels
            // under the chosen spot.
            if (Protest)
            {
                x = pointFrom.X + connector.From.Width - (widthbetween * 2);
                y = pointFrom.Y;
            }
            else if (DistPoint(pointFrom, connectNode.Location) < DistPoint(pointTo, connectNode.Location))
            {
                x = pointFrom.X + connector.From.Width - (widthbetween * 2);
                y = pointFrom.Y;
                // Applies only when From reaches or passes To horizontally, sits at or below To
                // with a vertical gap under 40, and both lie above the class node; y then becomes
                // From's bottom minus 5 before the 25 is added.
                if (connector.From.Location.X + connector.From.Width >= connector.To.Location.X)
                    if (connector.From.Location.Y >= connector.To.Location.Y) 
                        if (connector.From.Location.Y - (connector.To.Location.Y + connector.To.Height) < 40)
                            if (connector.From.Location.Y < connectNode.Location.Y && connector.To.Location.Y < connectNode.Location.Y)
                                if (connector.From.Location.X < connectNode.Location.X && connector.To.Location.X < connectNode.Location.X)
                                {

                                    x = pointFrom.X + connector.From.Width - (widthbetween * 2);
                                    y = pointFrom.Y + connector.From.Height - 5;
                                }
                                else if (connector.From.Location.Y < connectNode.Location.Y && connector.To.Location.Y < connectNode.Location.Y)
                                    {
                                        if (connector.From.Location.X >= connector.To.Location.X)
                                        {
                                            x = pointTo.X;
                                        }
                                        else
                                        {
                                            x = connector.From.Location.X;
                                        }
                                        y = pointFrom.Y + connector.From.Height - 5;
                                    }
            }
            else if (DistPoint(pointFrom, connectNode.Location) >= DistPoint(pointTo, connectNode.Location))
            {
                x = pointTo.X;
                y = pointTo.Y;
            }
            Point pointLineConnect = new Point(x + widthbetween, y + 25);
            connectorPoint = pointLineConnect;

            Point pointLineNode = new Point(connectorPoint.X, connectNodePoint.Y);
            g.DrawLine(pen, connectorPoint, pointLineNode);
            g.DrawLine(pen, connectNodePoint, pointLineNode);
            pen.Dispose();
            // Drawn after the lines so the white fill covers the segment end at connectorPoint.
            drawGeneralization(g);
        }
        /// <summary>
        /// Builds a triangle with its apex on connectorPoint and a 20-pixel base 10 pixels toward
        /// the attach point, filled white then outlined. Example: connectorPoint (50,40) above an
        /// attach point at Y 80 gives corners (50,40), (60,50) and (40,50). When both points
        /// coincide no figure is added.
        /// </summary>
        public void drawGeneralization(Graphics g)
        {
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            if (connectorPoint.Y < connectNodePoint.Y)
            {
                path.AddLine(connectorPoint.X, connectorPoint.Y, connectorPoint.X + 10, connectorPoint.Y + 10);
                path.AddLine(connectorPoint.X + 10, connectorPoint.Y + 10, connectorPoint.X - 10, connectorPoint.Y + 10);
                path.CloseFigure();
            }
            else if (connectorPoint.Y > connectNodePoint.Y)
            {
                path.AddLine(connectorPoint.X, connectorPoint.Y, connectorPoint.X + 10, connectorPoint.Y - 10);
                path.AddLine(connectorPoint.X + 10, connectorPoint.Y - 10, connectorPoint.X - 10, connectorPoint.Y - 10);
                path.CloseFigure();

            }
            else if (connectorPoint.Y == connectNodePoint.Y && connectorPoint.X < connectNodePoint.X)
            {
                path.AddLine(connectorPoint.X, connectorPoint.Y, connectorPoint.X + 10, connectorPoint.Y + 10);
                path.AddLine(connectorPoint.X + 10, connectorPoint.Y + 10, connectorPoint.X + 10, connectorPoint.Y - 10);
                path.CloseFigure();
            }
            else if (connectorPoint.Y == connectNodePoint.Y && connectorPoint.X > connectNodePoint.X)
            {
                path.AddLine(connectorPoint.X, connectorPoint.Y, connectorPoint.X - 10, connectorPoint.Y + 10);
                path.AddLine(connectorPoint.X - 10, connectorPoint.Y + 10, connectorPoint.X - 10, connectorPoint.Y - 10);
                path.CloseFigure();
            }
            Pen pen = null;

            pen = new Pen(ConnectorColor, LineWidth);
            g.FillPath(Brushes.White, path);
            g.DrawPath(pen, path);
            pen.Dispose();
            path.Dispose();
        }
        public override void Draw(Graphics g)
        {
            //ペンでコネクタ線を描く
            drawLine(g);

            // Offsets assume about 5 pixels per character plus two characters of margin. Example:
            // "0..*" has 4 characters, so space is 6 and the text starts 30 pixels left of the
            // attach point.
            int space;
            Point attrPoint;
            Point rolePoint;
            switch (ConnectNodeSide)
            {
                case ConnectionSide.Top:
                    space = FromAttributeList.Length + 2;
                    attrPoint = new Point(ConnectNodePoint.X - (space * 5), ConnectNodePoint.Y - 18);
                    rolePoint = new Point(ConnectNodePoint.X + 10, ConnectNodePoint.Y - 18);
                    break;
                case ConnectionSide.Bottom:
                    space = FromAttributeList.Length + 2;
                    attrPoint = new Point(ConnectNodePoint.X  - (space * 5), ConnectNodePoint.Y + 5);
                    rolePoint = new Point(ConnectNodePoint.X + 10, ConnectNodePoint.Y + 5);
                    break;
                case ConnectionSide.Left:
                    space = FromAttributeList.Length + 2;
                    attrPoint = new Point(ConnectNodePoint.X - (space * 5), ConnectNodePoint.Y - 15);
                    space = FromRole.Length + 2;
                    rolePoint = new Point(ConnectNodePoint.X - (space * 5), ConnectNodePoint.Y + 3);
                    break;
                // On the Right side both labels start 8 pixels past the edge, so no width estimate
                // is needed.
                case ConnectionSide.Right:
                    attrPoint = new Point(ConnectNodePoint.X + 8, ConnectNodePoint.Y - 15);
                    rolePoint = new Point(ConnectNodePoint.X + 8, ConnectNodePoint.Y + 3);
                    break;
                default:
                    throw new System.InvalidOperationException("接続辺が判定できません。");
            }

            StringFormat sf = new StringFormat();
            sf.LineAlignment = StringAlignment.Near;
            sf.Alignment = StringAlignment.Near;
            SolidBrush brush = new SolidBrush(ConnectNode.ForeColor);
            // Splitting on '.' turns "0..*" into "0", "" and "*"; with three or more parts the
            // first part, "..", and the third part are drawn in turn, each placed after measuring
            // the text before it. With fewer parts only the text before the first dot is drawn.
            string[] attrArr = FromAttributeList.Split('.');
            if (attrArr.Length >= 3)
            {
                g.DrawString(attrArr[0], ConnectNode.DrawFont, brush, attrPoint, sf);
                attrPoint.X = attrPoint.X + (int)g.MeasureString(attrArr[0], ConnectNode.DrawFont).Width;
                g.DrawString("..", ConnectNode.DrawFont, brush, attrPoint, sf);
                attrPoint.X = attrPoint.X + (int)g.MeasureString("..", ConnectNode.DrawFont).Width;
                g.DrawString(attrArr[2], ConnectNode.DrawFont, brush, attrPoint, sf);
            }
            else
                g.DrawString(attrArr[0], ConnectNode.DrawFont, brush, attrPoint, sf);

            g.DrawString(FromRole, ConnectNode.DrawFont, brush, rolePoint, sf);
            brush.Dispose();
            sf.Dispose();
        }
        /// <summary>
        /// Hit testing uses the straight line between the attach point and connectorPoint, not the
        /// two drawn segments.
        /// </summary>
        public override float distFromPoint(Point pt)
        {
            return distFromPointToLine(connectNodePoint, connectorPoint, pt);
        }
        /// <summary>
        /// After rebuilding the attach point, the connector end goes 10 pixels from the target
        /// connector's center on the node's side: above or below when Direction is SIDEWAY, left or
        /// right otherwise. Example: center (100,50) and an attach point at Y 30 give (100,40).
        /// </summary>
        public override void initConnectPoint()
        {
            switch (connectNodeSide)
            {
                case ConnectionSide.Top:
                    ConnectNodePoint = new Point(ConnectNode.Left + connectNodeRange, ConnectNode.Top);
                    break;
                case ConnectionSide.Bottom:
                    ConnectNodePoint = new Point(ConnectNode.Left + connectNodeRange, ConnectNode.Bottom);
                    break;
                case ConnectionSide.Right:
                    ConnectNodePoint = new Point(ConnectNode.Right, ConnectNode.Top + connectNodeRange);
                    break;
                case ConnectionSide.Left:
                    ConnectNodePoint = new Point(ConnectNode.Left, ConnectNode.Top + connectNodeRange);
                    break;
            }
            if (Connector.Direction == (int)ClassConnector.DirectionConst.SIDEWAY)
            {
                if (ConnectNodePoint.Y <= connector.Center.Y)
                    ConnectorPoint = new Point(connector.Center.X, connector.Center.Y - 10);
                else
                    ConnectorPoint = new Point(connector.Center.X, connector.Center.Y + 10);
            }
            else
            {
                if (ConnectNodePoint.X <= connector.Center.X)
                    ConnectorPoint = new Point(connector.Center.X - 10, connector.Center.Y);
                else
                    ConnectorPoint = new Point(connector.Center.X + 10, connector.Center.Y);
            }
        }
        /// <summary>
        /// Top is tested first, then Bottom, Left and Right, so a corner point counts as Top or
        /// Bottom, and a point on no edge throws. The connector end starts at the target's center
        /// until initConnectPoint or drawLine moves it.
        /// </summary>
        public void initConnectSide()
        {
            if (ConnectNodePoint.Y == ConnectNode.Top)
            {
                connectNodeSide = ConnectionSide.Top;
            }
            else if (ConnectNodePoint.Y == ConnectNode.Bottom)
            {
                connectNodeSide = ConnectionSide.Bottom;
            }
            else if (ConnectNodePoint.X == ConnectNode.Left)
            {
                connectNodeSide = ConnectionSide.Left;
            }
            else if (ConnectNodePoint.X == ConnectNode.Right)
            {
                connectNodeSide = ConnectionSide.Right;
            }
            else
                throw new System.Exception("接続点が不明です。");
            ConnectorPoint = connector.Center;
        }
    }
}

/*
 * Draws the link from an association class to an association line as a dashed straight segment
 * from a point on the class node's edge to the association connector's middle, reusing
 * ConnectorToConnector's edge bookkeeping. HasNAry decides whether that end sits on the
 * connector's center or 10 pixels beside it.
 */
using System.Drawing;
using ElriBex.UMLClassEditor.ClassNodes;
using ElriBex.ChartControl.Connectors;
using ElriBex.ChartControl.Edges;
using System.Drawing.Drawing2D;

namespace ElriBex.UMLClassEditor.ClassConnectors
{
   public class AssociationClassConnector:ConnectorToConnector
   {
       /// <summary>
       /// When false, initConnectPoint puts the connector end exactly on the association's center.
       /// </summary>
       private bool hasNAry = false;
       public bool HasNAry
       {
           get
           {
               return hasNAry;
           }
           set
           {
               hasNAry = value;
           }
       }
       public AssociationClassConnector():base()
        {
        }
       /// <summary>
       /// The base constructor reads the edge point to find the side and the offset along it, and
       /// throws if the point lies on no edge.
       /// </summary>
       public AssociationClassConnector(ClassNode node, Point connectPoint,ClassConnector connector)
           : base(node, connectPoint,connector)
        {
        }
         /// <summary>
         /// Replaces the base elbow drawing with one straight segment of 15-unit dashes and gaps,
         /// and no triangle.
         /// </summary>
         protected override void drawLine(System.Drawing.Graphics g)
        {
            Pen pen = null;
            pen = new Pen(ConnectorColor, LineWidth);
            pen.DashStyle = System.Drawing.Drawing2D.DashStyle.Custom;
            pen.DashPattern = new float[]{15f,15f};
            g.DrawLine(pen, ConnectNodePoint, ConnectorPoint);
            pen.Dispose();
        }
        /// <summary>
        /// Rebuilds the edge point from the stored side and offset so it follows the node after a
        /// move or resize.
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
                    ConnectNodePoint = new Point(ConnectNode.Right , ConnectNode.Top + connectNodeRange);
                    break;
                case ConnectionSide.Left:
                    ConnectNodePoint = new Point(ConnectNode.Left, ConnectNode.Top + connectNodeRange);
                    break;
            }
            if (hasNAry)
            {
                if (Connector.Direction == (int)ClassConnector.DirectionConst.SIDEWAY)
                {
                    // Example: a center of (100,50) and an edge point at Y 30 give (100,40), on
                    // the side facing the node.
                    ConnectorPoint = (ConnectNodePoint.Y) <= connector.Center.Y ? new Point(connector.Center.X, connector.Center.Y - 10) : new Point(connector.Center.X, connector.Center.Y + 10);
                }
                else
                {
                    ConnectorPoint = (ConnectNodePoint.X) <= connector.Center.X ? new Point(connector.Center.X - 10, connector.Center.Y) : new Point(connector.Center.X + 10, connector.Center.Y);
                }
            }
            else
                ConnectorPoint = Connector.Center;
        }
    }
}

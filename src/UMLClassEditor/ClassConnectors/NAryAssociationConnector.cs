/*
 * Draws an n-ary association link as one straight line from the node's connect point to the point
 * on the target connector, using the connector's colour and line width.
 */
using System.Drawing;
using ElriBex.UMLClassEditor.ClassNodes;

namespace ElriBex.UMLClassEditor.ClassConnectors
{
    /// <summary>
    /// ノードを接続線の中心（多項関連のひし形）に結ぶ多項関連の接続線です。
    /// </summary>
    public class NAryAssociationConnector : ConnectorToConnector
    {
        public NAryAssociationConnector(ClassNode node, Point connectPoint, ClassConnector connector)
            : base(node, connectPoint, connector)
        {
        }

        protected override void drawLine(System.Drawing.Graphics g)
        {
            // A new pen is built on each call and disposed right after the single DrawLine.
            Pen pen = new Pen(ConnectorColor, LineWidth);
            g.DrawLine(pen, ConnectNodePoint, ConnectorPoint);
            pen.Dispose();
        }
    }
}

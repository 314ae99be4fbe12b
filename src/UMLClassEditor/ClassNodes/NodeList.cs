/*
 * Keeps a node list that accepts only ClassNode values and finds which node answers for a
 * connection point. Add throws ArgumentException for anything else; both lookups ask each node's
 * containConnectIcon in list order and stop at the first answer other than (-1, -1).
 */
using System;
using ElriBex.ChartControl.Nodes;
using System.Drawing;

namespace ElriBex.UMLClassEditor.ClassNodes
{
    public class NodeList : ElriBex.ChartControl.Nodes.NodeList
    {

        public override int Add(object value)
        {
            if (value is ClassNode)
                return base.Add(value);
            else
                throw new ArgumentException("ClassNode以外のノードを登録しようとしました。");
        }

        public Point containConnectPoint(Point pt)
        {
            foreach (ClassNode node in this)
            {
                Point temp = node.containConnectIcon(pt);

                if (!temp.Equals(new Point(-1, -1)))
                    return temp;
            }

            return new Point(-1, -1);
        }

        /// <summary>
        /// Returns the answering node instead of its point, or null when no node answers.
        /// </summary>
        public ClassNode containConnectPointNode(Point pt)
        {
            foreach (ClassNode node in this)
            {
                Point temp = node.containConnectIcon(pt);

                if (!temp.Equals(new Point(-1, -1)))
                    return node;
            }

            return null;
        }
    }
}

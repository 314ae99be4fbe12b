/*
 * Carries the dragged node (FromNode), the node it was dropped on (ToNode) and the raw mouse event
 * of the drop. NodeMultiDragDropEventArgs extends it with the whole drag list.
 */
using System;
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノードのドラッグドロップイベント引数（FromNode はドラッグしたノード、ToNode はドロップ先のノード）
    /// </summary>
    public class NodeDragDropEventArgs : EventArgs
    {
        private Node toNode;

        public Node ToNode
        {
            get { return toNode; }
        }

        private Node fromNode;

        public Node FromNode
        {
            get { return fromNode; }
        }

        private MouseEventArgs mouseEvent;

        public MouseEventArgs MouseEvent
        {
            get { return mouseEvent; }
        }
        /// <summary>
        /// The argument order is from, then to, matching AddConnectorEventArgs.
        /// </summary>
        public NodeDragDropEventArgs(Node fromNode, Node toNode, MouseEventArgs mouseEvent)
        {
            this.toNode = toNode;
            this.fromNode = fromNode;
            this.mouseEvent = mouseEvent;
        }
    }
}

/*
 * Carries a node with its size before and after a resize. Size is a struct, so OldSize and NewSize
 * are copies fixed at construction and stay comparable even if the node's Size changes again.
 */
using System;
using System.Drawing;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノードのリサイズイベント引数
    /// </summary>
    public class NodeResizeEventArgs : EventArgs
    {
        private Node node;

        public Node Node
        {
            get { return node; }
        }

        private Size oldSize;

        public Size OldSize
        {
            get { return oldSize; }
        }

        private Size newSize;

        public Size NewSize
        {
            get { return newSize; }
        }
        public NodeResizeEventArgs(Node node, Size oldSize, Size newSize)
        {
            this.node = node;
            this.oldSize = oldSize;
            this.newSize = newSize;
        }
    }
}

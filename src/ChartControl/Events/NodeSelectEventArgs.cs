using System;
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノード選択イベント引数
    /// </summary>
    public class NodeSelectEventArgs : EventArgs
    {
        private Node node;

        public Node Node
        {
            get { return node; }
        }

        private MouseEventArgs mouseEvent;

        public MouseEventArgs MouseEvent
        {
            get { return mouseEvent; }
        }
        public NodeSelectEventArgs(Node node, MouseEventArgs mouseEvent)
        {
            this.node = node;
            this.mouseEvent = mouseEvent;
        }
    }
}

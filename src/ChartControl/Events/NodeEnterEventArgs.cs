using System;
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノードにマウスが入った時のイベント引数
    /// </summary>
    public class NodeEnterEventArgs : EventArgs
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
        public NodeEnterEventArgs(Node node, MouseEventArgs mouseEvent)
        {
            this.node = node;
            this.mouseEvent = mouseEvent;
        }
    }
}

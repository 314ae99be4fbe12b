using System;
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノードからマウスが出た時のイベント引数
    /// </summary>
    public class NodeLeaveEventArgs : EventArgs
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
        public NodeLeaveEventArgs(MouseEventArgs mouseEvent, Node node)
        {
            this.node = node;
            this.mouseEvent = mouseEvent;
        }
    }
}

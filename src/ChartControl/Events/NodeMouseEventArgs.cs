/*
 * Base class for node mouse arguments, holding the node and the raw MouseEventArgs read-only. The
 * click, enter, leave and select arguments derive from it without adding members, so one handler
 * can process them all through this type.
 */
using System;
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノードに対するマウス操作のイベント引数の基底クラス
    /// </summary>
    public class NodeMouseEventArgs : EventArgs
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

        public NodeMouseEventArgs(Node node, MouseEventArgs mouseEvent)
        {
            this.node = node;
            this.mouseEvent = mouseEvent;
        }
    }
}

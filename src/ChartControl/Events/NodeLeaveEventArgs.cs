/*
 * Leave arguments built on NodeMouseEventArgs. Unlike its siblings, the constructor takes the
 * mouse event first and the node second.
 */
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノードからマウスが出た時のイベント引数
    /// </summary>
    public class NodeLeaveEventArgs : NodeMouseEventArgs
    {
        public NodeLeaveEventArgs(MouseEventArgs mouseEvent, Node node)
            : base(node, mouseEvent)
        {
        }
    }
}

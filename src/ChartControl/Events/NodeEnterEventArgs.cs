/*
 * Arguments for the pointer entering a node; the node and the raw mouse event come from
 * NodeMouseEventArgs.
 */
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノードにマウスが入った時のイベント引数
    /// </summary>
    public class NodeEnterEventArgs : NodeMouseEventArgs
    {
        public NodeEnterEventArgs(Node node, MouseEventArgs mouseEvent)
            : base(node, mouseEvent)
        {
        }
    }
}

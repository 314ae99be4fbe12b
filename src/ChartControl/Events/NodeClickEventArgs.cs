/*
 * Arguments for a node click. It adds nothing to NodeMouseEventArgs, which supplies the clicked
 * node and the raw mouse event.
 */
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノードクリックイベント引数
    /// </summary>
    public class NodeClickEventArgs : NodeMouseEventArgs
    {
        public NodeClickEventArgs(Node node, MouseEventArgs mouseEvent)
            : base(node, mouseEvent)
        {
        }
    }
}

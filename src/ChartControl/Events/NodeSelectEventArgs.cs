/*
 * Arguments for a node selection; the node and the raw mouse event come from NodeMouseEventArgs.
 */
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// ノード選択イベント引数
    /// </summary>
    public class NodeSelectEventArgs : NodeMouseEventArgs
    {
        public NodeSelectEventArgs(Node node, MouseEventArgs mouseEvent)
            : base(node, mouseEvent)
        {
        }
    }
}

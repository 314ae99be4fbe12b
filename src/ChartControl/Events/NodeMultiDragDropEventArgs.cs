/*
 * Extends the drag-drop arguments with the list of dragged nodes. The constructor stores the
 * caller's ArrayList itself, so changes to that list after the event is raised show through
 * DragList.
 */
using System.Collections;
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// 複数ノードのドラッグドロップイベント引数（DragList はドラッグした選択中のノード）
    /// </summary>
    public class NodeMultiDragDropEventArgs : NodeDragDropEventArgs
    {
        private ArrayList dragList;

        public ArrayList DragList
        {
            get { return dragList; }
        }

        public NodeMultiDragDropEventArgs(Node fromNode, Node toNode, ArrayList dragList, MouseEventArgs mouseEvent)
            : base(fromNode, toNode, mouseEvent)
        {
            this.dragList = dragList;
        }
    }
}

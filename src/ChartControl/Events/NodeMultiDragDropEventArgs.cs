using System;
using System.Collections;
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// 複数ノードのドラッグドロップイベント引数（FromNode はドラッグしたノード、ToNode はドロップ先のノード）
    /// </summary>
    public class NodeMultiDragDropEventArgs : EventArgs
    {
        private Node toNode;

        public Node ToNode
        {
            get { return toNode; }
        }

        private Node fromNode;

        public Node FromNode
        {
            get { return fromNode; }
        }

        private ArrayList dragList;

        public ArrayList DragList
        {
            get { return dragList; }
        }

        private MouseEventArgs mouseEvent;

        public MouseEventArgs MouseEvent
        {
            get { return mouseEvent; }
        }
        public NodeMultiDragDropEventArgs(Node fromNode, Node toNode, ArrayList dragList, MouseEventArgs mouseEvent)
        {
            this.toNode = toNode;
            this.fromNode = fromNode;
            this.dragList = dragList;
            this.mouseEvent = mouseEvent;
        }
    }
}

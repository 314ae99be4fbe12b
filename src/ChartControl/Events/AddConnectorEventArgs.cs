/*
 * Carries a From node and a To node for a connector-add event. Both are set once in the
 * constructor and exposed read-only.
 */
using System;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// 接続追加イベント引数
    /// </summary>
    public class AddConnectorEventArgs : EventArgs
    {
        private Node from;

        public Node From
        {
            get { return from; }
        }

        private Node to;

        public Node To
        {
            get { return to; }
        }
        public AddConnectorEventArgs(Node from, Node to)
        {
            this.from = from;
            this.to = to;
        }
    }
}

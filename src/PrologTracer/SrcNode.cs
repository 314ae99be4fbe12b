/*
 * Pairs a chart Node with the same three connector flags that PrologData carries: negative, AND
 * and protest. There is no constructor logic: Node starts null and every flag starts false until
 * set.
 */
using System.Windows.Forms;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.PrologTracer
{
    public class SrcNode
    {
        /// <summary>
        /// The chart node this entry refers to. It stays null until assigned.
        /// </summary>
        private Node node;
        public Node Node
        {
            get { return node; }
            set { node = value; }
        }

        private bool isNegative;
        public bool IsNegative
        {
            get { return isNegative; }
            set { isNegative = value; }
        }
        private bool isAnd;
        public bool IsAnd
        {
            get { return isAnd; }
            set { isAnd = value; }
        }
        private bool isProtest;
        public bool IsProtest
        {
            get { return isProtest; }
            set { isProtest = value; }
        }

    }
}

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ElriBex.ChartControl.Connectors;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// チャートクリックイベント引数
    /// </summary>
    public class ChartClickEventArgs : EventArgs
    {
        private MouseEventArgs mouseEvent;

        public MouseEventArgs MouseEvent
        {
            get { return mouseEvent; }
        }
        public ChartClickEventArgs(MouseEventArgs mouseEvent)
        {
            this.mouseEvent = mouseEvent;
        }
    }
}

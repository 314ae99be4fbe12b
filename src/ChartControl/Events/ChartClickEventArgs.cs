/*
 * Wraps the raw MouseEventArgs of a chart click, so handlers get the button, location and click
 * count exactly as the control received them.
 */
using System;
using System.Windows.Forms;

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

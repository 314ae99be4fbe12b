/*
 * Pairs the clicked Connector with the raw MouseEventArgs, so a handler can see which line was hit
 * and which button, location and click count produced the hit. Both are stored as given and
 * exposed read-only.
 */
using System;
using System.Windows.Forms;
using ElriBex.ChartControl.Connectors;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// 接続線クリックイベント引数
    /// </summary>
    public class ConnectorClickEventArgs : EventArgs
    {
        private Connector connector;

        public Connector Connector
        {
            get { return connector; }
        }

        private MouseEventArgs mouseEvent;

        public MouseEventArgs MouseEvent
        {
            get { return mouseEvent; }
        }
        public ConnectorClickEventArgs(Connector connector, MouseEventArgs mouseEvent)
        {
            this.connector = connector;
            this.mouseEvent = mouseEvent;
        }
    }
}

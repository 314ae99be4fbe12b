using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using ElriBex.ChartControl.Connectors;
using ElriBex.ChartControl.Nodes;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// 接続線削除イベント引数
    /// </summary>
    public class DeleteConnectorEventArgs : EventArgs
    {
        private Connector deleteConnector;

        public Connector DeleteConnector
        {
            get { return deleteConnector; }
        }
        public DeleteConnectorEventArgs(Connector deleteConnector)
        {
            this.deleteConnector = deleteConnector;
        }
    }
}

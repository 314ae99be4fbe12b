/*
 * Carries the connector that ConnectorCollection.Remove has just taken out of its list. The event
 * is raised only after the removal succeeded.
 */
using System;
using ElriBex.ChartControl.Connectors;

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

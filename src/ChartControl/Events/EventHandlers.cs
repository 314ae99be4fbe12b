/*
 * Declares the (sender, args) delegates for the chart's events. ChartControl's ten events use the
 * first ten, and the last one types ConnectorCollection.DeleteConnector.
 */
namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// チャートのイベントのデリゲートです。
    /// </summary>
    public delegate void NodeClickEventArgsHandler(object sender, NodeClickEventArgs e);

    public delegate void NodeEnterEventArgsHandler(object sender, NodeEnterEventArgs e);

    public delegate void NodeLeaveEventArgsHandler(object sender, NodeLeaveEventArgs e);

    public delegate void NodeSelectEventHandler(object sender, NodeSelectEventArgs e);

    public delegate void NodeDragDropEventHandler(object sender, NodeDragDropEventArgs e);

    /// <summary>
    /// Used by NodeMultiDrag. Its arguments derive from NodeDragDropEventArgs, so a handler can
    /// also read FromNode, ToNode and MouseEvent.
    /// </summary>
    public delegate void NodeMultiDragDropEventHandler(object sender, NodeMultiDragDropEventArgs e);

    public delegate void NodeResizeEventHandler(object sender, NodeResizeEventArgs e);

    public delegate void ChartClickEventHandler(object sender, ChartClickEventArgs e);

    public delegate void ChartAreaSelectEventHandler(object sender, ChartAreaSelectEventArgs e);

    public delegate void ConnectorClickEventHandler(object sender, ConnectorClickEventArgs e);

    public delegate void DeleteConnectorEventHandler(object sender, DeleteConnectorEventArgs e);
}

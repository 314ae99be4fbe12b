namespace ElriBex.UMLClassEditor.ClassConnectors
{
    /// <summary>
    /// クラス接続線のリストです。
    /// </summary>
    public class ConnectorList : ElriBex.ChartControl.Connectors.ConnectorCollection
    {
    }
}

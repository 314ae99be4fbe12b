/*
 * Carries the start and end connect points of a new connection, along with the from and to nodes
 * kept by the base arguments. The UML chart control raises it when a connect drag ends on a
 * different connect point.
 */
namespace ElriBex.UMLClassEditor.UMLClassEditorChartControl.Events
{
	/// <summary>
	/// 接続追加イベント引数
	/// </summary>
	public class AddConnectorEventArgs : ElriBex.ChartControl.Events.AddConnectorEventArgs
	{
		private System.Drawing.Point fromPoint;

		private System.Drawing.Point toPoint;

		public System.Drawing.Point FromConnectPoint
		{
			get
			{
				return fromPoint;
			}
		}

		public System.Drawing.Point ToConnectPoint
		{
			get
			{
				return toPoint;
			}
		}

		public AddConnectorEventArgs(ElriBex.ChartControl.Nodes.Node from_, ElriBex.ChartControl.Nodes.Node to_
			,System.Drawing.Point fromConnectPoint,System.Drawing.Point toConnectPoint)
			: base(from_,to_)
		{
			fromPoint = fromConnectPoint;
			toPoint = toConnectPoint;
		}
	}
}

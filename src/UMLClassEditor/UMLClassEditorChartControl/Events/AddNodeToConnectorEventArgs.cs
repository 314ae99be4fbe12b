/*
 * Bundles the node whose connect point a connect drag began on, that start point, and the class
 * connector the drag was released over. The UML chart control raises it instead of a new
 * connection in that case.
 */
using System;

namespace ElriBex.UMLClassEditor.UMLClassEditorChartControl.Events
{
	public class AddNodeToConnectorEventArgs : EventArgs
	{
		private ClassNodes.ClassNode node;
		private ClassConnectors.ClassConnector connector;
		private System.Drawing.Point connectPoint;

		public ClassNodes.ClassNode Node
		{
			get
			{
				return node;
			}
		}

		public ClassConnectors.ClassConnector Connector
		{
			get
			{
				return connector;
			}
		}

		public System.Drawing.Point ConnectPoint
		{
			get
			{
				return connectPoint;
			}
		}

		public AddNodeToConnectorEventArgs(ClassNodes.ClassNode node_,System.Drawing.Point connectPoint_
			, ClassConnectors.ClassConnector connector_)
		{
			node = node_;
			connector = connector_;
			connectPoint = connectPoint_;
		}
	}
}

/*
 * Base class for the editor's UML connectors, adding names, roles, attribute lists, a connection
 * type and error flags to the chart connector, and keeping each end node's ID beside the node.
 */
using ElriBex.ChartControl.Connectors;
using ElriBex.ChartControl;
using ElriBex.ChartControl.Nodes;
using ElriBex.ChartControl.Edges;
using ElriBex.UMLClassEditor.ClassNodes;
using System.Drawing.Drawing2D;

namespace ElriBex.UMLClassEditor.ClassConnectors
{
    public abstract class UMLConnector : Connector
    {
        private string name = "";
        public string Name
		{
			get
			{
				return name;
			}
            set
            {
                name = value;
            }
        }
        private string fromID;

        public string FromID
        {
            get { return fromID; }
            set { fromID = value; }
        }
        private string toID;

        public string ToID
        {
            get { return toID; }
            set { toID = value; }
        }
        private string fromRole="";
		public string FromRole
		{
			get
			{
				return fromRole;
			}
			set
			{
				fromRole = value;
			}
		}
		private string toRole="";
		public string ToRole
		{
			get
			{
				return toRole;
			}
			set
			{
				toRole = value;
			}
		}
        /// <summary>
        /// New connectors are associations until ConnectType is set.
        /// </summary>
        private ConnectionType connectType = ConnectionType.Association;
        public ConnectionType ConnectType
        {
            get { return connectType; }
            set { connectType = value; }
        }
        /// <summary>
        /// Text shown near each end; ConnectorToConnector draws FromAttributeList as a range such
        /// as "0..*" when it has two dots.
        /// </summary>
        private string fromAttributeList="";
        public string FromAttributeList
        {
            get { return fromAttributeList; }
            set { fromAttributeList = value; }
        }
        private string toAttributeList="";
        public string ToAttributeList
        {
            get { return toAttributeList; }
            set { toAttributeList = value; }
        }
        public override Node From
        {
            get { return base.From; }
            // Assigning a node also copies its ID into FromID, so the ID follows the node;
            // assigning null fails when its ID is read.
            set { 
                base.From = value; 
                fromID = value.ID;}
        }
        public override Node To
        {
            get { return base.To; }
            set {
                base.To = value;
                toID = value.ID;
            }
        }
        /// <summary>
        /// Returns Name, or a fixed label when Name is empty or null; subclasses may override.
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                if (name != "" && name != null)
                {
                    return name;
                }
                else
                    return "noname connector";
            }
        }
        /// <summary>
        /// Set through SetConnectorError and SetRoleError; protected so subclasses can read them.
        /// </summary>
        protected bool connectorError= false;
		
		protected bool fromRoleError = false;
		
		protected bool toRoleError = false;
		
        public UMLConnector() : base() { }
      
        public UMLConnector(ClassNode from,ClassNode to) : base(from,to) { }

        public UMLConnector(string id,ClassNode from, ClassNode to)
            : base(id,from, to) { }

        public void SetConnectorError(bool v)
        {
            connectorError = v;
        }
        /// <summary>
        /// isfrom selects the From role flag when true and the To role flag when false.
        /// </summary>
        public void SetRoleError(bool v, bool isfrom)
        {
            if (isfrom)
                fromRoleError = v;
            else
                toRoleError = v;
        }
   }
}

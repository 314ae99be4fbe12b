/*
 * Holds one link between trace nodes: a node id, its parent id and a fail flag, which start as
 * empty strings and false. Clone returns a new instance set to the same three values; being
 * virtual, a subclass can override it.
 */
namespace ElriBex.PrologTracer
{
    public class NodeRelation
    {
        #region 内部変数
        private string nodeId;         // ノードID
        private string parentId;       // 親ノードID
        private bool flag;             // fail フラグ
        #endregion

        #region プロパティ
        public string NodeId
        {
            set { nodeId = value; }
            get { return nodeId; }
        }

        public string ParentId
        {
            set { parentId = value; }
            get { return parentId; }
        }

        public bool Flag
        {
            set { flag = value; }
            get { return flag; }
        }

        #endregion

        public NodeRelation()
        {
            nodeId = "";
            parentId = "";
            flag = false;
        }

        public virtual NodeRelation Clone()
        {
            NodeRelation o = new NodeRelation();
            o.NodeId = nodeId;
            o.ParentId = parentId;
            o.Flag = flag;
            return o;
        }
    }
}

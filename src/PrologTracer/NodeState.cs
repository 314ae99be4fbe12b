/*
 * Keeps one snapshot of the tracer's node state: a list of term lists, a list of clauses, the node
 * relations, and a table of attribute open/closed states. The long constructor either shares the
 * caller's collections or deep-copies them, depending on its clone flag. Clone always takes the
 * copying path. NodeStateManager uses it so undo and redo history is not changed by later edits.
 */
using System.Collections.Generic;

namespace ElriBex.PrologTracer
{
    public class NodeState
    {
        /// <summary>
        /// この２つのリストで１つのノードを表現。
        /// </summary>
        private List<object> terms;
        /// <summary>
        /// Exposes the field directly, with no copy. The copying constructor casts every element to
        /// List&lt;Term&gt;, so anything cloned must hold only such lists.
        /// </summary>
        public List<object> Terms
        {
            get { return terms; }
            set { terms = value; }
        }
        /// <summary>
        /// Clauses paired with Terms; each one is copied through Clause.Clone when a snapshot is
        /// deep-copied.
        /// </summary>
        private List<Clause> andList;
        public List<Clause> AndList
        {
            get { return andList; }
            set { andList = value; }
        }

        /// <summary>
        /// このリストでノードの位置情報を保持。
        /// </summary>
        private List<NodeRelation> nodeRelationList;
        /// <summary>
        /// Returned and replaced as the same list instance. In a deep copy, each relation is
        /// duplicated through NodeRelation.Clone.
        /// </summary>
        public List<NodeRelation> NodeRelationList
        {
            get { return nodeRelationList; }
            set { nodeRelationList = value; }
        }

        /// <summary>
        /// この変数でアトリビュートの開閉状態を保持。
        /// </summary>
        private System.Collections.Hashtable attributeClosedHash = new System.Collections.Hashtable();
        /// <summary>
        /// The setter can swap in another table, or null. The copying constructor would then fail
        /// when it enumerates a null table.
        /// </summary>
        public System.Collections.Hashtable AttributeClosedHash
        {
            get { return attributeClosedHash; }
            set { attributeClosedHash = value; }
        }
        /// <summary>
        /// Gives all four collections as new empty instances. The table is created again here even
        /// though the field initializer already made one.
        /// </summary>
        public NodeState()
        {
            terms = new List<object>();
            andList = new List<Clause>();
            nodeRelationList = new List<NodeRelation>();
            attributeClosedHash = new System.Collections.Hashtable();
        }

        /// <summary>
        /// Passes clone = false, so the new state uses the caller's own collections. Edits on
        /// either side show up in both.
        /// </summary>
        public NodeState(List<object> terms, List<Clause> andList, List<NodeRelation> nodeRelationList, System.Collections.Hashtable attributeClosedHash) : this(terms, andList, nodeRelationList, attributeClosedHash, false) { }

        /// <summary>
        /// When clone is true, none of the given collections is kept. When it is false, all four
        /// are stored as references.
        /// </summary>
        public NodeState(List<object> terms, List<Clause> andList, List<NodeRelation> nodeRelationList, System.Collections.Hashtable attributeClosedHash, bool clone)
        {
            if (clone)
            {
                this.terms = new List<object>();
                this.andList = new List<Clause>();
                this.nodeRelationList = new List<NodeRelation>();
                this.attributeClosedHash = new System.Collections.Hashtable();

                //クローンを生成
                foreach (List<Term> termList in terms)
                {
                    // The foreach casts each element of terms to List<Term>. An element of another
                    // type throws InvalidCastException here.
                    List<Term> clonedTerms = new List<Term>();
                    foreach (Term t in termList)
                    {
                        // Each term is duplicated with Term.Clone and cast back to Term, so the
                        // new inner list holds no shared Term instances.
                        clonedTerms.Add((Term)t.Clone());
                    }
                    this.terms.Add(clonedTerms);
                }

                foreach (Clause clause in andList)
                {
                    this.andList.Add(clause.Clone());
                }

                foreach (NodeRelation nodeRelation in nodeRelationList)
                {
                    this.nodeRelationList.Add(nodeRelation.Clone());
                }

                foreach (System.Collections.DictionaryEntry entry in attributeClosedHash)
                {
                    // Keys and values are copied as they stand. Only the table itself is new, so
                    // mutable values are still shared.
                    this.attributeClosedHash[entry.Key] = entry.Value;
                }
            }
            else
            {
                //参照を代入
                this.terms = terms;
                // No copying happens on this path. Later changes to the caller's lists also change
                // this state.
                this.andList = andList;
                this.nodeRelationList = nodeRelationList;
                this.attributeClosedHash = attributeClosedHash;
            }
        }

        /// <summary>
        /// クローンを生成。
        /// </summary>
        public virtual NodeState Clone()
        {
            //Undoで過去に戻る際に参照を渡すと、現状のノード情報も書き換わってしまうため
            //ディープコピーして渡す必要がある。
            return new NodeState(terms, andList, nodeRelationList, attributeClosedHash, true);
        }
    }
}

/*
 * Represents one node of a tree parsed from Prolog text, with display fields (name, arg, data),
 * the tokens used for line analysis, a parent link and child nodes. It also holds protest markers
 * and the root-node GUID used by PrologData. Clone copies a node and its whole subtree, and it
 * copies the token and protest-index lists into new lists. Parent links are copied as references,
 * not rebuilt.
 */
using System;
using System.Collections.Generic;

namespace ElriBex.PrologTracer
{
    public class Tree : System.ICloneable
    {
        //先にある中身はタグを除いたもの
        //ツリー表示に使用する。
        private string name;
        public string Name
        {
            get { return name; }
            set { name = value; }
        }
        private string arg;
        public string Arg
        {
            get { return arg; }
            set { arg = value; }
        }
        private string data;
        public string Data
        {
            get { return data; }
            set { data = value; }
        }
        //後にあるのは行解析に使用するトークン。
        private List<string> token;
        /// <summary>
        /// Unlike the other lists, this one is not set by the constructor and stays null until
        /// assigned. Clone checks for that.
        /// </summary>
        public List<string> Token
        {
            get { return token; }
            set { token = value; }
        }
        private Tree parent;
        public Tree Parent
        {
            get { return parent; }
            set { parent = value; }
        }
        /// <summary>
        /// The setter can replace the whole list. Clone checks for null here because a setter could
        /// store null.
        /// </summary>
        public List<Tree> Child
        {
            get { return child; }
            set { child = value; }
        }
        /// <summary>
        /// Already initialized here; the constructor assigns a fresh list again.
        /// </summary>
        private List<Tree> child = new List<Tree>();

        private bool flag;
        public bool Flag
        {
            get { return flag; }
            set { flag = value; }
        }
        /// <summary>
        /// Example: name "foo" and arg "X" give "foo(X)". A default Tree gives "()".
        /// </summary>
        public override string ToString()
        {

            return name + "(" + arg + ")";
        }

        //概念構造表現の否定コネクタ（否定）プロテストはこのフラグのみ
        private bool protestFlg;
        public bool ProtestFlg
        {
            get { return protestFlg; }
            set { protestFlg = value; }
        }
        //挿入したプロテストの位置
        private List<int> protestIndex;
        public List<int> ProtestIndex
        {
            get { return protestIndex; }
            set { protestIndex = value; }
        }
        //PrologDataのrootNodeを各Treeで管理する必要がある
        //この内容は、ファイルから読み込んだときはnullであるが
        //Runした時は必ず初期化する。そしてRewriteCode時にそれを参照する。
        private string rootNodeGUID;
        /// <summary>
        /// The constructor sets it to an empty string, not null, and Clone copies it as is.
        /// </summary>
        public string RootNodeGUID
        {
            get { return rootNodeGUID; }
            set { rootNodeGUID = value; }
        }

        /// <summary>
        /// Every field gets a non-null default except token, which stays null.
        /// </summary>
        public Tree()
        {
            name = "";
            arg = "";
            data = "";
            parent = null;
            child = new List<Tree>();
            flag = false;
            protestFlg = false;
            protestIndex = new List<int>();
            rootNodeGUID = "";
        }

        /// <summary>
        /// ツリーのクローンを作成
        /// </summary>
        public virtual object Clone()
        {
            // New fields are filled one by one: strings and flags by value, and lists as new
            // lists.
            Tree clone = new Tree();
            clone.name = name;
            clone.arg = arg;
            clone.data = data;
            clone.flag = flag;
            clone.protestFlg = protestFlg;
            clone.rootNodeGUID = rootNodeGUID;
            // The parent is not cloned. The copy points at the same parent object as the original.
            if (this.parent != null)
            {
                clone.parent = parent;
            }
            if (this.child != null)
            {
                List<Tree> c = new List<Tree>();
                foreach (Tree tmp in child)
                {
                    // Recursive clone of each child. Each cloned child's parent still refers to
                    // the original node, not to this new clone.
                    c.Add((Tree)tmp.Clone());
                }
                clone.child = c;
            }
            if (this.token != null)
            {
                // Strings are immutable, so copying the references gives an independent list.
                List<string> c = new List<string>();
                foreach (string tmp in token)
                {
                    c.Add(tmp);
                }
                clone.token = c;
            }
            if (this.protestIndex != null)
            {
                // Integer values are copied, so changes to the clone's indexes leave the original
                // unchanged.
                List<int> c = new List<int>();
                foreach (int tmp in protestIndex)
                {
                    c.Add(tmp);
                }
                clone.protestIndex = c;
            }
            return clone;
        }
    }
}

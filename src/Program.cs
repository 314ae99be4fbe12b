/*
 * Reads a Prolog trace whose lines pair a bracketed path of tokens with a goal, and turns them
 * into linked tree nodes, root-to-leaf term paths and "and" clauses for a form to display.
 * CreateForm loads the file (GetCode picks its encoding), keeps blank and ":-" lines as headers
 * and passes the rest to parseData. parseData builds one Tree per line, rewrites retried ("r")
 * paths through ComplementProtest, ChildComplementProtest and setProtestIndex, and moves retried
 * nodes with sortProtestTree. It then links parents and children with CreateTree and fills terms
 * via SearchTree and andList via SearchAnd. Results live in static fields, so every instance and
 * resetTerm share and overwrite them.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Text;

namespace ElriBex.PrologTracer
{
	public class Program
	{
		/// <summary>
		/// Filled by SearchTree: one List&lt;Term&gt; per leaf node, built by move from the nodes
		/// above it, top first.
		/// </summary>
		protected static List<object> terms = null;
		protected static Dictionary<string, bool> termResult = new Dictionary<string, bool>();
		protected static bool rollback = false;
		/// <summary>
		/// Filled by SearchAnd with the clauses whose Head is set; replaced on every parse.
		/// </summary>
		protected static List<Clause> andList = new List<Clause>();
		protected static List<string> data = new List<string>();
		/// <summary>
		/// Blank lines and ":-" directive lines from the trace file, handed to the form unchanged.
		/// </summary>
		protected static List<string> headerList = new List<string>();
		/// <summary>
		/// Linked nodes of the latest parse, with Parent and Child set by CreateTree.
		/// </summary>
		protected static List<Tree> tree = null;

		/// <summary>
		/// Instance accessors over the static field, so setting Terms on one instance changes what
		/// every instance and the static methods see.
		/// </summary>
		public List<object> Terms
		{
			get { return terms; }
			set { terms = value; }
		}
		public List<Clause> AndList
		{
			get { return andList; }
			set { andList = value; }
		}

		/// <summary>
		/// Reverses Encode: text between markers is copied, and each "xX" plus the next four
		/// characters, read as hex, becomes one char; e.g. "axX3042b" gives 'a', U+3042, 'b'.
		/// Convert.ToInt32 throws if those four characters are not hex.
		/// </summary>
		static public string Decode(string src)
		{
			int idx =0;
			int ridx = 0;
			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			while (true)
			{
				ridx = idx;
				idx = src.IndexOf ("xX", idx);
				if (idx == -1)
				{
					sb.Append (src.Substring (ridx));
					return sb.ToString ();
				}

				sb.Append (src.Substring (ridx, idx - ridx));
				char c = (char) Convert.ToInt32 (src.Substring (idx + 2, 4), 16);
				sb.Append (c);
				idx += 6;
			}
		}

	/// <summary>
	/// Keeps chars below 256 as they are and writes every other char as "xX" and its code in four
	/// lowercase hex digits, zero-padded; e.g. U+3042 becomes "xX3042", which Decode turns back.
	/// </summary>
	static public string Encode(string src)
	{
			System.Text.StringBuilder sb = new System.Text.StringBuilder ();
			for (int i = 0; i < src.Length; i++)
			{
				if (src [i] < 256)
				{
					sb.Append (src [i]);
				}
				else
				{
					sb.Append ("xX");
					sb.Append (Convert.ToString ((int)src [i], 16).PadLeft (4, '0'));
				}
			}
			return sb.ToString ();
		}

		[STAThread]
		private static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			// With an argument (a trace path or "createnew") the trace form is shown, and nothing
			// runs if CreateForm returned null; with none the plain start form opens.
			if (args.Length > 0)
			{
				PrologTraceForm form = CreateForm(args);
				if (form != null)
				{
					Application.Run(form);
				}
			}
			else
			{
				Application.Run(new Form1());
			}
		}

		/**
		 * 引数（トレースファイルのパスまたは createnew）を読み込み、ツリーを表示するフォームを作成する
		 * ファイルが無い場合は警告を表示して null を返す
		 */
		public static PrologTraceForm CreateForm(string[] args)
		{
			// Resets the static line buffers so a second call does not append to the lines of an
			// earlier one.
			data = new List<string>();
			headerList = new List<string>();
			if (args[0].Equals("createnew"))
			{
				// data was just emptied, so "createnew" always parses a lone root line and opens
				// an empty tree.
				if ( data.Count <= 0 )
				{
					data.Add("[],root()");
				}
				parseData (data);
				return new PrologTraceForm (terms, andList, headerList);
			}
			else
			{
				string line = "";
				// 引数で受け取ったファイルを読み込み
				if (System.IO.File.Exists(args[0]))
				{
					// The whole file is read once as bytes just to guess its encoding; it is then
					// reopened as text.
					FileStream stream = new FileStream(args[0], FileMode.Open, FileAccess.Read);
					byte[] bytes = new byte[stream.Length];
					stream.Read(bytes, 0, bytes.Length);
					stream.Close();
					System.Text.Encoding code = GetCode(bytes);
					// GetCode returns null for binary-looking data or a tie between candidates,
					// and UTF-8 is then used.
					using (StreamReader reader = new StreamReader(args[0], code ?? System.Text.Encoding.UTF8))
					{
						while ((line = reader.ReadLine()) != null)
						{
							// Empty lines and lines starting ":-" (Prolog directives) are kept
							// apart as headers, not parsed as nodes.
							if (line.Length == 0 || line.StartsWith(":-"))
							{
								headerList.Add(line);
							}
							else
							{
								if (line.StartsWith("node(") && line.EndsWith(")."))
								{
									// Strips the fact wrapper, e.g. "node([0,o,1],foo(a))."
									// becomes "[0,o,1],foo(a)".
									line = line.Substring("node(".Length, line.Length - "node(".Length - ").".Length);
								}
								data.Add(line);
							}
						}
						reader.Close();
					}
					// Without any node line a single root line is parsed so the form still gets
					// one tree.
					if ( data.Count <= 0 )
					{
						data.Add("[],root()");
					}
					parseData (data);
					return new PrologTraceForm (terms, andList, headerList);
				}
				else
				{
					// ファイルの読み込みに失敗
					MessageBox.Show("ファイル名またはパスが正しくありません。", "Prolog Tracer", MessageBoxButtons.OK, MessageBoxIcon.Warning );

				}
			}
			return null;
		}

		/**
		 * データを解析する
		 */
		public static void parseData( List<string> data )
		{
			// ツリーを生成する
			List<Tree> treeData = new List<Tree>();
			// Overwrites the previous parse; terms and andList are rebuilt from it below.
			tree = new List<Tree>();
			int cnt = 0;

			string rootGUID = "";
			foreach( string s in data )
			{
				if ( s != "")
				{
					// A line with empty brackets is a root; it opens a new group with a fresh GUID
					// that following lines share until the next root. Lines before the first root
					// share the empty GUID.
					if ( tdata(s) == "" )
					{
						rootGUID = Guid.NewGuid().ToString("N");
					}
					treeData.Add(TreeSet( s, rootGUID ));
					cnt++;
				}
			}

			//再試行がされているノードを補完する
			treeData = ComplementProtest(treeData);
			//再試行をformat Protestへ
			treeData = setProtestIndex(treeData);
			//再試行されているノードをtreeDataの末端へ
			treeData = sortProtestTree(treeData);
			//親と子の移動処理を行う
			tree.AddRange( CreateTree(treeData) );
			//Tree探索
			SearchTree( tree );
			//and探索
			SearchAnd( tree );
		}

		/// <summary>
		/// Collects one path per leaf (a node without children), replacing the previous terms.
		/// </summary>
		public static void SearchTree( List<Tree> tree)
		{
			terms = new List<Object>();
			foreach (Tree t in tree)
			{
				if (t.Child.Count == 0)
				{
					terms.Add (move (tree, t));
				}
			}
		}

		/// <summary>
		/// Walks Parent links upward from the leaf, inserting each node's term at the front, and
		/// stops at the first node whose Parent is null, which is not included.
		/// </summary>
		public static List<Term> move(List<Tree> tree, Tree current )
		{
			List<Term> l = new List<Term>();
			while( current.Parent != null )
			{
				l.Insert (0, CreateTerm(current));
				current = current.Parent;
			}
			return l;
		}

		/*
		and探索
		つまり
		子供を持ち、そこから同じ深さの形質を持った木を探索する
		*/
		public static void SearchAnd(List<Tree> tree)
		{
			// Keeps one clause per node for which RetClause found a later sibling.
			andList = new List<Clause>();
			foreach (Tree t in tree)
			{
				// 親が自分のリストが候補に対して実行すべきand句が無い場合は候補はいらない
				if (RetClause(tree, t).Head != null)
					andList.Add(RetClause(tree, t));
			}
		}

		/// <summary>
		/// Builds the clause for t: head is t and body holds every non-root node of the same group
		/// whose tokens match t's except the last two and whose last token is a larger number. A
		/// failed t (Flag set) yields no clause, and without a match Head and body stay null. E.g.
		/// 0,o,1 with 0,o,2 and 0,o,3 present gives head 0o1 and body 0o2, 0o3.
		/// </summary>
		public static Clause RetClause(List<Tree> tree, Tree t)//constructor-clauseのHeadとBodyに相当
		{
			Clause clause = new Clause(null, null);
			Term head = new Term();
			List<Term> body = new List<Term>();
			
			foreach (Tree it in tree)
			{
				//iterをfailさせてしまい、ルートがないdataを参照してしまう箇所の回避用
				if (t.RootNodeGUID == it.RootNodeGUID && !(t.Data == "root" || it.Data == "root"))
				{
					// Prefix is every token except the last two; index is the last token, compared
					// numerically below.
					string tPrefix = rettoken(t.Token, 0, t.Token.Count - 2);
					string itPrefix = rettoken(it.Token, 0, it.Token.Count - 2);
					string tIndex = rettoken(t.Token, t.Token.Count - 1, t.Token.Count);
					string itIndex = rettoken(it.Token, it.Token.Count - 1, it.Token.Count);

					if (t.Data != it.Data && tPrefix == itPrefix && !t.Flag)
					{
						if (Convert.ToInt32(tIndex) < Convert.ToInt32(itIndex) && tIndex != itIndex)
						{
							head = CreateTerm(t);
							body.Add(CreateTerm(it));

							// The clause is recreated on each match but reuses the same body list,
							// so the final clause carries every matching sibling.
							clause = new Clause(head, body);
						}
					}
				}
			}
			return clause;
		}

		/// <summary>
		/// Turns a node into a Term. A failed node (Flag) becomes a negation term "\+" wrapping the
		/// plain term for the same node.
		/// </summary>
		public static Term CreateTerm(Tree tree)
		{
			Term t = new Term();
			// creatingNegation makes the inner recursive call take the else branch and build the
			// plain term; without it the call would wrap itself again forever.
			if (tree.Flag && creatingNegation == false)
			{
				creatingNegation = true;
				t.Args.Add(CreateTerm(tree));
				t.Name = @"\+";
				t.Fail = true;
				t.Id = "";
				t.Token = tree.Token;
				t.ProtestFlg = tree.ProtestFlg;
				t.ProtestIndex = tree.ProtestIndex;
				t.RootNodeGUID = tree.RootNodeGUID;
				creatingNegation = false;
			}
			else
			{
				t.Name = tree.Name;
				t.Fail = false;
				t.Id = tree.Data;
				t.Token = tree.Token;
				t.ProtestFlg = tree.ProtestFlg;
				t.ProtestIndex = tree.ProtestIndex;
				t.RootNodeGUID = tree.RootNodeGUID;
				List<string> argList = new List<string>();
				// The text inside the outermost parentheses of the node's ToString() text is split
				// at top-level commas; an empty argument list still yields one empty-string
				// argument.
				argList.AddRange( strtoken(args(tree.ToString())) );

				foreach (var p in argList)
				{
					// An argument becomes a nested Term only when it has a '(' after its first
					// character and its first ')' comes after that '('; e.g. "g(x)" nests, while
					// "x" and "(x)" stay strings.
					int idx = p.IndexOf("(");
					if (idx > 0)
					{
						int idx2 = p.IndexOf (")");
						if (idx2 > 0) {
							if (idx < idx2) {
								t.Args.Add (CreateTerm (p, tree));
							} else {
								t.Args.Add (p);
							}
						} else {
							t.Args.Add (p);
						}
					}
					else
					{
						t.Args.Add(p);
					}
				}
			}
			return t;
		}

		/// <summary>
		/// Builds a Term for argument text such as "g(a,h(b))": Name from name(s), arguments from
		/// strtoken(args(s)), node fields copied from tree and Fail taken from the node's Flag; the
		/// group GUID is not set here.
		/// </summary>
		public static Term CreateTerm(string s, Tree tree)
		{
			List<string> argList = new List<string>();

			Term t = new Term();
			argList.AddRange(strtoken(args(s)));
			t.Name = name(s);
			t.Fail = tree.Flag;

			t.Id = tree.Data;
			t.Token = tree.Token;
			t.ProtestFlg = tree.ProtestFlg;
			t.ProtestIndex = tree.ProtestIndex;

			foreach (var p in argList)
			{
				var idx = p.IndexOf("(");
				// Skips recursion when an argument equals the whole input, which would otherwise
				// call this method on the same text again.
				if (s != p && idx > 0)
				{
					var idx2 = p.IndexOf(")");
					if (idx2 > 0) {
						if (idx < idx2) {
							t.Args.Add (CreateTerm (p, tree));
						} else {
							t.Args.Add (p);
						}
					} else {
						t.Args.Add (p);
					}
				}
				else
				{
					t.Args.Add(p);
				}
			}
			return t;
		}

		/// <summary>
		/// Splits at commas outside parentheses; e.g. "a,f(b,c),d" gives "a", "f(b,c)", "d". An
		/// empty input gives one empty string.
		/// </summary>
		public static List<string> strtoken(string s)
		{
			int depth = 0;
			string t = "";
			List<string> tlist = new List<string>();
			for( int cnt = 0; cnt < s.Length; cnt++)
			{
				t = t + s[cnt];
				if ( depth == 0 )
				{
					if (s[cnt].ToString() == ",")
					{
						// The comma was already appended to t, so it is trimmed off before storing
						// the piece.
						tlist.Add (t.TrimStart(',').TrimEnd(','));
						t = "";
					}
				}
				if ( s[cnt].ToString() == "(" )
				{
					depth ++;
				}
				else if ( s[cnt].ToString() == ")" )
				{
					depth --;
				}
			}
			// The text after the last top-level comma is the final piece, added even when empty.
			tlist.Add(t);
			return tlist;
		}

		/// <summary>
		/// Parses one trace line such as "[0,o,1],foo(a)" into a node: name "foo", Arg "a", Data
		/// "0o1", tokens 0,o,1. Empty brackets make Data "root". Flag is set last because SetFlag
		/// reads the tokens and may also set ProtestFlg.
		/// </summary>
		public static Tree TreeSet(string s, string rootNodeGUID)
		{
			Tree t = new Tree();
			t.Name = tname(s);
			t.Arg = args(s);
			t.Data = tdata(s);
			if (t.Data == "")
				t.Data = "root";
			t.Token = datatoken(s);
			t.Flag = SetFlag(t);
			t.RootNodeGUID = rootNodeGUID;

			return t;
		}

		/// <summary>
		/// All parents are set in the first pass before any child list is built, because
		/// SearchChild matches on the Parent references.
		/// </summary>
		public static List<Tree> CreateTree(List<Tree> tree)
		{
			List<Tree> par = new List<Tree>();
			List<Tree> next = new List<Tree>();

			foreach (var p in tree)
			{
				p.Parent = SearchParent(tree, p);
				par.Add(p);
			}
			foreach (var p in par)
			{
				p.Child = SearchChild(par, p);
				next.Add(p);
			}
			return next;
		}

		/// <summary>
		/// The number of 'o' characters in Data selects the rule: none gives a placeholder Tree
		/// with Data "null" rather than a null reference, one gives the group's root node, and more
		/// gives the group node whose Data equals all tokens but the last four joined together.
		/// </summary>
		public static Tree SearchParent(List<Tree> tree, Tree t)
		{
			//class定義 
			Tree parent = new Tree();
			//引数で受け取ったtreeから親を探し返す
			
			//indexは何個点がついているかで判定
			int cnt = t.Data.Length - t.Data.Replace("o","").Length;
			//data = "root"の場合は親がない
			if (parent.Data == "root")
			{
				parent.Data = "null";
			}
			//indexの長さ2以下の場合(data = root or 02)は親がない
			else if (cnt == 0)
			{
				parent.Data = "null";
			}
			else
			{
				// E.g. Data "0o1" has one 'o', so its parent is the node of the same group whose
				// Data is "root".
				if (cnt == 1)
				{
					string parentData = "root";
					foreach (var p in tree)
					{
						if (t.RootNodeGUID == p.RootNodeGUID && parentData == p.Data)
						{
							parent = p;
							parent.Data = "root";
						}
					}
				}
				else
				{
					// E.g. tokens 0,o,1,o,1,e,5 give "0o1", so the node with Data "0o1" in the
					// same group becomes the parent.
					string parentData = rettoken(t.Token, 0, t.Token.Count - 4);
					foreach (var p in tree)
					{
						if (t.RootNodeGUID == p.RootNodeGUID && parentData == p.Data)
						{
							// If several nodes match, the last one in the list wins.
							parent = p;
						}
					}
				}
			}

			return parent;
		}

		/// <summary>
		/// Children are the nodes of the same group whose Parent is this very object, compared by
		/// reference; a node with equal Data is left out.
		/// </summary>
		public static List<Tree> SearchChild(List<Tree> tree, Tree t)
		{
			List<Tree> l = new List<Tree>();
			foreach (var p in tree)
			{
				//ルートがまたがる不適切なチェックの回避用
				if (t.RootNodeGUID == p.RootNodeGUID && t == p.Parent && p.Data != t.Data)
				{
					l.Add(p);
				}
			}
			return l;
		}

		/// <summary>
		/// Takes the goal name between "]," and the first '('; e.g. "[0],foo(a)" gives "foo". When
		/// '(' is missing it returns the text from ']' on with leading ']', ',' and spaces trimmed,
		/// e.g. "[0],halt" gives "halt".
		/// </summary>
		public static string tname(string s)
		{
			string str = "";

			int bracketEnd = 0;
			int parenStart = 0;
			bracketEnd = s.IndexOf(']');
			parenStart = s.IndexOf("(");
			if (bracketEnd != -1 && parenStart != -1)
			{
				str = s.Substring(bracketEnd+2, parenStart - bracketEnd-2);
			}
			else
			{
				char[] delete = { ']', ',', ' ' };
				str = s.Substring(bracketEnd, s.Length - bracketEnd);
				str = str.TrimStart( delete );
			}
			return str;
		}

		/// <summary>
		/// Returns the text before the first '(' when that '(' is not the first character and no
		/// ')' comes earlier; e.g. "g(a)" gives "g", while "x" and "(x)" come back whole.
		/// </summary>
		public static string name(string s)
		{
			string t = s;
			int idx = 0;
			idx = s.IndexOf("(");
			if (idx > 0)
			{
				int idx2 = s.IndexOf(")");
				if (idx2 > 0)
				{
					if (idx < idx2)
					{
						t = t.Substring(0, idx);
					}
				}
				else {
					t = t.Substring(0, idx);
				}
			}
			return t;
		}

		/// <summary>
		/// Returns the text between the first '(' and the last ')', e.g. "f(a,g(b))" gives
		/// "a,g(b)". A '(' with no ')' returns the rest of the string, and anything else returns
		/// "".
		/// </summary>
		public static string args(string s)
		{
			string t = s;
			int idx = 0;
			idx = t.IndexOf('(');
			int idx2 = t.LastIndexOf(')');
			if (idx != -1 && idx2 != -1 && idx < idx2)
			{
				t = t.Substring(idx+1, idx2 - idx-1);
			} else if (idx != -1 && idx2 == -1) {
				t = t.Substring(idx + 1, t.Length - idx - 1);
			} else {
				t = "";
			}
			return t;
		}
		/// <summary>
		/// Joins the bracketed tokens with commas and spaces removed, e.g. "[0, o, 1],foo" gives
		/// "0o1"; no brackets or "[]" give "", which TreeSet treats as a root.
		/// </summary>
		public static string tdata(string s)
		{
			string t = "";
			int bracketStart = -1;
			int bracketEnd = -1;
			bracketStart = s.IndexOf('[');
			bracketEnd = s.IndexOf(']');
			if (bracketStart != -1 && bracketEnd != -1)
			{
				t = s.Substring(bracketStart + 1, bracketEnd - bracketStart - 1).Replace(",","").Replace(" ","");
			}
			return t;
		}
		/// <summary>
		/// Splits the bracketed text at commas after removing spaces; "[]" yields one empty token
		/// and a line without brackets yields an empty list.
		/// </summary>
		public static List<string> datatoken(string s)
		{
			string t = "";
			List<string> list = new List<string>();
			int bracketStart = -1;
			int bracketEnd = -1;
			bracketStart = s.IndexOf('[');
			bracketEnd = s.IndexOf(']');
			if (bracketStart != -1 && bracketEnd != -1)
			{
				t = s.Substring(bracketStart + 1, bracketEnd - bracketStart - 1).Replace(" ", "");
				string[] a = t.Split(',');
				for (int i = 0; i < a.Length; i++)
				{
					list.Add(a[i]);
				}
			}
			return list;
		}

		/// <summary>
		/// Concatenates the elements from position start up to but not including end; e.g.
		/// 0,o,1,o,2 with 0 and 3 gives "0o1". An end of zero or less gives "".
		/// </summary>
		public static string rettoken(List<string> ls, int start, int end)
		{
			string str = "";
			int cnt = 0;
			foreach (var p in ls)
			{
				if (cnt >= start && cnt < end)
				{
					str = str + p;
				}
				cnt++;
			}
			return str;
		}

		/// <summary>
		/// A node has failed when its second-to-last token is "e" or "r"; "r" there also marks it
		/// as retried (ProtestFlg), as does an "e" whose token two places earlier is "r". E.g.
		/// 0,o,1,r,2 and 0,o,1,r,1,e,5 are both failed and retried.
		/// </summary>
		public static bool SetFlag(Tree tree)
		{
			int lastE = -2;
			int lastR = -2;
			bool fail = false;
			if (tree.Token.Count > 1)
			{
				lastE = tree.Token.LastIndexOf("e");
				if (lastE == tree.Token.Count - 2)
				{
					fail = true;
					if (tree.Token[lastE - 2].Equals("r"))
					{
						tree.ProtestFlg = true;
					}
				}
				lastR = tree.Token.LastIndexOf("r");
				if (lastR == tree.Token.Count - 2)
				{
					fail = true;
					tree.ProtestFlg = true;
				}
			}
			return fail;
		}

		/// <summary>
		/// Reparses a list of trace lines into the shared static results through parseData.
		/// </summary>
		public void resetTerm(List<string> data)
		{
			parseData(data);
		}

		/// <summary>
		/// Same pipeline as parseData, but a root line reuses the GUID its PrologData already
		/// carries, so groups keep their identifiers across reparses; an empty GUID gets a fresh
		/// one.
		/// </summary>
		public void resetTerm(List<PrologData > data )
		{
			// ツリーを生成する
			List<Tree> treeData = new List<Tree>();
			tree = new List<Tree>();
			int cnt = 0;

			string rootGUID = "";
			foreach (PrologData pData in data)
			{
				string s = pData.Data;
				if (s != "")
				{
					if (tdata (s) == "") {
						if (pData.RootNodeGUID != "" && pData.RootNodeGUID != "") {
							rootGUID = pData.RootNodeGUID;
						} else {
							rootGUID = Guid.NewGuid ().ToString ("N");
						}
					}
					treeData.Add (TreeSet (s, rootGUID));
					cnt++;
				}
			}
			//再試行がされているノードを補完する
			treeData = ComplementProtest(treeData);
			//再試行をformat Protestへ
			treeData = setProtestIndex(treeData);
			//再試行されているノードをtreeDataの末端へ
			treeData = sortProtestTree(treeData);

			tree.AddRange(CreateTree(treeData));
			//Tree探索
			SearchTree(tree);

			//and探索
			SearchAnd(tree);
		}
	
		//データのエンコーディングを読み取る
		public static System.Text.Encoding GetCode(byte[] bytes)
		{
			// Guesses the encoding from raw bytes in four stages: UTF-16 or binary, plain ASCII,
			// ISO-2022-JP escape sequences, then a score for EUC-JP, Shift_JIS and UTF-8; null
			// means no decision.
			const byte bEscape = 0x1B;
			const byte bAt = 0x40;
			const byte bDollar = 0x24;
			const byte bAnd = 0x26;
			const byte bOpen = 0x28;    //'('
			const byte bB = 0x42;
			const byte bD = 0x44;
			const byte bJ = 0x4A;
			const byte bI = 0x49;

			int len = bytes.Length;
			byte b1, b2, b3, b4;


			//Encode Detection Step 1.
			//Detect binary data or UTF-16.
			bool isBinary = false;
			for (int i = 0; i < len; i++)
			{
				b1 = bytes[i];
				// Bytes 0x00–0x06, 0x7F or 0xFF mark binary data; a 0x00 followed by a byte up to
				// 0x7F returns UTF-16 little-endian at once.
				if (b1 <= 0x06 || b1 == 0x7F || b1 == 0xFF)
				{
					//binary
					isBinary = true;
					if (b1 == 0x00 && i < len - 1 && bytes[i + 1] <= 0x7F)
					{
						//UNICODE
						return System.Text.Encoding.Unicode;
					}
				}
			}
			if (isBinary) return null;


			//Encode Detection Step 2.
			//Detect ASCII

			bool found = true;
			for (int i = 0; i < len; i++)
			{
				b1 = bytes[i];
				if (b1 == bEscape || 0x80 <= b1)

				{
					//0x80以上のバイトか0x1bがあればASCIIではない。
					found = false;
					break;
				}
			}
			// An empty array also lands here and is reported as ASCII.
			if (found)
			{

				return System.Text.Encoding.ASCII;
			}

			//Encode Detection Step 3.
			//Detect ISO-2022-JP
			for ( int i = 0; i <len - 2; i++ )
			{
				b1 = bytes[i];
				b2 = bytes[i + 1];
				b3 = bytes[i + 2];

				// Each of these ESC sequences switches into a JIS character set, so the text is
				// read with code page 50220 (ISO-2022-JP).
				if ( b1 == bEscape )
				{
					if (b2 == bDollar && b3 == bAt )
					{
						// JIS_0208 1978
						// JIS
						return System.Text.Encoding.GetEncoding ( 50220 );
					}
					else if ( b2 == bDollar && b3 == bB )
					{
						// JIS_0208 1983
						// JIS
						return System.Text.Encoding.GetEncoding ( 50220 );
					}
					else if ( b2 == bOpen )
					{
						if ( b3 == bB || b3 == bJ )
						{
							// JIS_ASC
							// JIS
							return System.Text.Encoding.GetEncoding ( 50220 );
						}
					}
					if ( b2 == bOpen && b3 == bI )
					{
						// JIS_KANA
						// JIS
						return System.Text.Encoding.GetEncoding ( 50220 );
					}
					if ( i < len - 3 )
					{
						b4 = bytes[i + 3];
						if ( b2 == bDollar && b3 == bOpen && b4 == bD )
						{
							// JIS_0212
							// JIS
							return System.Text.Encoding.GetEncoding ( 50220 );
						}
						if ( i < len - 5 && 
							 b2 == bAnd && b3 == bAt && b4 == bEscape && 
							 bytes[i+4] == bDollar && bytes[i+5] == bB )
						{
							// JIS_0208 1990
							// JIS
							return System.Text.Encoding.GetEncoding ( 50220 );
						}
					}
				}
			}

			//Encode Detection Step 4.
			//EUC-JP, Shift-JIS, UTF-8
			int sjis = 0;
			// Each check steps over the bytes of a match so they are not counted twice, and a
			// score adds the number of bytes matched. E.g. bytes E3 81 82 score 0 for EUC-JP, 2
			// for Shift_JIS (E3 81) and 3 for UTF-8, so UTF-8 is chosen.
			int euc = 0;
			int utf8 = 0;
			//Check for EUC-JP
			for (int i = 0; i < len - 1; i++)
			{
				b1 = bytes[i];
				b2 = bytes[i + 1];
				if ((0xA1 <= b1 && b1 <= 0xFE) &&
					(0xA1 <= b2 && b2 <= 0xFE))
				{
					//very much possible EUC
					euc += 2;
					i++;
				}
				else if (b1 == 0x8E &&
						(0xA1 <= b2 && b2 <= 0xDF))
				{
					//EUC KANA
					euc += 2;
					i++;
				}
				else if (i < len - 2)
				{
					b3 = bytes[i + 2];
					if (b1 == 0x8F &&
							(0xA1 <= b2 && b2 <= 0xFE) &&
							(0xA1 <= b3 && b3 <= 0xFE))
					{
						//EUC_0212
						euc += 3;
						i += 2;
					}
				}
			}
			//Check for SHIFT-JIS
			for (int i = 0; i < len - 1; i++)
			{
				b1 = bytes[i];
				b2 = bytes[i + 1];
				if (((0x81 <= b1 && b1 <= 0x9F) || (0xE0 <= b1 && b1 <= 0xFC)) &&
					((0x40 <= b2 && b2 <= 0x7E) || (0x80 <= b2 && b2 <= 0xFC)))
				{
					//very much possible SJIS
					sjis += 2;
					i++;
				}
			}
			//Check for UTF-8
			for (int i = 0; i < len - 1; i++)
			{
				b1 = bytes[i];
				b2 = bytes[i + 1];
				if ((0xC0 <= b1 && b1 <= 0xDF) && (0x80 <= b2 && b2 <= 0xBF))
				{
					//possibly UTF
					utf8 += 2;
					i++;
				}
				else if (i < len - 2)
				{
					b3 = bytes[i + 2];
					if ((0xE0 <= b1 && b1 <= 0xEF) &&
						 (0x80 <= b2 && b2 <= 0xBF) && (0x80 <= b3 && b3 <= 0xBF))
					{
						//possibly UTF
						utf8 += 3;
						i += 2;
					}
				}
			}
			//The larger one will be the code
			if (euc > sjis && euc > utf8)
			{
				//EUC-JP
				return System.Text.Encoding.GetEncoding(51932);

			}
			else if (sjis > euc && sjis > utf8)
			{
				//SHIFT-JIS
				return System.Text.Encoding.GetEncoding(932);

			}
			else if (utf8 > euc && utf8 > sjis)
			{
				//UTF8
				return System.Text.Encoding.UTF8;
			}

			// A tie for the highest score, including all three at zero, returns null.
			return null;
		}

		// forfail対応
		public static List<Tree> ComplementProtest(List<Tree> tree)
		{
			// Tracks the group of the current node so that the lookups below stay within it.
			string currentRootNodeGUID = "";
			foreach (Tree t in tree)
			{
				if (currentRootNodeGUID != t.RootNodeGUID)
				{
					currentRootNodeGUID = t.RootNodeGUID;
				}
				for(int n = 0; n < t.Token.Count; n++) {
					// 各要素の最後がrだった場合
					if (n == t.Token.Count - 2 && t.Token[n].Equals("r")) {
						List<string> oldToken = new List<string> ();
						List<string> newToken = new List<string> ();
						foreach (string s in t.Token) {
							oldToken.Add (s);
						}
						// Tokenの最後に「e,ノード番号」を追加 
						int insertTokenId = MaxNodeNum (tree, t.Token.Count + 2 );
						List<string> parentProtestToken = new List<string> ();
						foreach (string s in t.Token) {
							parentProtestToken.Add (s);
						}
						// Drops the final number and turns the "r" into "o", giving the path of
						// the first attempt, e.g. 0,o,1,o.
						parentProtestToken.RemoveAt (parentProtestToken.Count - 1);
						if (parentProtestToken[parentProtestToken.Count - 1].Equals ("r")) {
							parentProtestToken[parentProtestToken.Count - 1] = "o";
						}

						t.Token.Add("e");
						t.Token.Add(insertTokenId.ToString());


						//1-2行目のDAGにある再試行させられているノードで、本来のノード番号で再試行されられない問題の回避用
						int parentIndex = -1;
						foreach (Tree t2 in tree)
						{
							// Among same-group nodes of the new length under that path, the
							// smallest number just before their "e" is taken, 0 if there is none.
							if (0 == string.Compare(currentRootNodeGUID, t2.RootNodeGUID) && t2.Token.Count == t.Token.Count && prefixSearchToken(t2.Token, parentProtestToken))
							{
								var parentIndexWk = int.Parse(t2.Token[t2.Token.Count - 3]);
								if (parentIndex == -1)
									parentIndex = parentIndexWk;
								if (parentIndexWk < parentIndex)
									parentIndex = parentIndexWk;
							}
						}
						if (parentIndex == -1)
							parentIndex = 0;
						// E.g. 0,o,1,r,2 with a node 0,o,1,o,1,e,4 present becomes 0,o,1,r,1,e,5
						// (5 from MaxNodeNum, 1 from that node), and Data becomes "0o1r1e5".
						t.Token[t.Token.Count - 3] = parentIndex.ToString();

						foreach (string s in t.Token) {
							newToken.Add (s);
						}

						var sb = new System.Text.StringBuilder ();
						foreach (string s in t.Token) {
							sb.Append (s);
							sb.Append(",");
						}
						if ( sb.Length > 0 )
						{
							sb.Remove (sb.Length - 1, 1);
						}
						// Data is rebuilt from the tokens because parents are matched on Data
						// later.
						t.Data = tdata("[" + sb.ToString() + "]");

						// Descendants still start with the old tokens, so they are moved under the
						// new path.
						ChildComplementProtest(tree, oldToken, newToken, currentRootNodeGUID);

						continue;
					}
				}

			}
			return tree;
		}

		/// <summary>
		/// Rewrites group nodes whose tokens begin with oldToken but not newToken and are longer or
		/// shorter than newToken: their tokens from position newToken.Count − 2 on are appended to
		/// newToken. E.g. old 0,o,1,r,2 and new 0,o,1,r,1,e,5 turn 0,o,1,r,2,o,3,o,4 into
		/// 0,o,1,r,1,e,5,o,3,o,4.
		/// </summary>
		public static void ChildComplementProtest(List<Tree> tree, List<string> oldToken, List<string> newToken, string currentRootNodeGUID)
		{
			foreach (Tree c in tree)
			{
				if (0 == string.Compare(currentRootNodeGUID, c.RootNodeGUID) && prefixSearchToken(c.Token, oldToken))
				{
					var newTokenWk = new List<string>();
					foreach (string s in newToken)
					{
						newTokenWk.Add(s);
					}

					//末端に e,ms が存在しない場合は補完する
					if (prefixSearchToken(c.Token, newToken) == false)
					{
						if (c.Token.Count != newToken.Count)
						{
							//newTokenまでの着目ノードと同じIDであるか確認する
							int cnt = newToken.Count - 2;
							// An "e" at that position means the node already has its own e step
							// there, and it is left unchanged.
							if (!c.Token[cnt].Equals("e"))
							{
								for (int j = cnt; j < c.Token.Count; j++)
								{
									newTokenWk.Add(c.Token[j]);
								}
								c.Token = newTokenWk;

								var sb = new System.Text.StringBuilder();
								foreach (string s in c.Token)
								{
									sb.Append(s);
									sb.Append(",");
								}
								if (sb.Length > 0)
								{
									sb.Remove(sb.Length - 1, 1);
								}
								c.Data = tdata("[" + sb.ToString() + "]");


							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Returns the tokens of the first node with count tokens that start with ts, or ts itself
		/// when none does.
		/// </summary>
		public static List<string> getParentProtestToken(List<Tree> tree, List<string> ts, int count )
		{
			foreach (Tree t in tree)
			{
				if (t.Token.Count == count && prefixSearchToken(t.Token, ts))
				{
					return t.Token;
				}

			}
			return ts;
		}


		/// <summary>
		/// True when findToken is an element-by-element prefix of token; an empty findToken matches
		/// every token list.
		/// </summary>
		public static bool prefixSearchToken(List<string> token, List<string> findToken)
		{
			if (token.Count < findToken.Count)
			{
				return false;
			}
			else
			{
				for (int cnt = 0; cnt < findToken.Count; cnt++)
				{
					if( !findToken[cnt].Equals(token[cnt]) )
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Returns one more than the largest last token among nodes with exactly count tokens, or 0
		/// when there is none; non-numeric last tokens are skipped. E.g. last tokens 2 and 4 give
		/// 5.
		/// </summary>
		public static int MaxNodeNum(List<Tree> tree, int count)
		{
			int max = -1;
			foreach (Tree t in tree)
			{
				if (t.Token.Count == count)
				{
					int num;
					try {
						num = int.Parse(t.Token [count - 1]);
						if (max < num) {
							max = num;
						}
					} catch (FormatException) {

					}
				}
			}

			//-1とは、まだ1つも見つかっていないと言う意味なので、-1の場合は0とする
			if (max >= 0)
				max++;
			if (max == -1)
				max = 0;

			return max;
		}

		/// <summary>
		/// Replaces every "r" token with "o" and records its position in ProtestIndex, so retried
		/// nodes share path letters with the first attempt while the positions stay known. E.g.
		/// 0,o,1,r,1,e,5 gets ProtestIndex [3], tokens 0,o,1,o,1,e,5 and Data "0o1o1e5".
		/// </summary>
		public static List<Tree> setProtestIndex(List<Tree> tree)
		{
			foreach (Tree c in tree)
			{
				c.ProtestIndex = new List<int>();
				for (int loop = 0; loop < c.Token.Count; loop++)
				{
					if (c.Token[loop].Equals("r"))
					{
						c.ProtestIndex.Add(loop);
						c.Token[loop] = "o";

						var sb = new System.Text.StringBuilder();
						foreach (string s in c.Token)
						{
							sb.Append(s);
							sb.Append(",");
						}
						if ( sb.Length > 0 )
						{
							sb.Remove(sb.Length - 1, 1);
						}
						c.Data = tdata("[" + sb.ToString() + "]");
					}
				}
			}
			return tree;
		}

		/// <summary>
		/// 再試行されているノードをTreeデータの末端へ移動
		/// </summary>
		/// <param name="tree">Treeデータ</param>
		/// <returns>Treeデータ</returns>
		public static List<Tree> sortProtestTree(List<Tree> tree)
		{
			// Retried nodes are removed and reinserted as Clone() results; the loop walks
			// backwards and stops before index 0, so the first element is never moved, and
			// Insert(0) keeps the removed ones in list order.
			List<Tree> protestList = new List<Tree>();
			for (int cnt = tree.Count - 1; cnt > 0; cnt--)
			{
				Tree currentTree = tree[cnt];
				if (currentTree.ProtestFlg == true)
				{
					protestList.Insert(0, (Tree)currentTree.Clone());
					tree.RemoveAt(cnt);
				}
			}

			foreach (Tree c in protestList)
			{
				int index = 1;
				int count = 0;
				bool isFind = false;
				var parentToken = new List<string>();
				// The parent path is every token but the last four, e.g. 0,o,1,o,1,e,5 gives
				// 0,o,1.
				for (int i = 0; i < c.Token.Count - 4; i++)
				{
					parentToken.Add(c.Token[i]);
				}
				foreach (Tree t2 in tree)
				{
					count++;
					if (0 == string.Compare(c.RootNodeGUID, t2.RootNodeGUID) && prefixSearchToken(t2.Token, parentToken))
					{
						isFind = true;
						// count is the 1-based position of the last same-group node under that
						// path, so Insert below puts the retried node just after it; without a
						// match it goes to the end.
						index = count;
					}
				}
				if (isFind)
				{
					tree.Insert(index, c);
				}
				else
				{
					tree.Add(c);
				}
			}
			return tree;
		}

		/*
		デバッグ用
		*/
		public static void TreeShow(List<Tree> tree)
		{
			// Shows each node in a message box and writes the same text to the console.
			foreach (Tree t in tree)
			{
				MessageBox.Show("Data\t[" + DataDec( t.Data) + "]," + t.Name + "(" + t.Arg + ")" +
						"\nParent\t" + parshow(t.Parent) +
						"\nFlag\t" + t.Flag +
						"\nChild-----------" +
						"\n" + childshow(t.Child), "debug");
				Console.WriteLine ("Data\t[" + DataDec (t.Data) + "]," + t.Name + "(" + t.Arg + ")" +
						"\nParent\t" + parshow (t.Parent) +
						"\nFlag\t" + t.Flag +
						"\nChild-----------" +
						"\n" + childshow (t.Child));
				Console.WriteLine ("-------------------------------------");
			}
		}

		/// <summary>
		/// Prints the node's Data, name and arguments when par itself has a parent, otherwise
		/// "null".
		/// </summary>
		public static string parshow(Tree par)
		{
			string str = "";
			if (par.Parent != null)
			{
				str = "[" + DataDec( par.Data )+ "]," + par.Name + "(" + par.Arg + ")";
			}
			else
			{
				str = "null";
			}
			return str;
		}

		/// <summary>
		/// One line per child, or "null" when the list is empty.
		/// </summary>
		public static string childshow(List<Tree> next)
		{
			string str = "";
			foreach (Tree t in next)
			{
				str = str + "[" + DataDec( t.Data ) + "]," + t.Name + "(" + t.Arg + ")\n";
			}
			if (str == "")
				str = "null";

			return str;
		}


		/// <summary>
		/// Puts a comma after every character of Data but the last, e.g. "0o1" gives "0,o,1";
		/// "root" gives an empty string.
		/// </summary>
		public static string DataDec(string s)
		{
			var sb = new System.Text.StringBuilder();
			if (s == "root")
			{
				sb.Append("");
			}
			else
			{
				for (int i = 0; i < s.Length; i++)
				{
					sb.Append(s[i] + ",");
				}
				sb.Remove(sb.Length - 1, 1);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Set by CreateTerm(Tree) while it builds the inner term of a negation.
		/// </summary>
		public static bool creatingNegation = false;
	}
}

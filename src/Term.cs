/*
 * Models a term as a name plus arguments that are either strings or nested Term instances, and
 * computes its text form and layout heights. ToString builds the text recursively, and UniqueID
 * appends id and rootNodeGUID to it. GetRow and GetRowHeight walk the argument tree, stopping
 * wherever AttributeClosed is set. GetRowHeight wraps long text with InsertString, which cuts
 * chunks by byte count through LeftB, then counts the inserted line breaks with CountString. Clone
 * deep-copies the argument tree and the token and index lists.
 */
using System;
using System.Collections.Generic;

namespace ElriBex.PrologTracer {
    /// <summary>
    /// 述語を表すクラス
    /// </summary>
    public class Term : ICloneable {
        private string name;
        private List<Object> args = new List<object>();     // 文字列 or 他のTermインスタンス
        private bool fail = false;
        /// <summary>
        /// Defaults to true, so a new Term counts as a single row in GetRow and GetRowHeight until
        /// this is cleared.
        /// </summary>
        private bool attributeClosed = true;
        private string id;
        private List<string> token;
        private bool protestFlg = false;
        private List<int> protestIndex;
        private string rootNodeGUID;       // トレース結果の中で、そのノードが登場したとき、トップノードに付与され GUID は一致する。

        public List<Object> Args {
            get { return args; }
            set { args = value; }
        }
        public string Name {
            get { return name; }
            set { name = value; }
        }
        public bool Fail {
            get { return fail; }
            set { fail = value; }
        }
        public string Id {
            get { return id; }
            set { id = value; }
        }
        public List<string> Token {
            get { return token; }
            set { token = value; }
        }
        public bool ProtestFlg {
            get { return protestFlg; }
            set { protestFlg = value; }
        }
        public List<int> ProtestIndex { 
            get{ return protestIndex; }
            set{ protestIndex = value; }
        }
        /// <summary>
        /// Linear scan of ProtestIndex for an exact match.
        /// </summary>
        public bool isProtestIndex(int i) {
            foreach (int index in protestIndex) {
                if (index == i) {
                    return true;
                }
            }
            return false;
        }
        public string RootNodeGUID {
            get { return rootNodeGUID; }
            set { rootNodeGUID = value; }
        }
        public bool AttributeClosed {
            get { return attributeClosed; }
            set { attributeClosed = value; }
        }

        /// <summary>
        /// ノードを一意に識別する文字列
        /// </summary>
        public string UniqueID {
            get {
                // For example, text "f(a)", id "3" and GUID "g" give "f(a)3:g".
                return this.ToString() + id + ":" + rootNodeGUID;
            }
        }

        /// <summary>
        /// Recurses through ToString on each argument. For example, name "f" with args "a" and g(b)
        /// gives "f(a,g(b))".
        /// </summary>
        public override string ToString() {
            if (args.Count == 0) {
                return name;
            } else {
                System.Text.StringBuilder bld = new System.Text.StringBuilder();
                foreach (object t in this.args) {
                    if (bld.Length > 0) {
                        bld.Append(",");
                    }
                    bld.Append(t.ToString());
                }
                return name + "(" + bld.ToString() + ")";
            }
        }

        /// <summary>
        /// term行数取得
        /// </summary>
        /// <returns></returns>
        public int GetRow() {
            // 括弧なしの場合は、 string -> 1行
            if (args.Count == 0) {
                return 1;
            }
            // ボックスを閉じる指示がある場合は、 string -> 1行
            if (AttributeClosed) {
                return 1;
            }
            // Each string argument adds one row and each nested Term adds its own count. For
            // example, open f("a", open g(b,c)) gives 1 + 2 = 3, or 1 + 1 = 2 if g is closed.
            int iRow = 0;
            foreach (object obj in args) {
                if (obj is string) {
                    iRow++;
                } else {
                    iRow = iRow + ((Term)obj).GetRow();
                }
            }

            return iRow;
        }
        /// <summary>
        /// Termの行数表示
        /// </summary>
        /// <param name="linebreak"></param>
        /// <returns></returns>
        public int GetRowHeight(int linebreak) {
            if (args.Count == 0) {
                return 1;
            }
            // ボックスを閉じる指示がある場合は、 string -> 1行
            if (AttributeClosed) {
                return 1;
            }
            int iRow = 0;
            foreach (object obj in args) {
                if (obj is string) {
                    // Extra rows equal the line breaks InsertString adds. With linebreak 5, a
                    // 12-character ASCII string splits after 10 bytes into two chunks, so i = 1
                    // and it takes 2 rows.
                    int i = 0;
                    if (obj.ToString().Length > linebreak) {
                        i = CountString(InsertString(obj.ToString(), Environment.NewLine, linebreak), Environment.NewLine);
                    }
                    iRow = iRow + i + 1;
                } else {
                    // A nested Term takes whichever is taller: its wrapped name or its own
                    // argument height.
                    int nameRows = CountString(InsertString(((Term)obj).Name, Environment.NewLine, linebreak), Environment.NewLine) + 1;
                    int argRows = ((Term)obj).GetRowHeight(linebreak);
                    if (nameRows < argRows) {
                        iRow += argRows;
                    } else {
                        iRow += nameRows;
                    }
                }
            }

            return iRow;
        }

        public string InsertString(string str, string value, int n) {
            System.Text.StringBuilder strResult = new System.Text.StringBuilder();
            // 最大文字数よりも入力文字数が大きい限りループ
            string strTemp = str;
            while (strTemp.Length != 0) {
                // 文字を最大文字数で切り取る
                // 2バイト文字だったらその文字が見切れる可能性を解消するため、文字単位で切り取る
                string strLeftB = LeftB(System.Text.Encoding.GetEncoding(932), strTemp, n * 2);
                // 切り取った文字列を格納
                strResult.Append(strLeftB);

                // 指定した文字を挿入
                strResult.Append(value);
                strTemp = strTemp.Remove(0, strLeftB.Length);
            }

            // 末尾に挿入した文字列がある場合は除去
            if (strResult.ToString().EndsWith(value)) {
                strResult.Remove(strResult.ToString().Length - value.Length, value.Length);
            }

            return strResult.ToString();
        }

        // 指定したバイト数分の文字を切り出す(ただしEncodingに依存)
        public string LeftB(System.Text.Encoding encoding, string s, int maxByteCount) {
            // If the whole string fits within maxByteCount bytes, it is returned unchanged.
            byte[] bytes = encoding.GetBytes(s);
            if (bytes.Length <= maxByteCount) {
                return s;
            }
            // Decoding the first maxByteCount bytes can still count a split character as one char.
            // The loop below therefore trims characters until the encoded length fits.
            string left = s.Substring(0, encoding.GetString(bytes, 0, maxByteCount).Length);
            for (; encoding.GetByteCount(left) > maxByteCount; 
                   left = left.Substring(0, left.Length-1)) {
                // NOP
            }
            return left;
        }
        public int CountString(string s1, string s2) {
            if (s2.Length <= 0) {
                return s1.Length;
            }
            // Counts occurrences from the length removed by Replace. For example, "a\r\nb\r\nc"
            // with "\r\n" gives (7 - 3) / 2 = 2.
            return (s1.Length - s1.Replace(s2, "").Length) / s2.Length;
        }

        public virtual object Clone() {
            Term tm = new Term();
            tm.name = this.name;
            foreach (object obj in this.args) {
                if (obj is string) {
                    tm.args.Add(((string)obj).Clone());
                } else {
                    // Nested Terms are cloned recursively, so the copy's argument tree shares no
                    // Term with this one.
                    tm.args.Add(((Term)obj).Clone());
                }
            }
            tm.fail = this.fail;
            tm.id = this.id;
            // A null token list stays null in the copy rather than becoming an empty list. The
            // same holds for protestIndex.
            if (this.token != null) {
                List<string> ls = new List<string>();
                foreach (string s in this.token) {
                    ls.Add(s);
                }
                tm.token = ls;
            }
            tm.protestFlg = this.protestFlg;
            if (this.protestIndex != null) {
                List<int> ins = new List<int>();
                foreach (int i in this.protestIndex) {
                    ins.Add(i);
                }
                tm.protestIndex = ins;
            }
            tm.rootNodeGUID = this.rootNodeGUID;
            tm.attributeClosed = this.attributeClosed;

            return tm;
        }
    }
}

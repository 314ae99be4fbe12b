/*
 * Holds the extra information attached to a tree built from a Prolog file. It stores a data
 * string, the GUID of the region's root node, and three flags for the negation, AND and protest
 * connectors of the concept structure. All values are plain get/set fields with no checks. The
 * constructor starts them as empty strings and false.
 */
namespace ElriBex.PrologTracer
{
    //PrologファイルからTreeを生成した際に、
    //概念構造表現を補足する情報を持つ。
    public class PrologData
    {
        private string data;
        private string rootNodeGUID;
        private bool isNegative;
        private bool isAnd;
        private bool isProtest;

        /// <summary>
        /// Gives empty strings instead of null, so the strings can be concatenated or compared
        /// without null checks.
        /// </summary>
        public PrologData()
        {
            data = "";
            rootNodeGUID = "";
            isNegative = false;
            isAnd = false;
            isProtest = false;
        }

        /// <summary>
        /// Free text with no format enforced here. Any value, including null, is stored as given.
        /// </summary>
        public string Data
        {
            get { return data; }
            set { data = value; }
        }

        /// <summary>
        /// Prologデータの領域のrootNode(主語部分)をGUIDで表現。
        /// </summary>
        /// <remarks>
        /// プロローグファイル形式は「入れ子構造」となっており論理和の場合でもそれを表現できないため、
        /// rootNodeだけでなく、そのrootNodeを表現するスクリプトを抽出し、スクリプトの集合＝領域で「論理和」を表現することにする。
        /// </remarks>
        public string RootNodeGUID
        {
            get { return rootNodeGUID; }
            set { rootNodeGUID = value; }
        }

        /// <summary>
        /// 概念構造表現の否定コネクタ（不定度，MOD，価値の正負，％）を表現。
        /// </summary>
        public bool IsNegative
        {
            get { return isNegative; }
            set { isNegative = value; }
        }

        /// <summary>
        /// 概念構造表現のANDコネクタ（IC/OC関係，主従関係，動態的関係(陰，陽)）を表現。
        /// </summary>
        public bool IsAnd
        {
            get { return isAnd; }
            set { isAnd = value; }
        }

        /// <summary>
        /// 概念構造表現の否定コネクタ（否定）以外のNEGATORを表現。
        /// </summary>
        public bool IsProtest
        {
            get { return isProtest; }
            set { isProtest = value; }
        }
    }
}

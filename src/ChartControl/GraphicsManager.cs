using System.Drawing;

namespace ElriBex.ChartControl
{
    /// <summary>
    /// チャートを描画する先の Graphics を保持します。
    /// </summary>
    public class GraphicsManager
    {
        // 描画先（描画中以外は null）
        public Graphics g;

        /// <summary>
        /// 描画先があるかどうか
        /// </summary>
        public bool IsDraw()
        {
            return g != null;
        }
    }
}

/*
 * Defines resize-edge flags for Node, where BOTTOM_RIGHT is RIGHT | BOTTOM, and GRIP, the distance
 * from an edge that still counts as on it.
 */
namespace ElriBex.ChartControl.Edges
{
    /// <summary>
    /// ノードのリサイズ可能な辺を表す定数です。0 はリサイズ領域外です。
    /// </summary>
    public static class NodeEdge
    {
        public const int NONE = 0;
        public const int RIGHT = 1;
        public const int BOTTOM = 2;
        public const int BOTTOM_RIGHT = 3;

        // リサイズ領域とみなす辺からの距離
        public const int GRIP = 3;
    }
}

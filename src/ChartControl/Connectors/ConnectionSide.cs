/*
 * Names the four sides of a node that a connector end attaches to; each upper-case name shares its
 * value (0 to 3) with its capitalized twin.
 */
namespace ElriBex.ChartControl.Connectors
{
    /// <summary>
    /// 接続線がノードのどの辺に接続しているかを表します。
    /// 大文字と先頭大文字の綴りは同じ値です。
    /// </summary>
    public enum ConnectionSide
    {
        TOP = 0,
        BOTTOM = 1,
        LEFT = 2,
        RIGHT = 3,
        Top = TOP,
        Bottom = BOTTOM,
        Left = LEFT,
        Right = RIGHT
    }
}

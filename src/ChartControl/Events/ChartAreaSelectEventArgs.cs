/*
 * Carries the rectangle of an area-selection event. Rectangle is a struct, so later changes to the
 * caller's rectangle do not reach Area.
 */
using System;
using System.Drawing;

namespace ElriBex.ChartControl.Events
{
    /// <summary>
    /// 領域選択イベント引数
    /// </summary>
    public class ChartAreaSelectEventArgs : EventArgs
    {
        private Rectangle area;

        public Rectangle Area
        {
            get { return area; }
        }
        public ChartAreaSelectEventArgs(Rectangle area)
        {
            this.area = area;
        }
    }
}

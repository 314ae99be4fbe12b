/*
 * Keeps a chart's connectors in an ArrayList and adds hit testing, selection clearing and a
 * one-item drag list. ContainsList finds the closest connector within NEAR_DISTANCE of a point;
 * ContainsDragList stores that hit in dragList, and EndDragList empties it again. Only Remove is
 * overridden, so DeleteConnector fires for Remove but not for RemoveAt, Clear or the other
 * ArrayList removals.
 */
using System.Collections;
using System.Drawing;
using ElriBex.ChartControl.Events;

namespace ElriBex.ChartControl.Connectors
{
    /// <summary>
    /// チャートの接続線のリストです。選択とドラッグを管理し、削除を通知します。
    /// </summary>
    public class ConnectorCollection : ArrayList
    {
        // 接続線上とみなす点からの距離
        public const float NEAR_DISTANCE = 5f;

        // ドラッグ中の接続線
        private ArrayList dragList = new ArrayList();

        /// <summary>
        /// 接続線が削除された時に発生します。
        /// </summary>
        public event DeleteConnectorEventHandler DeleteConnector;

        public override void Remove(object obj)
        {
            // Absent or null items return without an event. The event also requires a Connector,
            // so removing an item of another type raises nothing.
            if (!Contains(obj))
            {
                return;
            }
            base.Remove(obj);
            if (DeleteConnector != null && obj is Connector)
            {
                DeleteConnector(this, new DeleteConnectorEventArgs((Connector)obj));
            }
        }

        public void AllClearSelectConnector()
        {
            // Each item is cast to Connector, so a stored item of another type throws here and in
            // the other loops.
            foreach (Connector con in this)
            {
                con.Selected = false;
            }
        }

        /// <summary>
        /// 点に最も近い接続線（一定距離以内）を返します。
        /// </summary>
        public Connector ContainsList(Point pt)
        {
            Connector found = null;
            float min = NEAR_DISTANCE;
            foreach (Connector con in this)
            {
                float dist = con.distFromPoint(pt);
                // <= accepts exactly NEAR_DISTANCE and lets the later connector win a tie:
                // distances 3, 5 and 3 pick the third item. The distance is in the same units as
                // the connect points.
                if (dist <= min)
                {
                    min = dist;
                    found = con;
                }
            }
            return found;
        }

        /// <summary>
        /// 点の近くにある接続線のドラッグを開始し、その数を返します。
        /// </summary>
        public int ContainsDragList(Point pt)
        {
            // Clearing first means at most one connector is held, so the result is 0 or 1.
            dragList.Clear();
            Connector con = ContainsList(pt);
            if (con != null)
            {
                dragList.Add(con);
            }
            return dragList.Count;
        }

        /// <summary>
        /// ドラッグを終了し、ドラッグしていた接続線の数を返します。
        /// </summary>
        public int EndDragList()
        {
            int count = dragList.Count;
            dragList.Clear();
            return count;
        }

        public void DrawList(Graphics g)
        {
            foreach (Connector con in this)
            {
                con.Draw(g);
            }
        }
    }
}

/*
 * Routes, draws and hit-tests an orthogonal line between two class nodes, choosing one of ten
 * route shapes from the pair of node sides its ends sit on. initConnectSide works out each end's
 * side and 25-pixel slot from a point on a node edge, and initConnectPoint turns side and slot
 * back into end points. Draw, distFromPoint and Center each rebuild the same bend points on their
 * own, so the draw, dist and center families must stay in step. Reading Center also records in
 * Direction whether the chosen centre segment is vertical or horizontal, and the name-label
 * methods read that value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using ElriBex.ChartControl.Connectors;
using ElriBex.ChartControl.Nodes;
using ElriBex.UMLClassEditor.ClassNodes;

namespace ElriBex.UMLClassEditor.ClassConnectors
{
    /// <summary>
    /// No bend point is stored: every draw, hit test and Center read recomputes the route from the
    /// nodes' current bounds, the two sides, the two slots, ConnectType and Shift. The only route
    /// state kept between calls is the end points in the base properties and the last Direction.
    /// </summary>
    public class ClassConnector : UMLConnector
    {
        #region メンバ変数

        //方向を取得
        private int direction;
        public int Direction
        {
            // Read-only to callers; the value changes only as a side effect of reading Center.
            get { return direction; }
        }

        //方向を設定
        private void setDirection(Point p1, Point p2)
        {
            // Classifies the segment between two consecutive bend points. Equal X means a vertical
            // run and equal Y a horizontal one; a zero-length segment passes the X test first and
            // counts as VERTICAL. A pair with neither coordinate shared throws, which aborts the
            // Center read that called it.
            if (p1.X == p2.X)
            {
                direction = (int)DirectionConst.VERTICAL;
            }
            else if (p1.Y == p2.Y)
            {
                direction = (int)DirectionConst.SIDEWAY;
            }
            else
            {
                throw new Exception("方向がわかりません。");
            }
        }

        //方向を表す定数
        public enum DirectionConst
        {
            /// <summary>
            /// VERTICAL marks a centre segment that runs up and down (shared X) and SIDEWAY one
            /// that runs left to right (shared Y). Starting at 1 keeps the field's initial 0
            /// distinct from both.
            /// </summary>
            VERTICAL = 1, SIDEWAY = 2
        }

        //接続点位置
        private ConnectionSide fromSide;
        /// <summary>
        /// A plain field overrides the base property. initConnectSide sets it by testing which edge
        /// of From the start point lies on, and every draw, dist and center dispatcher branches on
        /// it.
        /// </summary>
        public override ConnectionSide ConnectFromSide
        {
            get { return fromSide; }
            set { fromSide = value; }
        }
        private ConnectionSide toSide;
        /// <summary>
        /// Set by initConnectSide from the edge of To that the end point touches, with To's edges
        /// widened by 30 pixels for aggregations.
        /// </summary>
        public override ConnectionSide ConnectToSide
        {
            get { return toSide; }
            set { toSide = value; }
        }

        //自分からどっち方向に出るのか
        private ConnectionRange fromConnectionRange;

        /// <summary>
        /// Slot index along From's connected side, stored as ClassNode.getConnectionRange's result
        /// plus one. initConnectPoint multiplies it by 25 pixels from From's Location, so slot 1
        /// puts the end 25 pixels in and slot 2 puts it 50 pixels in.
        /// </summary>
        public ConnectionRange ConnectFromRange
        {
            get { return fromConnectionRange; }
            set { fromConnectionRange = value; }
        }

        //相手からどっち方向に出るのか
        private ConnectionRange toConnectionRange;

        #region 多項関連係

        /// <summary>
        /// Same slot rule for To. initConnectSide computes it from the point on To's real edge,
        /// with any aggregation offset taken off first, so the slot counts along the edge and not
        /// along the widened outline.
        /// </summary>
        public ConnectionRange ConnectToRange
        {
            get { return toConnectionRange; }
            set { toConnectionRange = value; }
        }

        //接続先の中心位置
        public Point Center
        {
            // Not a stored value. Each read reruns initConnectPoint and the centre routine for the
            // side pair, which overwrites Direction, so two reads cost two full route
            // computations.
            get { return getCenterPoint(); }
        }

        //接続先の接続数のカウント
        private int connectedCount;
        /// <summary>
        /// Read only by Draw: a value of 1 or more, together with HasNAry, makes it paint the
        /// diamond at Center.
        /// </summary>
        public int ConnectedCount
        {
            get { return connectedCount; }
            set { connectedCount = value; }
        }
        #endregion
        #endregion
        //拡張表現
        private Expressiveness expressiveness;
        /// <summary>
        /// Treated as a set of flags. drawGeneralization tests the Complete and Disjoint bits
        /// separately, so both can appear in one brace group.
        /// </summary>
        public Expressiveness Expressiveness
        {
            get { return expressiveness; }
            set { expressiveness = value; }
        }
        //Disjointのエラー判定
        private bool disjointError;
        //Completeのエラー判定
        private bool completeError;

        //多項関連を持つかどうか
        private bool hasNAry;
        /// <summary>
        /// Gates the n-ary diamond together with ConnectedCount; if either condition fails, no
        /// diamond is drawn.
        /// </summary>
        public bool HasNAry
        {
            get { return hasNAry; }
            set { hasNAry = value; }
        }

        //破線で描画するかどうか
        private bool negative;
        /// <summary>
        /// When true only the route lines are dashed. Draw resets its pen to solid before the
        /// diamond, and the triangle and aggregation diamond are drawn with new pens of their own.
        /// </summary>
        public bool Negative
        {
            get { return negative; }
            set { negative = value; }
        }

        //線のずらし幅
        private int shift;
        /// <summary>
        /// Pixel offset added to the vertical run of the three-segment LEFT-to-RIGHT route, the one
        /// used when the LEFT-side end lies to the right of the RIGHT-side end. drawLeftToRight,
        /// distLeftToRight and centerLeftToRight all add it, so hits and the centre follow the
        /// moved line; the other route shapes do not read it.
        /// </summary>
        public int Shift
        {
            get { return shift; }
            set { shift = value; }
        }

        /// <summary>
        /// Two flags for the From end, filled by SetMultiplicityError: slot 0 when isfirst is true,
        /// slot 1 otherwise. The array on the next line holds the same pair for the To end.
        /// </summary>
        bool[] fromMultiplicityError = new bool[2];
        bool[] toMultiplicityError = new bool[2];

        /// <summary>
        /// Leaves nodes, sides and slots for the caller to set. Draw, distFromPoint and Center all
        /// read From, To and both sides, so those must be assigned first.
        /// </summary>
        public ClassConnector()
            : base()
        {
        }

        /// <summary>
        /// Passes the nodes to the base constructor but works out no sides, so the ends still need
        /// points and initConnectSide, or explicit sides and ranges, before drawing.
        /// </summary>
        public ClassConnector(ClassNode from, ClassNode to) : base(from, to)
        {

        }

        /// <summary>
        /// The points must already lie exactly on an edge of each node. For the To end of a
        /// connector whose ConnectType is already Aggregation, the point must lie 30 pixels outside
        /// To's edge instead. Otherwise initConnectSide throws.
        /// </summary>
        public ClassConnector(ClassNode from, ClassNode to, Point fromPoint,Point toPoint)
            : this(from,to)
        {
            // The points are written before initConnectSide because it classifies them against the
            // node edges.
            ConnectFromPoint = fromPoint;
            ConnectToPoint = toPoint;
            // initConnectSide has to run before initConnectPoint, which reads the sides and slots
            // it sets. initConnectPoint then rebuilds both points from side and slot, so the given
            // points only decide which side and slot each end gets.
            initConnectSide();
            initConnectPoint();
        }

        /// <summary>
        /// 多項関連関連のエラーの設定。
        /// </summary>
        /// <param name="isfrom"></param>
        /// <param name="isfirst"></param>
        /// <param name="v"></param>
        public void SetMultiplicityError(bool isfrom, bool isfirst, bool v)
        {
            // isfrom picks the From or To pair and isfirst picks slot 0 or 1, so the four
            // combinations address four different cells. v replaces whatever that cell held.
            if (isfrom)
            {
                if (isfirst)
                {
                    fromMultiplicityError[0] = v;
                }
                else
                {
                    fromMultiplicityError[1] = v;
                }
            }
            else
            {
                if (isfirst)
                {
                    toMultiplicityError[0] = v;
                }
                else
                {
                    toMultiplicityError[1] = v;
                }
            }
        }

        /// <summary>
        /// Disjointエラーの設定。
        /// </summary>
        /// <param name="v"></param>
        public void SetDisjointError(bool v)
        {
            this.disjointError = v;
        }

        /// <summary>
        /// Completeのエラーの設定。
        /// </summary>
        /// <param name="v"></param>
        public void SetCompleteError(bool v)
        {
            this.completeError = v;
        }

        /// <summary>
        /// Paints in three layers: the route for the current side pair, the optional n-ary diamond,
        /// then the end decoration and labels chosen by ConnectType. Later layers go over earlier
        /// ones, which is why the white-filled shapes can hide the route line under them.
        /// </summary>
        public override void Draw(Graphics g)
        {
            // Rebuilding the end points first makes a moved or resized node show up on the next
            // paint. Every routing method below reads ConnectFromPoint and ConnectToPoint as set
            // here.
            initConnectPoint();

            Pen pen = null;
            // This pen serves the route and the diamond and is disposed before the end decoration,
            // which creates its own pens.
            pen = new Pen(ConnectorColor, LineWidth);

            if (negative)
                pen.DashStyle = DashStyle.Dash;

            // Each unordered pair of sides has one routing method, so mirrored pairs such as
            // BOTTOM-to-TOP and TOP-to-BOTTOM share drawTopToBottom, which works out for itself
            // which end carries which side. A side value outside these cases draws no route, but
            // the diamond and decoration steps still run.
            switch (ConnectFromSide)
            {
                case ConnectionSide.TOP:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            this.drawTopToTop(g, pen);
                            break;
                        case ConnectionSide.BOTTOM:
                            this.drawTopToBottom(g, pen);
                            break;
                        case ConnectionSide.LEFT:
                            this.drawTopToLeft(g, pen);
                            break;
                        case ConnectionSide.RIGHT:
                            this.drawTopToRight(g, pen);
                            break;
                    }
                    break;
                case ConnectionSide.BOTTOM:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            this.drawTopToBottom(g, pen);
                            break;
                        case ConnectionSide.BOTTOM:
                            this.drawBottomToBottom(g, pen);
                            break;
                        case ConnectionSide.LEFT:
                            this.drawLeftToBottom(g, pen);
                            break;
                        case ConnectionSide.RIGHT:
                            this.drawBottomToRight(g, pen);
                            break;
                    }
                    break;
                case ConnectionSide.LEFT:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            this.drawTopToLeft(g, pen);
                            break;
                        case ConnectionSide.BOTTOM:
                            this.drawLeftToBottom(g, pen);
                            break;
                        case ConnectionSide.LEFT:
                            this.drawLeftToLeft(g, pen);
                            break;
                        case ConnectionSide.RIGHT:
                            this.drawLeftToRight(g, pen);
                            break;
                    }
                    break;
                case ConnectionSide.RIGHT:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            this.drawTopToRight(g, pen);
                            break;
                        case ConnectionSide.BOTTOM:
                            this.drawBottomToRight(g, pen);
                            break;
                        case ConnectionSide.LEFT:
                            this.drawLeftToRight(g, pen);
                            break;
                        case ConnectionSide.RIGHT:
                            this.drawRightToRight(g, pen);
                            break;
                    }
                    break;
            }

            // Reset so the diamond outline is solid even when Negative dashed the route.
            pen.DashStyle = DashStyle.Solid;

            //ひし形
            if (connectedCount >= 1 && hasNAry == true)
            {
                // The n-ary marker is a 20 by 20 rhombus centred on Center. With Center at
                // (200,100) its corners are (200,90), (210,100), (200,110) and (190,100). Reading
                // Center here reruns initConnectPoint and updates Direction, which
                // drawConnectorName later reads.
                GraphicsPath path;
                Point cpPoint;
                path = new GraphicsPath();
                path.StartFigure();
                cpPoint = Center;
                path.AddLine(cpPoint.X, cpPoint.Y - 10, cpPoint.X + 10, cpPoint.Y);
                path.AddLine(cpPoint.X + 10, cpPoint.Y, cpPoint.X, cpPoint.Y + 10);
                path.AddLine(cpPoint.X, cpPoint.Y + 10, cpPoint.X - 10, cpPoint.Y);
                path.AddLine(cpPoint.X - 10, cpPoint.Y, cpPoint.X, cpPoint.Y - 10);
                // The white fill covers the route segment passing through the centre before the
                // outline goes on top.
                g.FillPath(Brushes.White, path);
                g.DrawPath(pen, path);
                path.Dispose();
            }
            pen.Dispose();

            // Generalization gets the hollow triangle and constraint text but no multiplicity
            // labels. Aggregation gets its diamond and then labels, and every other type gets only
            // labels.
            switch (ConnectType)
            {
                case ConnectionType.Generalization:
                    this.drawGeneralization(g);
                    break;
                case ConnectionType.Aggregation:
                    this.drawAggregation(g);
                    this.drawMultiplicity(g);
                    break;
                default:
                    this.drawMultiplicity(g);
                    break;
            }
        }
        /// <summary>
        /// Draws the hollow triangle whose tip touches To. When Complete or Disjoint is set, it
        /// also draws the constraint text in braces next to the triangle. The brace string built
        /// first only decides whether any text is drawn and how far left it starts; the visible
        /// text is drawn piece by piece.
        /// </summary>
        public void drawGeneralization(Graphics g)
        {
            Point completeDisjointPoint;
            // The string starts with "{ ", so a keyword found in it has index 2 or more, and the >
            // 0 tests below therefore mean "present".
            string expressions = "{ ";
            // With both flags the result is "{ Complete , Disjoint }"; with only Disjoint it is "{
            // Disjoint }", because the comma is added only after Complete.
            if ((Expressiveness & Expressiveness.Complete) == Expressiveness.Complete)
                expressions += "Complete ";
            if ((Expressiveness & Expressiveness.Disjoint) == Expressiveness.Disjoint)
            {
                if (expressions.IndexOf("Complete") > 0)
                {
                    expressions += ", Disjoint ";
                }
                else
                {
                    expressions += "Disjoint ";
                }
            }
            expressions += "}";

            // Text offset of about 5 pixels per character plus two. With both flags the string has
            // 23 characters, cnt is 25, and the text starts 125 pixels left of the tip for TOP,
            // BOTTOM and LEFT ends. RIGHT ends place it 10 pixels to the right of the tip instead.
            int cnt = expressions.Length + 2;

            GraphicsPath path = new GraphicsPath();

            //汎化の描画
            path.StartFigure();
            // The tip sits on ConnectToPoint and the 20-pixel base lies 10 pixels outward from
            // To's side. For TOP the base runs from (X-10,Y-10) to (X+10,Y-10); for LEFT it runs
            // from (X-10,Y+10) to (X-10,Y-10). A side outside the four values throws before
            // anything is drawn.
            switch (ConnectToSide)
            {
                case ConnectionSide.TOP:
                    path.AddLine(ConnectToPoint.X, ConnectToPoint.Y, ConnectToPoint.X - 10, ConnectToPoint.Y - 10);
                    path.AddLine(ConnectToPoint.X - 10, ConnectToPoint.Y - 10, ConnectToPoint.X + 10, ConnectToPoint.Y - 10);
                    path.AddLine(ConnectToPoint.X, ConnectToPoint.Y, ConnectToPoint.X + 10, ConnectToPoint.Y - 10);

                    // The text anchor is the top-left of the text, 18 pixels above the tip,
                    // because StringFormat Near alignment is used below.
                    completeDisjointPoint = new Point(ConnectToPoint.X - cnt * 5, ConnectToPoint.Y - 18);
                    break;
                case ConnectionSide.BOTTOM:
                    path.AddLine(ConnectToPoint.X, ConnectToPoint.Y, ConnectToPoint.X - 10, ConnectToPoint.Y + 10);
                    path.AddLine(ConnectToPoint.X - 10, ConnectToPoint.Y + 10, ConnectToPoint.X + 10, ConnectToPoint.Y + 10);
                    path.AddLine(ConnectToPoint.X, ConnectToPoint.Y, ConnectToPoint.X + 10, ConnectToPoint.Y + 10);

                    completeDisjointPoint = new Point(ConnectToPoint.X - cnt * 5, ConnectToPoint.Y + 5);
                    break;

                case ConnectionSide.LEFT:
                    path.AddLine(ConnectToPoint.X, ConnectToPoint.Y, ConnectToPoint.X - 10, ConnectToPoint.Y + 10);
                    path.AddLine(ConnectToPoint.X - 10, ConnectToPoint.Y + 10, ConnectToPoint.X - 10, ConnectToPoint.Y - 10);
                    path.AddLine(ConnectToPoint.X, ConnectToPoint.Y, ConnectToPoint.X - 10, ConnectToPoint.Y - 10);

                    completeDisjointPoint = new Point(ConnectToPoint.X - cnt * 5, ConnectToPoint.Y - 15);
                    break;
                case ConnectionSide.RIGHT:
                    path.AddLine(ConnectToPoint.X, ConnectToPoint.Y, ConnectToPoint.X + 10, ConnectToPoint.Y + 10);
                    path.AddLine(ConnectToPoint.X + 10, ConnectToPoint.Y + 10, ConnectToPoint.X + 10, ConnectToPoint.Y - 10);
                    path.AddLine(ConnectToPoint.X, ConnectToPoint.Y, ConnectToPoint.X + 10, ConnectToPoint.Y - 10);

                    // RIGHT ends skip the width estimate and anchor the text just right of the
                    // tip, since the text grows away from the node on that side.
                    completeDisjointPoint = new Point(ConnectToPoint.X + 10, ConnectToPoint.Y - 15);
                    break;
                default:
                    throw new Exception("接続点が不正です。");

            }

            Pen pen = null;
            pen = new Pen(ConnectorColor, LineWidth);
            // Filling white first hides the part of the route that runs into the tip, so the
            // triangle reads as hollow.
            g.FillPath(Brushes.White, path);//内側を白く塗りつぶす
            g.DrawPath(pen, path);
            pen.Dispose();
            path.Dispose();

            //拡張表現の描画
            if (expressions.IndexOf("Complete") > 0 || expressions.IndexOf("Disjoint") > 0)
            {
                // The pieces advance by fixed steps rather than measured widths: 5 after the
                // opening brace, 40 after Complete, 10 after the comma and 40 after Disjoint. The
                // spacing therefore does not follow the font size.
                StringFormat format;   //書式
                format = new StringFormat();
                format.LineAlignment = StringAlignment.Near;
                format.Alignment = StringAlignment.Near;
                // Colour and font come from the To node, the one the triangle points at.
                SolidBrush brush = new SolidBrush(To.ForeColor);
                g.DrawString("{", To.DrawFont, brush, completeDisjointPoint, format);
                // The anchor is a local copy of the Point struct, so advancing it here moves only
                // the text layout.
                completeDisjointPoint.X += 5;
                if ((Expressiveness & Expressiveness.Complete) == Expressiveness.Complete)
                {
                    g.DrawString("Complete", To.DrawFont, brush, completeDisjointPoint, format);
                    completeDisjointPoint.X += 40;
                    if ((Expressiveness & Expressiveness.Disjoint) == Expressiveness.Disjoint)
                    {
                        g.DrawString(" , ", To.DrawFont, brush, completeDisjointPoint, format);
                        completeDisjointPoint.X += 10;
                    }
                }
                if ((Expressiveness & Expressiveness.Disjoint) == Expressiveness.Disjoint)
                {//Disjointだったら
                    g.DrawString("Disjoint", To.DrawFont, brush, completeDisjointPoint, format);
                    completeDisjointPoint.X += 40;
                }
                g.DrawString("}", To.DrawFont, brush, completeDisjointPoint, format);
                brush.Dispose();
                format.Dispose();
            }
        }

        /// <summary>
        /// Draws a white-filled diamond 30 pixels long and 20 wide. For aggregations,
        /// initConnectPoint has already moved ConnectToPoint 30 pixels out from To's edge, so the
        /// diamond runs from that point back to the edge. For TOP it spans Y to Y+30 and ends on
        /// To.Top. A side outside the four values throws.
        /// </summary>
        private void drawAggregation(Graphics g)
        {
            GraphicsPath path = new GraphicsPath();
            path.StartFigure();
            // Each case starts at the outer tip and walks the four corners back to it, heading
            // toward To: downward for TOP, upward for BOTTOM, rightward for LEFT and leftward for
            // RIGHT.
            Point aggregationPoint = ConnectToPoint;
            switch (ConnectToSide)
            {
                case ConnectionSide.TOP:
                    path.AddLine(aggregationPoint.X, aggregationPoint.Y, aggregationPoint.X + 10, aggregationPoint.Y + 15);
                    path.AddLine(aggregationPoint.X + 10, aggregationPoint.Y + 15, aggregationPoint.X, aggregationPoint.Y + 30);
                    path.AddLine(aggregationPoint.X, aggregationPoint.Y + 30, aggregationPoint.X - 10, aggregationPoint.Y + 15);
                    path.AddLine(aggregationPoint.X - 10, aggregationPoint.Y + 15, aggregationPoint.X, aggregationPoint.Y);
                    break;
                case ConnectionSide.BOTTOM:
                    path.AddLine(aggregationPoint.X, aggregationPoint.Y, aggregationPoint.X - 10, aggregationPoint.Y - 15);
                    path.AddLine(aggregationPoint.X - 10, aggregationPoint.Y - 15, aggregationPoint.X, aggregationPoint.Y - 30);
                    path.AddLine(aggregationPoint.X, aggregationPoint.Y - 30, aggregationPoint.X + 10, aggregationPoint.Y - 15);
                    path.AddLine(aggregationPoint.X + 10, aggregationPoint.Y - 15, aggregationPoint.X, aggregationPoint.Y);
                    break;

                case ConnectionSide.LEFT:
                    path.AddLine(aggregationPoint.X, aggregationPoint.Y, aggregationPoint.X + 15, aggregationPoint.Y - 10);
                    path.AddLine(aggregationPoint.X + 15, aggregationPoint.Y - 10, aggregationPoint.X + 30, aggregationPoint.Y);
                    path.AddLine(aggregationPoint.X + 30, aggregationPoint.Y, aggregationPoint.X + 15, aggregationPoint.Y + 10);
                    path.AddLine(aggregationPoint.X + 15, aggregationPoint.Y + 10, aggregationPoint.X, aggregationPoint.Y);
                    break;
                case ConnectionSide.RIGHT:
                    path.AddLine(aggregationPoint.X, aggregationPoint.Y, aggregationPoint.X - 15, aggregationPoint.Y + 10);
                    path.AddLine(aggregationPoint.X - 15, aggregationPoint.Y + 10, aggregationPoint.X - 30, aggregationPoint.Y);
                    path.AddLine(aggregationPoint.X - 30, aggregationPoint.Y, aggregationPoint.X - 15, aggregationPoint.Y - 10);
                    path.AddLine(aggregationPoint.X - 15, aggregationPoint.Y - 10, aggregationPoint.X, aggregationPoint.Y);
                    break;

                default:
                    throw new Exception("接続点が不正です。");

            }

            Pen pen = null;
            pen = new Pen(ConnectorColor, LineWidth);
            // The white fill hides the route's final segment, which ends at the outer tip,
            // wherever it would cross the diamond.
            g.FillPath(Brushes.White, path);//内側を白く塗りつぶす
            g.DrawPath(pen, path);
            pen.Dispose();
            path.Dispose();
        }

        /// <summary>
        /// Places a multiplicity label and a role label beside each end, positioned by the side
        /// that end leaves from. Text widths are estimated at 5 pixels per character plus two
        /// characters of margin. "0..*" gives count 6, so on a TOP end the label starts 30 pixels
        /// left of the point and 18 above it, with the role 10 pixels to its right. A side outside
        /// the four values throws InvalidOperationException.
        /// </summary>
        private void drawMultiplicity(Graphics g)
        {
            StringFormat format;   //書式
            string[] attrArr;       //属性値を分割した配列

            int count;          //文字数
            Point fromAttr;         //前側
            Point fromRoleP;
            Point toAttr;         //後側
            Point toRoleP;

            switch (this.ConnectFromSide)//前ノードの位置
            {
                case ConnectionSide.TOP:
                    // TOP and BOTTOM ends put the multiplicity left of the line and the role right
                    // of it, 18 pixels above the point for TOP and 5 below it for BOTTOM.
                    count = this.FromAttributeList.Length + 2;
                    fromAttr = new Point(base.ConnectFromPoint.X - count * 5, base.ConnectFromPoint.Y - 18);
                    fromRoleP = new Point(base.ConnectFromPoint.X + 10, base.ConnectFromPoint.Y - 18);
                    break;
                case ConnectionSide.BOTTOM:
                    count = this.FromAttributeList.Length + 2;
                    fromAttr = new Point(base.ConnectFromPoint.X - count * 5, base.ConnectFromPoint.Y + 5);
                    fromRoleP = new Point(base.ConnectFromPoint.X + 10, base.ConnectFromPoint.Y + 5);
                    break;
                case ConnectionSide.LEFT:
                    count = this.FromAttributeList.Length + 2;
                    fromAttr = new Point(base.ConnectFromPoint.X - count * 5, base.ConnectFromPoint.Y - 15);
                    // LEFT ends place the role 3 pixels below the line and shift it left by the
                    // role's own estimated width, so both labels sit outside the left edge.
                    count = this.FromRole.Length + 2;
                    fromRoleP = new Point(base.ConnectFromPoint.X - count * 5, base.ConnectFromPoint.Y + 3);
                    break;
                case ConnectionSide.RIGHT:
                    // RIGHT ends need no width estimate: the labels start 8 pixels right of the
                    // point, with the multiplicity above the line and the role below it.
                    fromAttr = new Point(base.ConnectFromPoint.X + 8, base.ConnectFromPoint.Y - 15);
                    fromRoleP = new Point(base.ConnectFromPoint.X + 8, base.ConnectFromPoint.Y + 3);
                    break;
                default:
                    throw new InvalidOperationException("接続辺が判定できません。");
            }

            // The To end follows the same layout rules, with 10-pixel offsets on a RIGHT side. For
            // aggregations ConnectToPoint is the diamond's outer tip, so these labels sit beyond
            // the diamond.
            switch (this.ConnectToSide)//後ノードの位置
            {
                case ConnectionSide.TOP:
                    count = this.ToAttributeList.Length + 2;
                    toAttr = new Point(base.ConnectToPoint.X - count * 5, base.ConnectToPoint.Y - 18);
                    toRoleP = new Point(base.ConnectToPoint.X + 10, base.ConnectToPoint.Y - 18);
                    break;
                case ConnectionSide.BOTTOM:
                    count = this.ToAttributeList.Length + 2;
                    toAttr = new Point(base.ConnectToPoint.X - count * 5, base.ConnectToPoint.Y + 5);
                    toRoleP = new Point(base.ConnectToPoint.X + 10, base.ConnectToPoint.Y + 5);
                    break;
                case ConnectionSide.LEFT:
                    count = this.ToAttributeList.Length + 2;
                    toAttr = new Point(base.ConnectToPoint.X - count * 5, base.ConnectToPoint.Y - 15);
                    count = this.ToRole.Length + 2;
                    toRoleP = new Point(base.ConnectToPoint.X - count * 5, base.ConnectToPoint.Y + 3);
                    break;
                case ConnectionSide.RIGHT:
                    toAttr = new Point(base.ConnectToPoint.X + 10, base.ConnectToPoint.Y - 15);
                    toRoleP = new Point(base.ConnectToPoint.X + 10, base.ConnectToPoint.Y + 3);
                    break;
                default:
                    throw new InvalidOperationException("接続辺が判定できません。");
            }

            //属性,役割の表示
            format = new StringFormat();
            // Near alignment on both axes makes each anchor point the top-left corner of its text,
            // which the offsets above rely on.
            format.LineAlignment = StringAlignment.Near;
            format.Alignment = StringAlignment.Near;
            SolidBrush fromBrush = new SolidBrush(From.ForeColor);
            SolidBrush toBrush = new SolidBrush(To.ForeColor);
            // A range with two dots, such as "0..*", splits into "0", "" and "*". The first part
            // is drawn, then "..", then the third part, each advanced by its measured width. A
            // value without dots splits into one part, which is drawn whole.
            attrArr = this.FromAttributeList.Split(new char[] { '.' });
            if (attrArr.Length >= 3)
            {
                g.DrawString(attrArr[0], From.DrawFont, fromBrush, fromAttr, format);
                // MeasureString returns a float width that is truncated to whole pixels before the
                // next piece is placed.
                fromAttr.X = fromAttr.X + (int)(g.MeasureString(attrArr[0], From.DrawFont).Width);
                g.DrawString("..", From.DrawFont, fromBrush, fromAttr, format);
                fromAttr.X = fromAttr.X + (int)(g.MeasureString("..", From.DrawFont).Width);
                g.DrawString(attrArr[2], From.DrawFont, fromBrush, fromAttr, format);
            }
            else
            {
                g.DrawString(attrArr[0], From.DrawFont, fromBrush, fromAttr, format);
            }
            //役割を判定。
            g.DrawString(FromRole, From.DrawFont, fromBrush, fromRoleP, format);

            attrArr = this.ToAttributeList.Split(new char[] { '.' });
            if (attrArr.Length >= 3)
            {
                g.DrawString(attrArr[0], To.DrawFont, toBrush, toAttr, format);
                toAttr.X = toAttr.X + (int)(g.MeasureString(attrArr[0], To.DrawFont).Width);
                g.DrawString("..", To.DrawFont, toBrush, toAttr, format);
                toAttr.X = toAttr.X + (int)(g.MeasureString("..", To.DrawFont).Width);
                g.DrawString(attrArr[2], To.DrawFont, toBrush, toAttr, format);
            }
            else
            {
                // On the To side the fallback draws the whole ToAttributeList instead of part 0;
                // for a value without dots both give the same text.
                g.DrawString(ToAttributeList, To.DrawFont, toBrush, toAttr, format);
            }
            //役割を判定。
            g.DrawString(this.ToRole, To.DrawFont, toBrush, toRoleP, format);
            fromBrush.Dispose();
            toBrush.Dispose();
            format.Dispose();
        }

        /// <summary>
        /// Both ends leave upward. The route climbs space pixels above the higher end. If a
        /// straight drop to the lower end stays clear of lowerN's span widened by space, it runs
        /// across at that height and down onto the lower end. Otherwise it detours around whichever
        /// side of upperN faces the lower end, down to the midline between upperN.Bottom and
        /// lowerN.Top, then across and down.
        /// </summary>
        private void drawTopToTop(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid;
            Point upper, lower;
            Node upperN, lowerN;
            Point pt1, pt2, pt3, pt4, pt5;

            // upper is the end with the smaller Y; on a tie the To end becomes upper.
            if (ConnectFromPoint.Y < ConnectToPoint.Y)
            {
                upper = ConnectFromPoint;
                upperN = From;
                lower = ConnectToPoint;
                lowerN = To;
            }
            else
            {
                upper = ConnectToPoint;
                upperN = To;
                lower = ConnectFromPoint;
                lowerN = From;
            }

            // pt1 is the first bend, space pixels straight above the higher end, and every case
            // starts with this rise.
            pt1 = new Point(upper.X, upper.Y - space);
            // With space 20 and lowerN spanning X 80 to 180, an upper end at X 100 falls inside
            // 60..200 and takes the five-segment detour. One at X 250 takes the three-segment
            // path.
            if (lowerN.Left - space <= upper.X && upper.X <= lowerN.Right + space)
            {
                // Integer midpoint of the vertical gap: upperN.Bottom 120 and lowerN.Top 200 give
                // a horizontal run at Y 160.
                mid = (upperN.Bottom + lowerN.Top) / 2;
                if (lower.X > upper.X)
                {
                    pt2 = new Point(upperN.Right + space, upper.Y - space);
                    pt3 = new Point(upperN.Right + space, mid);
                }
                else
                {
                    pt2 = new Point(upperN.Left - space, upper.Y - space);
                    pt3 = new Point(upperN.Left - space, mid);
                }
                // pt4 sits on the midline directly above the lower end, so the last segment drops
                // straight down into it.
                pt4 = new Point(lower.X, mid);

                g.DrawLine(pen, upper, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, pt4);
                g.DrawLine(pen, pt4, lower);
            }
            else
            {
                // Same height as pt1 and directly above the lower end, giving an upside-down U
                // over the two tops.
                pt2 = new Point(lower.X, pt1.Y);

                g.DrawLine(pen, upper, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, lower);
            }
        }

        /// <summary>
        /// Joins an end on a TOP side with an end on a LEFT side. right and rightN hold the
        /// LEFT-side end, and left and leftN hold the TOP-side end. The method throws if neither
        /// end is on a LEFT side. Every branch starts at the top end and finishes with a horizontal
        /// segment into the LEFT-side end.
        /// </summary>
        private void drawTopToLeft(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid = 0;
            Point right, left, top;
            Node rightN, leftN;
            // The From end is tested first, so the pairing holds whichever end carries LEFT.
            if (ConnectFromSide == ConnectionSide.LEFT)
            {
                rightN = From;
                right = ConnectFromPoint;
                leftN = To;
                left = ConnectToPoint;
            }
            else if (ConnectToSide == ConnectionSide.LEFT)
            {
                rightN = To;
                right = ConnectToPoint;
                leftN = From;
                left = ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3;

            // Default first bend: space pixels above the top end. Branches below either keep it or
            // move it vertically.
            pt1 = new Point(left.X, left.Y - space);
            // The top end is left of and below the LEFT-side end, so one bend is enough: straight
            // up to the other end's height, then right.
            if (left.X < right.X && left.Y > right.Y)
            {//右上から右下へいく時
                pt1 = new Point(pt1.X, right.Y);

                g.DrawLine(pen, left, pt1);
                g.DrawLine(pen, pt1, right);
            }
            else if (left.X < right.X && left.Y < right.Y &&
                leftN.Right < right.X)
            {
                // The top end is left of and above the other end, and leftN lies entirely left of
                // it. The route goes up by space, across to the column halfway between leftN.Right
                // and rightN.Left, down to the target height and right. leftN.Right 150 and
                // rightN.Left 250 put that column at X 200.
                mid = (leftN.Right + rightN.Left) / 2;
                pt2 = new Point(mid, left.Y - space);
                pt3 = new Point(mid, right.Y);

                g.DrawLine(pen, left, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, right);
            }
            else
            {
                // The remaining layouts go around a node. mid is the row halfway between leftN.Top
                // and rightN.Bottom, used when the route passes between the two nodes vertically.
                mid = (leftN.Top + rightN.Bottom) / 2;

                //分岐で座標を決める
                if (right.X > leftN.Left)
                {//右の辺から開始
                    // With rightN starting right of leftN's left edge, the route rises by space,
                    // runs out to leftN.Left - space, then drops or rises beside leftN to the
                    // target height.
                    if (rightN.Left > leftN.Left)
                    {//すぐ下からまっすぐ右上へ
                        pt2 = new Point(leftN.Left - space, pt1.Y);
                        pt3 = new Point(pt2.X, right.Y);
                    }
                    else
                    {
                        // Otherwise the first bend moves to the mid row, and the vertical run is
                        // placed space pixels left of the target end itself.
                        pt1 = new Point(pt1.X, mid);
                        pt2 = new Point(right.X - space, pt1.Y);
                        pt3 = new Point(pt2.X, right.Y);
                    }
                }
                else
                {//右の辺から始まらない場合
                    // The target end lies at or left of leftN's left edge. All three sub-cases put
                    // the vertical run at rightN.Left - space and differ only in the height of the
                    // horizontal run: the mid row when leftN is entirely below rightN, just above
                    // rightN when the top end's Y falls within rightN's height, and otherwise
                    // space above the top end.
                    if (leftN.Top > rightN.Bottom)
                    {//下ノードよりもleftの方がうえにある場合
                        pt1 = new Point(left.X, mid);
                        pt2 = new Point(rightN.Left - space, pt1.Y);
                        pt3 = new Point(pt2.X, right.Y);
                    }
                    else if (left.Y >= rightN.Top && left.Y <= rightN.Bottom)
                    {//下ノードとの差がすぐ上と下の間
                        pt1 = new Point(left.X, rightN.Top - space);
                        pt2 = new Point(rightN.Left - space, pt1.Y);
                        pt3 = new Point(pt2.X, right.Y);
                    }
                    else
                    {//すぐ下からまっすぐ右上へ
                        pt2 = new Point(rightN.Left - space, pt1.Y);
                        pt3 = new Point(pt2.X, right.Y);
                    }
                }

                g.DrawLine(pen, left, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, right);
            }
        }

        /// <summary>
        /// Joins an end on a TOP side with an end on a RIGHT side. left and leftN hold the
        /// RIGHT-side end, and right and rightN hold the TOP-side end. The method throws if neither
        /// end is on a RIGHT side.
        /// </summary>
        private void drawTopToRight(Graphics g, Pen pen)
        {

            int space;
            // The clearance is chosen here with the same 30 and 20 values that getSpace returns,
            // so distTopToRight and centerTopToRight, which call getSpace, build the same bends.
            if (ConnectType == ConnectionType.Aggregation)//集約の場合
            {
                space = 30; //30pix
            }
            else
            {
                space = 20; //20pix
            }
            int mid = 0;
            int dist = 0;
            Point left, right, bottom;
            Node leftN, rightN;
            if (ConnectFromSide == ConnectionSide.RIGHT)
            {
                leftN = From;
                left = ConnectFromPoint;
                rightN = To;
                right = ConnectToPoint;
            }
            else if (ConnectToSide == ConnectionSide.RIGHT)
            {
                leftN = To;
                left = ConnectToPoint;
                rightN = From;
                right = ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3;

            // Default first bend: space pixels above the top end.
            pt1 = new Point(right.X, right.Y - space);
            // The top end is right of and below the RIGHT-side end: one bend, up to that end's
            // height and then left into it.
            if (right.X > left.X && right.Y > left.Y)
            {
                pt1 = new Point(pt1.X, left.Y);

                g.DrawLine(pen, right, pt1);
                g.DrawLine(pen, pt1, left);
            }
            else if (left.X < right.X && left.Y > right.Y && rightN.Left > left.X)
            {
                // The top end is right of and above the other end, and rightN's left edge lies
                // right of it. The route goes up by space, across to the column at (rightN.Right +
                // leftN.Left) / 2, down to the target height and left into the end.
                mid = (rightN.Right + leftN.Left) / 2;
                pt2 = new Point(mid, right.Y - space);
                pt3 = new Point(mid, left.Y);

                g.DrawLine(pen, right, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, left);
            }
            else
            {
                // The RIGHT-side end sits left of rightN.Right + space. The route rounds rightN on
                // its right at that column, then runs vertically to the target height and enters
                // the end from the right.
                if (left.X < rightN.Right + space)
                {
                    pt2 = new Point(rightN.Right + space, right.Y - space);
                    pt3 = new Point(pt2.X, left.Y);
                }
                else
                {
                    // Otherwise the route passes between the nodes on the row halfway between
                    // leftN.Bottom and rightN.Top, provided that gap is at least space.
                    // leftN.Bottom 100 and rightN.Top 160 give a gap of 60, which is enough, and a
                    // row at Y 130.
                    mid = (leftN.Bottom + rightN.Top) / 2;
                    dist = rightN.Top - leftN.Bottom;
                    if (dist >= space)//真ん中に十分なスペースがある場合はそこを通過
                    {
                        pt1 = new Point(pt1.X, mid);
                        pt2 = new Point(left.X + space, mid);
                    }
                    else//真ん中が足りない場合は右ノードを迂回する。
                    {
                        // When the gap is too small and rightN's top is lower than leftN's top,
                        // the route first climbs to leftN.Top - space to pass over leftN. It then
                        // comes down at leftN.Right + space.
                        if (rightN.Top > leftN.Top)
                        {
                            pt1 = new Point(pt1.X, leftN.Top - space);
                        }
                        pt2 = new Point(leftN.Right + space, pt1.Y);
                    }
                    pt3 = new Point(pt2.X, left.Y);
                }
                g.DrawLine(pen, right, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, left);
            }
        }

        /// <summary>
        /// Joins an end on a BOTTOM side, held in up and upN, with an end on a TOP side, held in
        /// down and downN. Draw sends both TOP-to-BOTTOM and BOTTOM-to-TOP here. A pair with no
        /// BOTTOM end throws.
        /// </summary>
        private void drawTopToBottom(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid = 0;
            int dist = 0;
            Point up, down, right, left, pt5;
            Node upN, downN;
            // The From end is checked first, so the BOTTOM-side end lands in up/upN whichever role
            // it has.
            if (ConnectFromSide == ConnectionSide.BOTTOM)
            {
                upN = From;
                up = ConnectFromPoint;
                downN = To;
                down = ConnectToPoint;
            }
            else if (ConnectToSide == ConnectionSide.BOTTOM)
            {
                upN = To;
                up = ConnectToPoint;
                downN = From;
                down = ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4, pt6;

            // Default first bend: space pixels above the top-side end, the start of every
            // multi-bend route below.
            pt1 = new Point(down.X, down.Y - space);
            // The top-side end is below the bottom-side end, so the nodes are stacked with a gap
            // between them. The route is a Z through the row halfway between them: upN.Bottom 100
            // and downN.Top 200 put the horizontal run at Y 150.
            if (down.Y > up.Y)//真下から伸びてくる時
            {
                mid = (downN.Top + upN.Bottom) / 2;
                pt1 = new Point(pt1.X, mid);
                pt2 = new Point(up.X, mid);

                g.DrawLine(pen, down, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, up);
            }
            else if (down.X > up.X)//斜め上から伸びてくる時
            {
                // The top-side end is to the right, and the route must climb past upN and come
                // back up to its bottom. It uses the column midway between upN.Right and
                // downN.Left when that column is at least space clear of upN; otherwise it goes
                // around upN's left side. It then turns under upN at up.Y + space and rises into
                // the end.
                mid = (downN.Left + upN.Right) / 2;
                dist = mid - upN.Right;
                if (dist >= space)
                {
                    pt2 = new Point(mid, down.Y - space);
                    pt3 = new Point(mid, up.Y + space);
                }
                else
                {
                    pt2 = new Point(upN.Left - space, down.Y - space);
                    pt3 = new Point(upN.Left - space, upN.Bottom + space);
                }
                // pt4 is space pixels straight below the bottom-side end, so the last segment
                // enters it vertically from below.
                pt4 = new Point(up.X, up.Y + space);
                pt5 = up;

                g.DrawLine(pen, down, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, pt4);
                g.DrawLine(pen, pt4, pt5);
            }
            else
            {
                // Mirror case with the top-side end to the left: the column midway between
                // downN.Right and upN.Left, or upN.Right + space when that column is closer than
                // space to upN.
                mid = (downN.Right + upN.Left) / 2;
                dist = upN.Left - mid;
                if (dist >= space)
                {
                    pt2 = new Point(mid, down.Y - space);
                    pt3 = new Point(mid, up.Y + space);
                }
                else
                {
                    pt2 = new Point(upN.Right + space, down.Y - space);
                    pt3 = new Point(upN.Right + space, upN.Bottom + space);
                }
                pt4 = new Point(up.X, up.Y + space);
                pt5 = up;

                g.DrawLine(pen, down, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, pt4);
                g.DrawLine(pen, pt4, pt5);
            }
        }

        /// <summary>
        /// Both ends leave leftward, and first is the end with the smaller X. The route steps space
        /// pixels left of first. If second's Y lies within firstN's height widened by space, it
        /// goes around firstN's bottom or top, whichever faces second, to the column midway between
        /// firstN.Right and secondN.Left, and then into second. Otherwise it runs down or up at
        /// first.X - space to second's height and across.
        /// </summary>
        private void drawLeftToLeft(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid;
            Point first, second;
            Node firstN, secondN;
            Point pt1, pt2, pt3, pt4, pt5;

            // On a tie in X the To end becomes first.
            if (ConnectFromPoint.X < base.ConnectToPoint.X)
            {
                first = base.ConnectFromPoint;
                second = base.ConnectToPoint;
                firstN = From;
                secondN = To;
            }
            else
            {
                first = base.ConnectToPoint;
                second = base.ConnectFromPoint;
                firstN = To;
                secondN = From;
            }

            pt1 = new Point(first.X - space, first.Y);
            // With space 20 and firstN spanning Y 100 to 180, a second end at Y 150 falls inside
            // 80..200 and takes the detour; one at Y 260 takes the three-segment path.
            if (firstN.Top - space <= second.Y && second.Y <= firstN.Bottom + space)
            {
                mid = (firstN.Right + secondN.Left) / 2;
                if (first.Y < second.Y)
                {
                    pt2 = new Point(first.X - space, firstN.Bottom + space);
                    pt3 = new Point(mid, firstN.Bottom + space);
                }
                else
                {
                    pt2 = new Point(first.X - space, firstN.Top - space);
                    pt3 = new Point(mid, firstN.Top - space);
                }
                pt4 = new Point(mid, second.Y);

                g.DrawLine(pen, first, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, pt4);
                g.DrawLine(pen, pt4, second);
            }
            else
            {
                // The vertical run stays space pixels left of the leftmost end, then turns right
                // at second's height into it.
                pt2 = new Point(first.X - space, second.Y);

                g.DrawLine(pen, first, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, second);
            }
        }

        /// <summary>
        /// Joins an end on a BOTTOM side, held in left and leftN, with an end on a LEFT side, held
        /// in up and upN. The method throws when neither end is on a BOTTOM side. In the branches
        /// that draw four segments, the route starts at the LEFT-side end and finishes by rising
        /// vertically into the bottom edge.
        /// </summary>
        private void drawLeftToBottom(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid;
            Point up, left;
            Node upN, leftN;
            if (ConnectFromSide == ConnectionSide.BOTTOM)
            {
                leftN = From;
                left = ConnectFromPoint;
                upN = To;
                up = ConnectToPoint;
            }
            else if (ConnectToSide == ConnectionSide.BOTTOM)
            {
                leftN = To;
                left = ConnectToPoint;
                upN = From;
                up = ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が下のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4;

            // The LEFT-side end is more than space below the BOTTOM-side end. If the bottom end is
            // not at least space clear of upN's left edge, the route steps space left of the
            // LEFT-side end, climbs to the row between leftN.Bottom and upN.Top, and crosses under
            // the bottom end. Otherwise one bend at (left.X, up.Y) is enough, and the method
            // returns early.
            if (up.Y > left.Y + space)
            {
                if (left.X > upN.Left - space)
                {
                    mid = (leftN.Bottom + upN.Top) / 2;
                    pt1 = new Point(up.X - space, up.Y);
                    pt2 = new Point(up.X - space, mid);
                    pt3 = new Point(left.X, mid);
                }
                else
                {
                    pt1 = new Point(left.X, up.Y);

                    g.DrawLine(pen, left, pt1);
                    g.DrawLine(pen, up, pt1);
                    return;
                }
            }
            else
            {
                // The ends are at similar heights, or the LEFT-side end is higher. When leftN lies
                // wholly left of upN, the route runs left to the column midway between leftN.Right
                // and upN.Left, down to space below the bottom end and back under it. leftN.Right
                // 100 and upN.Left 180 give a column at X 140.
                mid = (upN.Left + leftN.Right) / 2;
                if (leftN.Right <= upN.Left)
                {
                    pt1 = new Point(mid, up.Y);
                    pt2 = new Point(mid, left.Y + space);
                    pt3 = new Point(left.X, pt2.Y);

                    g.DrawLine(pen, up, pt1);
                    g.DrawLine(pen, pt1, pt2);
                    g.DrawLine(pen, pt2, pt3);
                    g.DrawLine(pen, pt3, left);
                    return;
                }
                else
                {
                    // The nodes overlap horizontally, so the vertical run goes left of both: at
                    // leftN.Left - space when leftN starts at least space left of upN, and at
                    // upN.Left - space otherwise.
                    if (leftN.Left <= upN.Left - space)
                    {
                        pt1 = new Point(leftN.Left - space, up.Y);
                    }
                    else
                    {
                        pt1 = new Point(upN.Left - space, up.Y);
                    }
                    // The comparison reduces to left.Y > upN.Bottom, so the return row sits space
                    // pixels below whichever of the bottom end and upN's bottom is lower, keeping
                    // the route outside upN.
                    if (left.Y + space > upN.Bottom + space)
                    {
                        pt2 = new Point(pt1.X, left.Y + space);
                        pt3 = new Point(left.X, pt2.Y);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, upN.Bottom + space);
                        pt3 = new Point(left.X, pt2.Y);
                    }
                }
            }
            g.DrawLine(pen, up, pt1);
            g.DrawLine(pen, pt1, pt2);
            g.DrawLine(pen, pt2, pt3);
            g.DrawLine(pen, pt3, left);
        }

        /// <summary>
        /// Joins an end on a LEFT side, held in left and leftN, with an end on a RIGHT side, held
        /// in right and rightN. The method throws if neither end is on a LEFT side. When the nodes
        /// face each other a three-segment step is enough. Otherwise the route leaves rightward,
        /// runs along a row between or around the nodes, and enters the LEFT-side end from the
        /// left.
        /// </summary>
        private void drawLeftToRight(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid;
            int dist = 0;
            Point left, right;
            Node leftN, rightN;
            if (ConnectFromSide == ConnectionSide.LEFT)
            {
                leftN = From;
                left = ConnectFromPoint;
                rightN = To;
                right = ConnectToPoint;
            }
            else if (ConnectToSide == ConnectionSide.LEFT)
            {
                leftN = To;
                left = ConnectToPoint;
                rightN = From;
                right = ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4, pt5;

            // The LEFT-side end lies right of the RIGHT-side end, so the gap between the nodes can
            // hold the vertical run.
            if (left.X > right.X)//右から出て行く
            {
                // Column midway between the facing edges, plus Shift. Edges at 100 and 300 with
                // Shift 10 put the vertical run at X 210.
                mid = (rightN.Right + leftN.Left) / 2 + this.shift;
                pt1 = new Point(mid, right.Y);
                pt2 = new Point(pt1.X, left.Y);

                g.DrawLine(pen, right, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, left);
            }
            else
            {
                // First bend space pixels right of the RIGHT-side end; the bends after it go back
                // around to the left.
                pt1 = new Point(right.X + space, right.Y);
                // The LEFT-side end is higher. The route uses the row midway between leftN.Bottom
                // and rightN.Top when that row is at least space below leftN. Otherwise it passes
                // under rightN at rightN.Bottom + space and comes up at the lesser of left.X -
                // space and rightN.Left - space.
                if (left.Y < right.Y)
                {
                    mid = (leftN.Bottom + rightN.Top) / 2;
                    dist = mid - leftN.Bottom;     //真ん中が十分かどうか判定
                    if (dist >= space)
                    {
                        pt2 = new Point(pt1.X, mid);
                        pt3 = new Point(left.X - space, pt2.Y);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, rightN.Bottom + space);
                        if (left.X - space < rightN.Left - space)
                        {
                            pt3 = new Point(left.X - space, pt2.Y);
                        }
                        else
                        {
                            pt3 = new Point(rightN.Left - space, pt2.Y);
                        }
                    }
                }
                else
                {
                    // The LEFT-side end is at or below the other. The route uses the row midway
                    // between rightN.Bottom and leftN.Top when that row is at least space below
                    // rightN. Otherwise it passes over rightN at rightN.Top - space, with the
                    // vertical run at the lesser of rightN.Left - space and left.X - space.
                    mid = (leftN.Top + rightN.Bottom) / 2;
                    dist = mid - rightN.Bottom;    //真ん中が十分かどうかを判定
                    if (dist >= space)
                    {
                        pt2 = new Point(pt1.X, mid);
                        pt3 = new Point(leftN.Left - space, pt2.Y);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, rightN.Top - space);
                        if (left.X - space > rightN.Left - space)
                        {
                            pt3 = new Point(rightN.Left - space, pt2.Y);
                        }
                        else
                        {
                            pt3 = new Point(left.X - space, pt2.Y);
                        }
                    }
                }
                // The last two segments run vertically at pt3.X to the LEFT-side end's height,
                // then right into it.
                pt4 = new Point(pt3.X, left.Y);
                pt5 = left;

                g.DrawLine(pen, right, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, pt4);
                g.DrawLine(pen, pt4, pt5);
            }
        }

        /// <summary>
        /// Joins an end on a BOTTOM side, held in down and downN, with an end on a RIGHT side, held
        /// in right and rightN, mirroring drawTopToRight below the nodes. The method throws if
        /// neither end is on a BOTTOM side.
        /// </summary>
        private void drawBottomToRight(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid = 0;
            int dist = 0;
            Point down, right;
            Node downN, rightN;
            if (ConnectFromSide == ConnectionSide.BOTTOM)
            {
                downN = From;
                down = ConnectFromPoint;
                rightN = To;
                right = ConnectToPoint;
            }
            else if (ConnectToSide == ConnectionSide.BOTTOM)
            {
                downN = To;
                down = ConnectToPoint;
                rightN = From;
                right = ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が下のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4;

            // Default first bend: space pixels below the bottom end.
            pt1 = new Point(down.X, down.Y + space);
            // The bottom end is right of and above the RIGHT-side end: one bend, down to that
            // end's height and then left into it.
            if (down.X > right.X && down.Y < right.Y)
            {
                pt1 = new Point(pt1.X, right.Y);

                g.DrawLine(pen, down, pt1);
                g.DrawLine(pen, pt1, right);
            }
            else if (right.X < down.X && right.Y < down.Y && downN.Left > rightN.Right)
            {
                // The RIGHT-side end is left of and above the bottom end, with a horizontal gap
                // between rightN.Right and downN.Left. The route goes down by space, across to the
                // column midway in that gap, up to the end's height and left into it.
                mid = (downN.Left + rightN.Right) / 2;
                pt2 = new Point(mid, down.Y + space);
                pt3 = new Point(mid, right.Y);

                g.DrawLine(pen, down, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, right);
            }
            else
            {
                // The RIGHT-side end sits left of downN.Right + space, so the route rounds downN
                // on its right at that column before running vertically to the end's height.
                if (right.X < downN.Right + space)
                {
                    pt2 = new Point(downN.Right + space, down.Y + space);
                    pt3 = new Point(pt2.X, right.Y);
                }
                else
                {
                    // Otherwise the route crosses on the row midway between downN.Bottom and
                    // rightN.Top when that gap is at least space; rightN.Top 200 and downN.Bottom
                    // 140 give a row at Y 170.
                    mid = (rightN.Top + downN.Bottom) / 2;
                    dist = rightN.Top - downN.Bottom;       //真ん中が十分かどうかを判定
                    if (dist >= space)//真ん中が十分がどうか
                    {
                        pt1 = new Point(pt1.X, mid);
                        pt2 = new Point(right.X + space, mid);
                    }
                    else//真ん中が足りないので迂回する。
                    {
                        // With too small a gap, the route first drops to rightN.Bottom + space
                        // when rightN reaches lower than downN. It then goes around rightN's right
                        // side at rightN.Right + space.
                        if (downN.Bottom < rightN.Bottom)
                        {
                            pt1 = new Point(pt1.X, rightN.Bottom + space);
                        }
                        pt2 = new Point(rightN.Right + space, pt1.Y);
                    }
                    pt3 = new Point(pt2.X, right.Y);
                }
                g.DrawLine(pen, down, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, right);
            }
        }

        /// <summary>
        /// Both ends leave downward. The route drops space pixels below the lower end. If upper.X
        /// falls within lowerN's span widened by space, it goes around lowerN's right side (when
        /// the upper end is further right) or its left side, up to the midline between
        /// upperN.Bottom and lowerN.Top, then across and up into the upper end. Otherwise it runs
        /// across at that depth and up.
        /// </summary>
        private void drawBottomToBottom(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid;
            Point upper, lower;
            Node upperN, lowerN;
            Point pt1,pt2,pt3,pt4,pt5;

            // lower is the end with the larger Y; on a tie the From end becomes lower.
            if (ConnectFromPoint.Y < ConnectToPoint.Y)
            {
                upper = ConnectFromPoint;
                upperN = From;
                lower = ConnectToPoint;
                lowerN = To;
            }
            else
            {
                upper = ConnectToPoint;
                upperN = To;
                lower = ConnectFromPoint;
                lowerN = From;
            }

            pt1 = new Point(lower.X, lower.Y + space);
            // With space 20 and lowerN spanning X 80 to 180, an upper end at X 150 falls inside
            // 60..200 and takes the five-segment detour.
            if (lowerN.Left - space <= upper.X && upper.X <= lowerN.Right + space)
            {
                mid = (upperN.Bottom + lowerN.Top) / 2;
                if (lower.X < upper.X)
                {
                    pt2 = new Point(lowerN.Right + space, lower.Y + space);
                    pt3 = new Point(lowerN.Right + space, mid);
                }
                else
                {
                    pt2 = new Point(lowerN.Left - space, lower.Y + space);
                    pt3 = new Point(lowerN.Left - space, mid);
                }
                pt4 = new Point(upper.X, mid);

                g.DrawLine(pen, lower, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, pt4);
                g.DrawLine(pen, pt4, upper);
            }
            else
            {
                // Same depth as pt1 and directly below the upper end, giving a U under both ends.
                pt2 = new Point(upper.X, lower.Y + space);

                g.DrawLine(pen, lower, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, upper);
            }
        }

        /// <summary>
        /// Both ends leave rightward, and right is the end with the larger X. The route steps space
        /// pixels right of it. If left.Y lies within rightN's height widened by space, it goes
        /// under rightN (when the left end is lower) or over it, to the column midway between
        /// rightN.Right and leftN.Left, and then horizontally into the left end. Otherwise it runs
        /// vertically at right.X + space to the left end's height and back left.
        /// </summary>
        private void drawRightToRight(Graphics g, Pen pen)
        {
            int space = this.getSpace();
            int mid;
            Point left, right;
            Node leftN, rightN;

            // On a tie in X the From end becomes right.
            if (ConnectFromPoint.X < ConnectToPoint.X)
            {
                left = ConnectFromPoint;
                right = ConnectToPoint;
                leftN = From;
                rightN = To;
            }
            else
            {
                left = ConnectToPoint;
                right = ConnectFromPoint;
                leftN = To;
                rightN = From;
            }

            Point pt1, pt2, pt3, pt4, pt5;

            pt1 = new Point(right.X + space, right.Y);
            // With space 20 and rightN spanning Y 100 to 180, a left end at Y 120 falls inside
            // 80..200 and takes the detour.
            if (rightN.Top - space <= left.Y && left.Y <= rightN.Bottom + space)
            {
                mid = (rightN.Right + leftN.Left) / 2;
                if (right.Y < left.Y)
                {
                    pt2 = new Point(right.X + space, rightN.Bottom + space);
                    pt3 = new Point(mid, rightN.Bottom + space);
                }
                else
                {
                    pt2 = new Point(right.X + space, rightN.Top - space);
                    pt3 = new Point(mid, rightN.Top - space);
                }
                pt4 = new Point(mid, left.Y);

                g.DrawLine(pen, right, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, pt3);
                g.DrawLine(pen, pt3, pt4);
                g.DrawLine(pen, pt4, left);
            }
            else
            {
                // The vertical run stays space pixels right of the rightmost end, then turns left
                // at the other end's height into it.
                pt2 = new Point(right.X + space, left.Y);

                g.DrawLine(pen, right, pt1);
                g.DrawLine(pen, pt1, pt2);
                g.DrawLine(pen, pt2, left);
            }
        }


        #region 当たり判定と中心点

        /// <summary>
        /// Hit test. It dispatches to the dist method for the side pair, using the same pairing as
        /// Draw, so the tested path matches the drawn one. It does not call initConnectPoint first,
        /// so it measures against the end points left by the last Draw or Center read.
        /// </summary>
        public override float distFromPoint(Point point)
        {
            // Returned unchanged when a side matches no case.
            float result = 1000;
            switch (ConnectFromSide)
            {
                case ConnectionSide.TOP:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            result = distTopToTop(point);
                            break;
                        case ConnectionSide.BOTTOM:
                            result = distTopToBottom(point);
                            break;
                        case ConnectionSide.LEFT:
                            result = distTopToLeft(point);
                            break;
                        case ConnectionSide.RIGHT:
                            result = distTopToRight(point);
                            break;
                    }
                    break;
                case ConnectionSide.BOTTOM:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            result = distTopToBottom(point);
                            break;
                        case ConnectionSide.BOTTOM:
                            result = distBottomToBottom(point);
                            break;
                        case ConnectionSide.LEFT:
                            result = distLeftToBottom(point);
                            break;
                        case ConnectionSide.RIGHT:
                            result = distBottomToRight(point);
                            break;
                    }
                    break;
                case ConnectionSide.LEFT:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            result = distTopToLeft(point);
                            break;
                        case ConnectionSide.BOTTOM:
                            result = distLeftToBottom(point);
                            break;
                        case ConnectionSide.LEFT:
                            result = distLeftToLeft(point);
                            break;
                        case ConnectionSide.RIGHT:
                            result = distLeftToRight(point);
                            break;
                    }
                    break;
                case ConnectionSide.RIGHT:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            result = distTopToRight(point);
                            break;
                        case ConnectionSide.BOTTOM:
                            result = distBottomToRight(point);
                            break;
                        case ConnectionSide.LEFT:
                            result = distLeftToRight(point);
                            break;
                        case ConnectionSide.RIGHT:
                            result = distRightToRight(point);
                            break;
                    }
                    break;
            }
            return result;
        }

        /// <summary>
        /// Rebuilds the bend points exactly as drawTopToTop does and returns the smallest of the
        /// per-segment values from distFromPointToLine.
        /// </summary>
        private float distTopToTop(Point pt)
        {
            // Every slot starts at 1000, so on the three-segment branch the two slots that are
            // never written cannot pull the minimum down.
            float[] dist = new float[5] { 1000, 1000, 1000, 1000, 1000 };
            int space = this.getSpace();
            int mid;
            Point upper, lower;
            Node upperN, lowerN;
            Point pt1, pt2, pt3, pt4, pt5;
            int i, j;

            if (this.ConnectFromPoint.Y < this.ConnectToPoint.Y)
            {
                upper = this.ConnectFromPoint;
                upperN = this.From;
                lower = this.ConnectToPoint;
                lowerN = this.To;
            }
            else
            {
                upper = this.ConnectToPoint;
                upperN = this.To;
                lower = this.ConnectFromPoint;
                lowerN = this.From;
            }

            pt1 = new Point(upper.X, upper.Y - space);
            if (lowerN.Left - space <= upper.X && upper.X <= lowerN.Right + space)
            {
                mid = (upperN.Bottom + lowerN.Top) / 2;
                if (lower.X > upper.X)
                {
                    pt2 = new Point(upperN.Right + space, upper.Y - space);
                    pt3 = new Point(upperN.Right + space, mid);
                }
                else
                {
                    pt2 = new Point(upperN.Left - space, upper.Y - space);
                    pt3 = new Point(upperN.Left - space, mid);
                }
                pt4 = new Point(lower.X, mid);

                dist[0] = ClassConnector.distFromPointToLine(upper, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
                dist[3] = ClassConnector.distFromPointToLine(pt3, pt4, pt);
                dist[4] = ClassConnector.distFromPointToLine(pt4, lower, pt);
                // Running minimum folded into slot 0. The first pass compares slot 0 with itself
                // and changes nothing.
                for (i = 0; i < 5; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
            else
            {
                pt2 = new Point(lower.X, pt1.Y);

                dist[0] = ClassConnector.distFromPointToLine(upper, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, lower, pt);
                for (j = 0; j < 3; j++)
                {
                    dist[0] = Math.Min(dist[j], dist[0]);
                }
                return dist[0];
            }

        }

        /// <summary>
        /// Follows drawTopToLeft's branches and returns the minimum over four segments. The result
        /// array needs no 1000 seed, because all four slots are written on every path.
        /// </summary>
        private float distTopToLeft(Point pt)
        {
            int space = this.getSpace();
            int mid;
            Point right, left;
            Node rightN, leftN;
            if (this.ConnectFromSide == ConnectionSide.LEFT)
            {
                rightN = this.From;
                right = this.ConnectFromPoint;
                leftN = this.To;
                left = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.LEFT)
            {
                rightN = this.To;
                right = this.ConnectToPoint;
                leftN = this.From;
                left = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3;

            pt1 = new Point(left.X, left.Y - space);
            if (left.X < right.X && left.Y > right.Y)
            {//右上から右下へいく時
                // In the one-bend case, pt2 and pt3 are set equal to pt1. The two middle segments
                // shrink to that corner point, already covered by the real segments, so the
                // minimum reflects only the two drawn segments.
                pt1 = new Point(pt1.X, right.Y);
                pt2 = pt1;
                pt3 = pt1;
            }
            else if (left.X < right.X && left.Y < right.Y &&
                leftN.Right < right.X)
            {
                mid = (leftN.Right + rightN.Left) / 2;
                pt2 = new Point(mid, left.Y - space);
                pt3 = new Point(mid, right.Y);
            }
            else
            {
                // The around-the-node branches repeat drawTopToLeft's tests. When neither far-left
                // sub-case applies, pt1 keeps its height of space above the top end, as in the
                // drawn route.
                mid = (leftN.Top + rightN.Bottom) / 2;

                //描画と同じ分岐で座標を決める
                if (right.X > leftN.Left)
                {
                    if (rightN.Left > leftN.Left)
                    {
                        pt2 = new Point(leftN.Left - space, pt1.Y);
                    }
                    else
                    {
                        pt1 = new Point(pt1.X, mid);
                        pt2 = new Point(right.X - space, pt1.Y);
                    }
                }
                else
                {
                    if (leftN.Top > rightN.Bottom)
                    {
                        pt1 = new Point(left.X, mid);
                    }
                    else if (left.Y >= rightN.Top && left.Y <= rightN.Bottom)
                    {
                        pt1 = new Point(left.X, rightN.Top - space);
                    }
                    pt2 = new Point(rightN.Left - space, pt1.Y);
                }
                pt3 = new Point(pt2.X, right.Y);
            }

            float[] result = new float[4];

            result[0] = ClassConnector.distFromPointToLine(left, pt1, pt);
            result[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
            result[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
            result[3] = ClassConnector.distFromPointToLine(pt3, right, pt);
            for (int i = 0; i < 4; i++)
            {
                result[0] = Math.Min(result[i], result[0]);
            }

            return result[0];
        }

        /// <summary>
        /// Uses the same bend points as drawTopToBottom. The stacked case returns after three
        /// segments, and both detours fall through to the five-segment check at the end.
        /// </summary>
        private float distTopToBottom(Point pt)
        {
            float[] dist = new float[5] { 1000, 1000, 1000, 1000, 1000 };
            int space = this.getSpace();
            int mid = 0;
            int gap = 0;
            Point up, down, right, left, pt5;
            Node upN, downN;
            if (this.ConnectFromSide == ConnectionSide.BOTTOM)
            {
                upN = this.From;
                up = this.ConnectFromPoint;
                downN = this.To;
                down = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.BOTTOM)
            {
                upN = this.To;
                up = this.ConnectToPoint;
                downN = this.From;
                down = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4, pt6;

            pt1 = new Point(down.X, down.Y - space);
            // The three-segment case returns here. Its slots 3 and 4 are never written but keep
            // their 1000 seed.
            if (down.Y > up.Y)//真下から伸びてくる時
            {
                mid = (downN.Top + upN.Bottom) / 2;
                pt1 = new Point(pt1.X, mid);
                pt2 = new Point(up.X, mid);

                dist[0] = ClassConnector.distFromPointToLine(down, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, up, pt);
                for (int i = 0; i < 3; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
            else if (down.X > up.X)//斜め上から伸びてくる時
            {
                mid = (downN.Left + upN.Right) / 2;
                gap = mid - upN.Right;
                if (gap >= space)
                {
                    pt2 = new Point(mid, down.Y - space);
                    pt3 = new Point(mid, up.Y + space);
                }
                else
                {
                    pt2 = new Point(upN.Left - space, down.Y - space);
                    pt3 = new Point(upN.Left - space, upN.Bottom + space);
                }
                pt4 = new Point(up.X, up.Y + space);
                pt5 = up;
            }
            else
            {
                mid = (downN.Right + upN.Left) / 2;
                gap = upN.Left - mid;
                if (gap >= space)
                {
                    pt2 = new Point(mid, down.Y - space);
                    pt3 = new Point(mid, up.Y + space);
                }
                else
                {
                    pt2 = new Point(upN.Right + space, down.Y - space);
                    pt3 = new Point(upN.Right + space, upN.Bottom + space);
                }
                pt4 = new Point(up.X, up.Y + space);
                pt5 = up;
            }

            dist[0] = ClassConnector.distFromPointToLine(down, pt1, pt);
            dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
            dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
            dist[3] = ClassConnector.distFromPointToLine(pt3, pt4, pt);
            dist[4] = ClassConnector.distFromPointToLine(pt4, pt5, pt);
            for (int i = 0; i < 5; i++)
            {
                dist[0] = Math.Min(dist[i], dist[0]);
            }
            return dist[0];
        }

        /// <summary>
        /// Calls getSpace where drawTopToRight chooses the same 20 or 30 itself. The one-bend case
        /// returns after two segments, and the others test four.
        /// </summary>
        private float distTopToRight(Point pt)
        {
            float[] dist = new float[5] { 1000, 1000, 1000, 1000, 1000 };
            int space = this.getSpace();
            int mid = 0;
            int gap = 0;
            Point left, right, bottom;
            Node leftN, rightN;
            if (this.ConnectFromSide == ConnectionSide.RIGHT)
            {
                leftN = this.From;
                left = this.ConnectFromPoint;
                rightN = this.To;
                right = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.RIGHT)
            {
                leftN = this.To;
                left = this.ConnectToPoint;
                rightN = this.From;
                right = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3;

            pt1 = new Point(right.X, right.Y - space);
            if (right.X > left.X && right.Y > left.Y)
            {
                pt1 = new Point(pt1.X, left.Y);
                dist[0] = ClassConnector.distFromPointToLine(right, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, left, pt);
                for (int i = 0; i < 2; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
            else if (left.X < right.X && left.Y > right.Y && rightN.Left > left.X)
            {
                mid = (rightN.Right + leftN.Left) / 2;
                pt2 = new Point(mid, right.Y - space);
                pt3 = new Point(mid, left.Y);
            }
            else
            {
                if (left.X < rightN.Right + space)
                {
                    pt2 = new Point(rightN.Right + space, right.Y - space);
                    pt3 = new Point(pt2.X, left.Y);
                }
                else
                {
                    mid = (leftN.Bottom + rightN.Top) / 2;
                    gap = rightN.Top - leftN.Bottom;
                    if (gap >= space)//真ん中に十分なスペースがある場合はそこを通過
                    {
                        pt1 = new Point(pt1.X, mid);
                        pt2 = new Point(left.X + space, mid);
                    }
                    else//真ん中が足りない場合は右ノードを迂回する。
                    {
                        if (rightN.Top > leftN.Top)
                        {
                            pt1 = new Point(pt1.X, leftN.Top - space);
                        }
                        pt2 = new Point(leftN.Right + space, pt1.Y);
                    }
                    pt3 = new Point(pt2.X, left.Y);
                }
            }
            dist[0] = ClassConnector.distFromPointToLine(right, pt1, pt);
            dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
            dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
            dist[3] = ClassConnector.distFromPointToLine(pt3, left, pt);
            // The loop also reads slot 4, which keeps its 1000 seed, so only the four real
            // segments can set the result.
            for (int i = 0; i < 5; i++)
            {
                dist[0] = Math.Min(dist[i], dist[0]);
            }
            return dist[0];
        }

        /// <summary>
        /// Same routing as drawLeftToLeft: five segments on the detour, three on the direct path.
        /// </summary>
        private float distLeftToLeft(Point pt)
        {
            float[] dist = new float[5] { 1000, 1000, 1000, 1000, 1000 };
            int space = this.getSpace();
            int mid;
            Point first, second;
            Node firstN, secondN;
            Point pt1, pt2, pt3, pt4, pt5;

            if (this.ConnectFromPoint.X < this.ConnectToPoint.X)
            {
                first = this.ConnectFromPoint;
                second = this.ConnectToPoint;
                firstN = this.From;
                secondN = this.To;
            }
            else
            {
                first = this.ConnectToPoint;
                second = this.ConnectFromPoint;
                firstN = this.To;
                secondN = this.From;
            }

            pt1 = new Point(first.X - space, first.Y);
            if (firstN.Top - space <= second.Y && second.Y <= firstN.Bottom + space)
            {
                mid = (firstN.Right + secondN.Left) / 2;
                if (first.Y < second.Y)
                {
                    pt2 = new Point(first.X - space, firstN.Bottom + space);
                    pt3 = new Point(mid, firstN.Bottom + space);
                }
                else
                {
                    pt2 = new Point(first.X - space, firstN.Top - space);
                    pt3 = new Point(mid, firstN.Top - space);
                }
                pt4 = new Point(mid, second.Y);

                dist[0] = ClassConnector.distFromPointToLine(first, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
                dist[3] = ClassConnector.distFromPointToLine(pt3, pt4, pt);
                dist[4] = ClassConnector.distFromPointToLine(pt4, second, pt);
                for (int i = 0; i < 5; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
            else
            {
                pt2 = new Point(first.X - space, second.Y);

                dist[0] = ClassConnector.distFromPointToLine(first, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, second, pt);
                for (int i = 0; i < 3; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
        }

        /// <summary>
        /// Same routing as drawLeftToBottom, including its early exit for the one-bend case.
        /// </summary>
        private float distLeftToBottom(Point pt)
        {
            // Not seeded with 1000. Every path that reaches a loop writes all four slots first,
            // and the one-bend case returns the smaller of its two segments directly.
            float[] dist = new float[4];
            int space = this.getSpace();
            int mid;
            Point up, left;
            Node upN, leftN;
            if (this.ConnectFromSide == ConnectionSide.BOTTOM)
            {
                leftN = this.From;
                left = this.ConnectFromPoint;
                upN = this.To;
                up = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.BOTTOM)
            {
                leftN = this.To;
                left = this.ConnectToPoint;
                upN = this.From;
                up = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が下のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4;

            if (up.Y > left.Y + space)
            {
                if (left.X > upN.Left - space)
                {
                    mid = (leftN.Bottom + upN.Top) / 2;
                    pt1 = new Point(up.X - space, up.Y);
                    pt2 = new Point(up.X - space, mid);
                    pt3 = new Point(left.X, mid);
                }
                else
                {
                    pt1 = new Point(left.X, up.Y);
                    return Math.Min(ClassConnector.distFromPointToLine(left, pt1, pt), ClassConnector.distFromPointToLine(up, pt1, pt));
                }
            }
            else
            {
                mid = (upN.Left + leftN.Right) / 2;
                if (leftN.Right <= upN.Left)
                {
                    pt1 = new Point(mid, up.Y);
                    pt2 = new Point(mid, left.Y + space);
                    pt3 = new Point(left.X, pt2.Y);

                    dist[0] = ClassConnector.distFromPointToLine(up, pt1, pt);
                    dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                    dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
                    dist[3] = ClassConnector.distFromPointToLine(pt3, left, pt);
                    for (int i = 0; i < 4; i++)
                    {
                        dist[0] = Math.Min(dist[i], dist[0]);
                    }
                    return dist[0];
                }
                else
                {
                    if (leftN.Left <= upN.Left - space)
                    {
                        pt1 = new Point(leftN.Left - space, up.Y);
                    }
                    else
                    {
                        pt1 = new Point(upN.Left - space, up.Y);
                    }
                    if (left.Y + space > upN.Bottom + space)
                    {
                        pt2 = new Point(pt1.X, left.Y + space);
                        pt3 = new Point(left.X, pt2.Y);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, upN.Bottom + space);
                        pt3 = new Point(left.X, pt2.Y);
                    }
                }
            }
            dist[0] = ClassConnector.distFromPointToLine(up, pt1, pt);
            dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
            dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
            dist[3] = ClassConnector.distFromPointToLine(pt3, left, pt);
            for (int i = 0; i < 4; i++)
            {
                dist[0] = Math.Min(dist[i], dist[0]);
            }
            return dist[0];
        }

        /// <summary>
        /// Same routing as drawLeftToRight.
        /// </summary>
        private float distLeftToRight(Point pt)
        {
            float[] dist = new float[5] { 1000, 1000, 1000, 1000, 1000 };
            int space = this.getSpace();
            int mid;
            int gap = 0;
            Point left, right;
            Node leftN, rightN;
            if (this.ConnectFromSide == ConnectionSide.LEFT)
            {
                leftN = this.From;
                left = this.ConnectFromPoint;
                rightN = this.To;
                right = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.LEFT)
            {
                leftN = this.To;
                left = this.ConnectToPoint;
                rightN = this.From;
                right = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4, pt5;

            if (left.X > right.X)//右から出て行く
            {
                // Includes Shift as the drawing does, so clicks land on the moved vertical run.
                mid = (rightN.Right + leftN.Left) / 2 + this.shift;
                pt1 = new Point(mid, right.Y);
                pt2 = new Point(pt1.X, left.Y);

                dist[0] = ClassConnector.distFromPointToLine(right, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, left, pt);
                for (int i = 0; i < 3; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
            else
            {
                pt1 = new Point(right.X + space, right.Y);
                if (left.Y < right.Y)
                {
                    mid = (leftN.Bottom + rightN.Top) / 2;
                    gap = mid - leftN.Bottom;     //真ん中が十分かどうか判定
                    if (gap >= space)
                    {
                        pt2 = new Point(pt1.X, mid);
                        pt3 = new Point(left.X - space, pt2.Y);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, rightN.Bottom + space);
                        if (left.X - space < rightN.Left - space)
                        {
                            pt3 = new Point(left.X - space, pt2.Y);
                        }
                        else
                        {
                            pt3 = new Point(rightN.Left - space, pt2.Y);
                        }
                    }
                }
                else
                {
                    mid = (leftN.Top + rightN.Bottom) / 2;
                    gap = mid - rightN.Bottom;    //真ん中が十分かどうかを判定
                    if (gap >= space)
                    {
                        pt2 = new Point(pt1.X, mid);
                        pt3 = new Point(leftN.Left - space, pt2.Y);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, rightN.Top - space);
                        if (left.X - space > rightN.Left - space)
                        {
                            pt3 = new Point(rightN.Left - space, pt2.Y);
                        }
                        else
                        {
                            pt3 = new Point(left.X - space, pt2.Y);
                        }
                    }
                }
                pt4 = new Point(pt3.X, left.Y);
                pt5 = left;
            }
            dist[0] = ClassConnector.distFromPointToLine(right, pt1, pt);
            dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
            dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
            dist[3] = ClassConnector.distFromPointToLine(pt3, pt4, pt);
            dist[4] = ClassConnector.distFromPointToLine(pt4, pt5, pt);
            for (int i = 0; i < 5; i++)
            {
                dist[0] = Math.Min(dist[i], dist[0]);
            }
            return dist[0];
        }

        /// <summary>
        /// Same routing as drawBottomToBottom: five segments on the detour around lowerN, three on
        /// the direct U.
        /// </summary>
        private float distBottomToBottom(Point pt)
        {
            float[] dist = new float[5] { 1000, 1000, 1000, 1000, 1000 };
            int space = this.getSpace();
            int mid;
            Point upper, lower;
            Node upperN, lowerN;
            Point pt1, pt2, pt3, pt4, pt5;
            int i, j;

            if (this.ConnectFromPoint.Y < this.ConnectToPoint.Y)
            {
                upper = this.ConnectFromPoint;
                upperN = this.From;
                lower = this.ConnectToPoint;
                lowerN = this.To;
            }
            else
            {
                upper = this.ConnectToPoint;
                upperN = this.To;
                lower = this.ConnectFromPoint;
                lowerN = this.From;
            }

            pt1 = new Point(lower.X, lower.Y + space);
            if (lowerN.Left - space <= upper.X && upper.X <= lowerN.Right + space)
            {
                mid = (upperN.Bottom + lowerN.Top) / 2;
                if (lower.X < upper.X)
                {
                    pt2 = new Point(lowerN.Right + space, lower.Y + space);
                    pt3 = new Point(lowerN.Right + space, mid);
                }
                else
                {
                    pt2 = new Point(lowerN.Left - space, lower.Y + space);
                    pt3 = new Point(lowerN.Left - space, mid);
                }
                pt4 = new Point(upper.X, mid);

                dist[0] = ClassConnector.distFromPointToLine(lower, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
                dist[3] = ClassConnector.distFromPointToLine(pt3, pt4, pt);
                dist[4] = ClassConnector.distFromPointToLine(pt4, upper, pt);
                for (i = 0; i < 5; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
            else
            {
                pt2 = new Point(upper.X, lower.Y + space);

                dist[0] = ClassConnector.distFromPointToLine(lower, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, upper, pt);
                for (j = 0; j < 3; j++)
                {
                    dist[0] = Math.Min(dist[j], dist[0]);
                }
                return dist[0];
            }
        }

        /// <summary>
        /// Same routing as drawBottomToRight.
        /// </summary>
        private float distBottomToRight(Point pt)
        {
            float[] dist = new float[5] { 1000, 1000, 1000, 1000, 1000 };
            int space = this.getSpace();
            int mid = 0;
            int gap = 0;
            Point down, right;
            Node downN, rightN;
            if (this.ConnectFromSide == ConnectionSide.BOTTOM)
            {
                downN = this.From;
                down = this.ConnectFromPoint;
                rightN = this.To;
                right = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.BOTTOM)
            {
                downN = this.To;
                down = this.ConnectToPoint;
                rightN = this.From;
                right = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が下のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4;

            pt1 = new Point(down.X, down.Y + space);
            if (down.X > right.X && down.Y < right.Y)
            {
                pt1 = new Point(pt1.X, right.Y);
                dist[0] = ClassConnector.distFromPointToLine(down, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, right, pt);
                // Only slots 0 and 1 are written on this branch; slots 2 and 3 still hold 1000, so
                // only the two real segments count.
                for (int i = 0; i < 4; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
            else if (right.X < down.X && right.Y < down.Y && downN.Left > rightN.Right)
            {
                mid = (downN.Left + rightN.Right) / 2;
                pt2 = new Point(mid, down.Y + space);
                pt3 = new Point(mid, right.Y);
            }
            else
            {
                if (right.X < downN.Right + space)
                {
                    pt2 = new Point(downN.Right + space, down.Y + space);
                    pt3 = new Point(pt2.X, right.Y);
                }
                else
                {
                    mid = (rightN.Top + downN.Bottom) / 2;
                    gap = rightN.Top - downN.Bottom;       //真ん中が十分かどうかを判定
                    if (gap >= space)//真ん中が十分がどうか
                    {
                        pt1 = new Point(pt1.X, mid);
                        pt2 = new Point(right.X + space, mid);
                    }
                    else//真ん中が足りないので迂回する。
                    {
                        if (downN.Bottom < rightN.Bottom)
                        {
                            pt1 = new Point(pt1.X, rightN.Bottom + space);
                        }
                        pt2 = new Point(rightN.Right + space, pt1.Y);
                    }
                    pt3 = new Point(pt2.X, right.Y);
                }
            }
            dist[0] = ClassConnector.distFromPointToLine(down, pt1, pt);
            dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
            dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
            dist[3] = ClassConnector.distFromPointToLine(pt3, right, pt);
            for (int i = 0; i < 4; i++)
            {
                dist[0] = Math.Min(dist[i], dist[0]);
            }
            return dist[0];
        }

        /// <summary>
        /// Same routing as drawRightToRight: five segments when going around rightN, three
        /// otherwise.
        /// </summary>
        private float distRightToRight(Point pt)
        {
            float[] dist = new float[5] { 1000, 1000, 1000, 1000, 1000 };
            int space = this.getSpace();
            int mid;
            Point left, right;
            Node leftN, rightN;
            Point pt1, pt2, pt3, pt4, pt5;
            int i, j;

            if (this.ConnectFromPoint.X < this.ConnectToPoint.X)
            {
                left = this.ConnectFromPoint;
                right = this.ConnectToPoint;
                leftN = this.From;
                rightN = this.To;
            }
            else
            {
                left = this.ConnectToPoint;
                right = this.ConnectFromPoint;
                leftN = this.To;
                rightN = this.From;
            }


            pt1 = new Point(right.X + space, right.Y);
            if (rightN.Top - space <= left.Y && left.Y <= rightN.Bottom + space)
            {
                mid = (rightN.Right + leftN.Left) / 2;
                if (right.Y < left.Y)
                {
                    pt2 = new Point(right.X + space, rightN.Bottom + space);
                    pt3 = new Point(mid, rightN.Bottom + space);
                }
                else
                {
                    pt2 = new Point(right.X + space, rightN.Top - space);
                    pt3 = new Point(mid, rightN.Top - space);
                }
                pt4 = new Point(mid, left.Y);

                dist[0] = ClassConnector.distFromPointToLine(right, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, pt3, pt);
                dist[3] = ClassConnector.distFromPointToLine(pt3, pt4, pt);
                dist[4] = ClassConnector.distFromPointToLine(pt4, left, pt);
                for (i = 0; i < 5; i++)
                {
                    dist[0] = Math.Min(dist[i], dist[0]);
                }
                return dist[0];
            }
            else
            {
                pt2 = new Point(right.X + space, left.Y);

                dist[0] = ClassConnector.distFromPointToLine(right, pt1, pt);
                dist[1] = ClassConnector.distFromPointToLine(pt1, pt2, pt);
                dist[2] = ClassConnector.distFromPointToLine(pt2, left, pt);
                for (j = 0; j < 3; j++)
                {
                    dist[0] = Math.Min(dist[j], dist[0]);
                }
                return dist[0];
            }
        }

        /// <summary>
        /// Refreshes the end points, then picks the centre routine for the side pair with the same
        /// pairing as Draw. Each routine returns the integer midpoint of one chosen segment and
        /// records its orientation in Direction.
        /// </summary>
        private Point getCenterPoint()
        {
            // This call changes the base end points as a side effect of every Center read.
            initConnectPoint();
            switch (ConnectFromSide)
            {
                case ConnectionSide.TOP:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            return this.centerTopToTop();
                        case ConnectionSide.BOTTOM:
                            return this.centerTopToBottom();
                        case ConnectionSide.LEFT:
                            return this.centerTopToLeft();
                        case ConnectionSide.RIGHT:
                            return this.centerTopToRight();
                    }
                    break;
                case ConnectionSide.BOTTOM:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            return this.centerTopToBottom();
                        case ConnectionSide.BOTTOM:
                            return this.centerBottomToBottom();
                        case ConnectionSide.LEFT:
                            return this.centerLeftToBottom();
                        case ConnectionSide.RIGHT:
                            return this.centerBottomToRight();
                    }
                    break;
                case ConnectionSide.LEFT:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            return this.centerTopToLeft();
                        case ConnectionSide.BOTTOM:
                            return this.centerLeftToBottom();
                        case ConnectionSide.LEFT:
                            return this.centerLeftToLeft();
                        case ConnectionSide.RIGHT:
                            return this.centerLeftToRight();
                    }
                    break;
                case ConnectionSide.RIGHT:
                    switch (ConnectToSide)
                    {
                        case ConnectionSide.TOP:
                            return this.centerTopToRight();
                        case ConnectionSide.BOTTOM:
                            return this.centerBottomToRight();
                        case ConnectionSide.LEFT:
                            return this.centerLeftToRight();
                        case ConnectionSide.RIGHT:
                            return this.centerRightToRight();
                    }
                    break;
            }
            // Reached only when a side matches no case; Direction is then left as it was.
            return new Point(-1, -1);
        }

        /// <summary>
        /// On the detour it picks the vertical run beside upperN, from pt2 to pt3. On the direct
        /// path it picks the horizontal run above both ends. With pt1 at (100,30) and pt2 at
        /// (250,30), the centre is (175,30) and Direction becomes SIDEWAY.
        /// </summary>
        private Point centerTopToTop()
        {
            int space = this.getSpace();
            int mid;
            Point upper, lower;
            Node upperN, lowerN;
            Point pt1, pt2, pt3, pt4, pt5;

            if (this.ConnectFromPoint.Y < this.ConnectToPoint.Y)
            {
                upper = this.ConnectFromPoint;
                upperN = this.From;
                lower = this.ConnectToPoint;
                lowerN = this.To;
            }
            else
            {
                upper = this.ConnectToPoint;
                upperN = this.To;
                lower = this.ConnectFromPoint;
                lowerN = this.From;
            }

            pt1 = new Point(upper.X, upper.Y - space);
            if (lowerN.Left - space <= upper.X && upper.X <= lowerN.Right + space)
            {
                mid = (upperN.Bottom + lowerN.Top) / 2;
                if (lower.X > upper.X)
                {
                    pt2 = new Point(upperN.Right + space, upper.Y - space);
                    pt3 = new Point(upperN.Right + space, mid);
                }
                else
                {
                    pt2 = new Point(upperN.Left - space, upper.Y - space);
                    pt3 = new Point(upperN.Left - space, mid);
                }
                pt4 = new Point(lower.X, mid);

                this.setDirection(pt2, pt3);
                return new Point((pt2.X + pt3.X) / 2, (pt2.Y + pt3.Y) / 2);
            }
            else
            {
                pt2 = new Point(lower.X, pt1.Y);

                this.setDirection(pt1, pt2);
                return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
            }

        }

        /// <summary>
        /// In the one-bend case it picks the vertical rise from the top end. Every other layout
        /// takes a horizontal run space pixels above the top end: to the middle column when the
        /// nodes are apart, and otherwise to leftN.Left - space or rightN.Left - space.
        /// </summary>
        private Point centerTopToLeft()
        {
            int space = this.getSpace();
            int mid;
            Point right, left, top;
            Node rightN, leftN;
            if (this.ConnectFromSide == ConnectionSide.LEFT)
            {
                rightN = this.From;
                right = this.ConnectFromPoint;
                leftN = this.To;
                left = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.LEFT)
            {
                rightN = this.To;
                right = this.ConnectToPoint;
                leftN = this.From;
                left = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3;

            pt1 = new Point(left.X, left.Y - space);
            if (left.X < right.X && left.Y > right.Y)
            {//右上から右下へいく時
                pt1 = new Point(pt1.X, right.Y);

                // The segment from left up to pt1 shares left.X, so Direction becomes VERTICAL.
                this.setDirection(pt1, left);
                return new Point((pt1.X + left.X) / 2, (pt1.Y + left.Y) / 2);
            }
            else if (left.X < right.X && left.Y < right.Y &&
                leftN.Right < right.X)
            {
                mid = (leftN.Right + rightN.Left) / 2;
                pt2 = new Point(mid, left.Y - space);
            }
            else
            {
                if (right.X > leftN.Left - space)
                {
                    pt2 = new Point(leftN.Left - space, left.Y - space);
                }
                else
                {
                    pt2 = new Point(rightN.Left - space, left.Y - space);
                }
            }
            this.setDirection(pt1, pt2);
            return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
        }

        /// <summary>
        /// Uses the same tests as drawTopToRight. In the one-bend case it returns the midpoint of
        /// the horizontal run into the RIGHT-side end; otherwise it returns the midpoint of the
        /// pt1-to-pt2 segment.
        /// </summary>
        private Point centerTopToRight()
        {
            int space = this.getSpace();
            int mid = 0;
            int dist = 0;
            Point left, right, bottom;
            Node leftN, rightN;
            if (this.ConnectFromSide == ConnectionSide.RIGHT)
            {
                leftN = this.From;
                left = this.ConnectFromPoint;
                rightN = this.To;
                right = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.RIGHT)
            {
                leftN = this.To;
                left = this.ConnectToPoint;
                rightN = this.From;
                right = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3;

            pt1 = new Point(right.X, right.Y - space);
            if (right.X > left.X && right.Y > left.Y)
            {
                pt1 = new Point(pt1.X, left.Y);

                this.setDirection(pt1, left);
                return new Point((pt1.X + left.X) / 2, (pt1.Y + left.Y) / 2);
            }
            else if (left.X < right.X && left.Y > right.Y && rightN.Left > left.X)
            {
                mid = (rightN.Right + leftN.Left) / 2;
                pt2 = new Point(mid, right.Y - space);
                pt3 = new Point(mid, left.Y);
            }
            else
            {
                if (left.X < rightN.Right + space)
                {
                    pt2 = new Point(rightN.Right + space, right.Y - space);
                    pt3 = new Point(pt2.X, left.Y);
                }
                else
                {
                    mid = (leftN.Bottom + rightN.Top) / 2;
                    dist = rightN.Top - leftN.Bottom;
                    if (dist >= space)//真ん中に十分なスペースがある場合はそこを通過
                    {
                        pt1 = new Point(pt1.X, mid);
                        pt2 = new Point(left.X + space, mid);
                    }
                    else//真ん中が足りない場合は上ノードを迂回する。
                    {
                        if (rightN.Top > leftN.Top)
                        {
                            pt1 = new Point(pt1.X, leftN.Top - space);
                        }
                        pt2 = new Point(leftN.Right + space, pt1.Y);
                    }
                    pt3 = new Point(pt2.X, left.Y);
                }
            }
            this.setDirection(pt1, pt2);
            return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
        }

        /// <summary>
        /// In the stacked case it picks the horizontal run along the midline between the nodes. On
        /// both detours it picks the vertical run between pt2 and pt3 that passes beside or between
        /// the nodes.
        /// </summary>
        private Point centerTopToBottom()
        {
            int space = this.getSpace();
            int mid = 0;
            int dist = 0;
            Point up, down, right, left, pt5;
            Node upN, downN;
            if (this.ConnectFromSide == ConnectionSide.BOTTOM)
            {
                upN = this.From;
                up = this.ConnectFromPoint;
                downN = this.To;
                down = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.BOTTOM)
            {
                upN = this.To;
                up = this.ConnectToPoint;
                downN = this.From;
                down = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4, pt6;

            pt1 = new Point(down.X, down.Y - space);
            if (down.Y > up.Y)//真下から伸びてくる時
            {
                mid = (downN.Top + upN.Bottom) / 2;
                pt1 = new Point(pt1.X, mid);
                pt2 = new Point(up.X, mid);
                this.setDirection(pt1, pt2);
                return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
            }
            else if (down.X > up.X)//斜め上から伸びてくる時
            {
                mid = (downN.Left + upN.Right) / 2;
                dist = mid - upN.Right;
                if (dist >= space)
                {
                    pt2 = new Point(mid, down.Y - space);
                    pt3 = new Point(mid, up.Y + space);
                }
                else
                {
                    pt2 = new Point(upN.Left - space, down.Y - space);
                    pt3 = new Point(upN.Left - space, upN.Bottom + space);
                }
            }
            else
            {
                mid = (downN.Right + upN.Left) / 2;
                dist = upN.Left - mid;
                if (dist >= space)
                {
                    pt2 = new Point(mid, down.Y - space);
                    pt3 = new Point(mid, up.Y + space);
                }
                else
                {
                    pt2 = new Point(upN.Right + space, down.Y - space);
                    pt3 = new Point(upN.Right + space, upN.Bottom + space);
                }
            }
            // pt2 and pt3 share their X in both detour layouts, so Direction ends up VERTICAL
            // here.
            this.setDirection(pt2, pt3);
            return new Point((pt2.X + pt3.X) / 2, (pt2.Y + pt3.Y) / 2);
        }

        /// <summary>
        /// On the detour it picks the horizontal run above or below firstN, from pt2 to pt3. On the
        /// direct path it picks the vertical run at first.X - space.
        /// </summary>
        private Point centerLeftToLeft()
        {
            int space = this.getSpace();
            int mid;
            Point first, second;
            Node firstN, secondN;
            Point pt1, pt2, pt3, pt4, pt5;

            if (this.ConnectFromPoint.X < this.ConnectToPoint.X)
            {
                first = this.ConnectFromPoint;
                second = this.ConnectToPoint;
                firstN = this.From;
                secondN = this.To;
            }
            else
            {
                first = this.ConnectToPoint;
                second = this.ConnectFromPoint;
                firstN = this.To;
                secondN = this.From;
            }

            pt1 = new Point(first.X - space, first.Y);
            if (firstN.Top - space <= second.Y && second.Y <= firstN.Bottom + space)
            {
                mid = (firstN.Right + secondN.Left) / 2;
                if (first.Y < second.Y)
                {
                    pt2 = new Point(first.X - space, firstN.Bottom + space);
                    pt3 = new Point(mid, firstN.Bottom + space);
                }
                else
                {
                    pt2 = new Point(first.X - space, firstN.Top - space);
                    pt3 = new Point(mid, firstN.Top - space);
                }
                this.setDirection(pt2, pt3);
                return new Point((pt2.X + pt3.X) / 2, (pt2.Y + pt3.Y) / 2);
            }
            else
            {
                pt2 = new Point(first.X - space, second.Y);
                this.setDirection(pt1, pt2);
                return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
            }
        }

        /// <summary>
        /// In the one-bend case it picks the vertical segment at the bottom end's X. Otherwise it
        /// picks the vertical run between pt1 and pt2: beside the LEFT-side end, in the middle
        /// column, or left of both nodes, following drawLeftToBottom's branches.
        /// </summary>
        private Point centerLeftToBottom()
        {
            int space = this.getSpace();
            int mid;
            Point up, left;
            Node upN, leftN;
            if (this.ConnectFromSide == ConnectionSide.BOTTOM)
            {
                leftN = this.From;
                left = this.ConnectFromPoint;
                upN = this.To;
                up = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.BOTTOM)
            {
                leftN = this.To;
                left = this.ConnectToPoint;
                upN = this.From;
                up = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が下のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4;

            if (up.Y > left.Y + space)
            {
                if (left.X > upN.Left - space)
                {
                    mid = (leftN.Bottom + upN.Top) / 2;
                    pt1 = new Point(up.X - space, up.Y);
                    pt2 = new Point(up.X - space, mid);
                }
                else
                {
                    pt1 = new Point(left.X, up.Y);

                    this.setDirection(left, pt1);
                    return new Point((left.X + pt1.X) / 2, (left.Y + pt1.Y) / 2);
                }
            }
            else
            {
                mid = (upN.Left + leftN.Right) / 2;
                if (leftN.Right <= upN.Left)
                {
                    pt1 = new Point(mid, up.Y);
                    pt2 = new Point(mid, left.Y + space);
                    this.setDirection(pt1, pt2);
                    return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
                }
                else
                {
                    if (leftN.Left <= upN.Left - space)
                    {
                        pt1 = new Point(leftN.Left - space, up.Y);
                    }
                    else
                    {
                        pt1 = new Point(upN.Left - space, up.Y);
                    }
                    if (left.Y + space > upN.Bottom + space)
                    {
                        pt2 = new Point(pt1.X, left.Y + space);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, upN.Bottom + space);
                    }
                }
            }
            this.setDirection(pt1, pt2);
            return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
        }

        /// <summary>
        /// In the facing layout it picks the vertical run, including Shift. Otherwise it picks the
        /// horizontal row between pt2 and pt3 that crosses between or around the nodes.
        /// </summary>
        private Point centerLeftToRight()
        {
            int space = this.getSpace();
            int mid;
            int dist = 0;
            Point left, right;
            Node leftN, rightN;
            if (this.ConnectFromSide == ConnectionSide.LEFT)
            {
                leftN = this.From;
                left = this.ConnectFromPoint;
                rightN = this.To;
                right = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.LEFT)
            {
                leftN = this.To;
                left = this.ConnectToPoint;
                rightN = this.From;
                right = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が左のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4, pt5;

            if (left.X > right.X)//右から出て行く
            {
                mid = (rightN.Right + leftN.Left) / 2 + this.shift;
                pt1 = new Point(mid, right.Y);
                pt2 = new Point(pt1.X, left.Y);

                this.setDirection(pt1, pt2);
                return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
            }
            else
            {
                pt1 = new Point(right.X + space, right.Y);
                if (left.Y < right.Y)
                {
                    mid = (leftN.Bottom + rightN.Top) / 2;
                    dist = mid - leftN.Bottom;     //真ん中が十分かどうか判定
                    if (dist >= space)
                    {
                        pt2 = new Point(pt1.X, mid);
                        pt3 = new Point(left.X - space, pt2.Y);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, rightN.Bottom + space);
                        if (left.X - space < rightN.Left - space)
                        {
                            pt3 = new Point(left.X - space, pt2.Y);
                        }
                        else
                        {
                            pt3 = new Point(rightN.Left - space, pt2.Y);
                        }
                    }
                }
                else
                {
                    mid = (leftN.Top + rightN.Bottom) / 2;
                    dist = mid - rightN.Bottom;    //真ん中が十分かどうかを判定
                    if (dist >= space)
                    {
                        pt2 = new Point(pt1.X, mid);
                        pt3 = new Point(leftN.Left - space, pt2.Y);
                    }
                    else
                    {
                        pt2 = new Point(pt1.X, rightN.Top - space);
                        if (left.X - space > rightN.Left - space)
                        {
                            pt3 = new Point(rightN.Left - space, pt2.Y);
                        }
                        else
                        {
                            pt3 = new Point(left.X - space, pt2.Y);
                        }
                    }
                }
                pt4 = new Point(pt3.X, left.Y);
                // pt2 and pt3 share their Y, so Direction becomes SIDEWAY for the around-the-nodes
                // routes.
                this.setDirection(pt2, pt3);
                return new Point((pt2.X + pt3.X) / 2, (pt2.Y + pt3.Y) / 2);
            }
        }

        /// <summary>
        /// Uses drawBottomToRight's tests. In the one-bend case it picks the vertical drop from the
        /// bottom end; otherwise it picks the pt2-to-pt3 vertical run.
        /// </summary>
        private Point centerBottomToRight()
        {
            int space = this.getSpace();
            int mid = 0;
            int dist = 0;
            Point down, right;
            Node downN, rightN;
            if (this.ConnectFromSide == ConnectionSide.BOTTOM)
            {
                downN = this.From;
                down = this.ConnectFromPoint;
                rightN = this.To;
                right = this.ConnectToPoint;
            }
            else if (this.ConnectToSide == ConnectionSide.BOTTOM)
            {
                downN = this.To;
                down = this.ConnectToPoint;
                rightN = this.From;
                right = this.ConnectFromPoint;
            }
            else
            {
                throw new Exception("接続点が下のノードが見つかりません。");
            }
            Point pt1, pt2, pt3, pt4;

            pt1 = new Point(down.X, down.Y + space);
            if (down.X > right.X && down.Y < right.Y)
            {
                pt1 = new Point(pt1.X, right.Y);
                this.setDirection(down, pt1);
                return new Point((down.X + pt1.X) / 2, (down.Y + pt1.Y) / 2);
            }
            else if (right.X < down.X && right.Y < down.Y && downN.Left > rightN.Right)
            {
                mid = (downN.Left + rightN.Right) / 2;
                pt2 = new Point(mid, down.Y + space);
                pt3 = new Point(mid, right.Y);
            }
            else
            {
                if (right.X < downN.Right + space)
                {
                    pt2 = new Point(downN.Right + space, down.Y + space);
                    pt3 = new Point(pt2.X, right.Y);
                }
                else
                {
                    mid = (rightN.Top + downN.Bottom) / 2;
                    dist = rightN.Top - downN.Bottom;       //真ん中が十分かどうかを判定
                    if (dist >= space)//真ん中が十分がどうか
                    {
                        pt1 = new Point(pt1.X, mid);
                        pt2 = new Point(right.X + space, mid);
                    }
                    else//真ん中が足りないので迂回する。
                    {
                        if (downN.Bottom < rightN.Bottom)
                        {
                            pt1 = new Point(pt1.X, rightN.Bottom + space);
                        }
                        pt2 = new Point(rightN.Right + space, pt1.Y);
                    }
                    pt3 = new Point(pt2.X, right.Y);
                }
            }
            this.setDirection(pt2, pt3);
            return new Point((pt2.X + pt3.X) / 2, (pt2.Y + pt3.Y) / 2);
        }


        /// <summary>
        /// On the detour it picks the vertical run beside lowerN, from pt2 to pt3. On the direct
        /// path it picks the horizontal run below both ends.
        /// </summary>
        private Point centerBottomToBottom()
        {
            int space = this.getSpace();
            int mid;
            Point upper, lower;
            Node upperN, lowerN;
            Point pt1, pt2, pt3, pt4, pt5;

            if (this.ConnectFromPoint.Y < this.ConnectToPoint.Y)
            {
                upper = this.ConnectFromPoint;
                upperN = this.From;
                lower = this.ConnectToPoint;
                lowerN = this.To;
            }
            else
            {
                upper = this.ConnectToPoint;
                upperN = this.To;
                lower = this.ConnectFromPoint;
                lowerN = this.From;
            }

            pt1 = new Point(lower.X, lower.Y + space);
            if (lowerN.Left - space <= upper.X && upper.X <= lowerN.Right + space)
            {
                mid = (upperN.Bottom + lowerN.Top) / 2;
                if (lower.X < upper.X)
                {
                    pt2 = new Point(lowerN.Right + space, lower.Y + space);
                    pt3 = new Point(lowerN.Right + space, mid);
                }
                else
                {
                    pt2 = new Point(lowerN.Left - space, lower.Y + space);
                    pt3 = new Point(lowerN.Left - space, mid);
                }
                this.setDirection(pt2, pt3);
                return new Point((pt2.X + pt3.X) / 2, (pt2.Y + pt3.Y) / 2);
            }
            else
            {
                pt2 = new Point(upper.X, lower.Y + space);

                this.setDirection(pt1, pt2);
                return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
            }
        }


        /// <summary>
        /// On the detour it picks the horizontal run above or below rightN, from pt2 to pt3. On the
        /// direct path it picks the vertical run at right.X + space.
        /// </summary>
        private Point centerRightToRight()
        {
            int space = this.getSpace();
            int mid;
            Point left, right;
            Node leftN, rightN;
            Point pt1, pt2, pt3, pt4, pt5;

            if (this.ConnectFromPoint.X < this.ConnectToPoint.X)
            {
                left = this.ConnectFromPoint;
                right = this.ConnectToPoint;
                leftN = this.From;
                rightN = this.To;
            }
            else
            {
                left = this.ConnectToPoint;
                right = this.ConnectFromPoint;
                leftN = this.To;
                rightN = this.From;
            }

            pt1 = new Point(right.X + space, right.Y);
            if (rightN.Top - space <= left.Y && left.Y <= rightN.Bottom + space)
            {
                mid = (rightN.Right + leftN.Left) / 2;
                if (right.Y < left.Y)
                {
                    pt2 = new Point(right.X + space, rightN.Bottom + space);
                    pt3 = new Point(mid, rightN.Bottom + space);
                }
                else
                {
                    pt2 = new Point(right.X + space, rightN.Top - space);
                    pt3 = new Point(mid, rightN.Top - space);
                }
                pt4 = new Point(mid, left.Y);
                this.setDirection(pt2, pt3);
                return new Point((pt2.X + pt3.X) / 2, (pt2.Y + pt3.Y) / 2);
            }
            else
            {
                pt2 = new Point(right.X + space, left.Y);

                this.setDirection(pt1, pt2);
                return new Point((pt1.X + pt2.X) / 2, (pt1.Y + pt2.Y) / 2);
            }
        }

        /// <summary>
        /// Clearance in pixels between a route and the nodes it passes: 30 for aggregations, whose
        /// 30-pixel diamond sits outside To's edge, and 20 otherwise. initConnectSide also uses it
        /// to widen To's edges when classifying an aggregation end.
        /// </summary>
        private int getSpace()
        {
            if (ConnectionType.Aggregation == this.ConnectType)
            {//集約の場合は
                return 30;  //おおめに
            }
            else
            {
                return 20;
            }
        }
        #endregion  //当たり判定と中心点

        /// <summary>
        /// 二項間に接続点を設定
        /// </summary>
        public override void initConnectPoint()
        {
            // Rebuilds both end points from side and slot in three steps. First it sets the
            // coordinate along the side, 25 pixels per slot from the node's Location. Next it
            // snaps the other coordinate onto the side's edge. Last, for aggregations only, it
            // pushes the To point 30 pixels outward. That push must come after the snap, which
            // would otherwise pull the point back onto the edge.
            int space;  //スペース
            if (ConnectFromSide == ConnectionSide.TOP || ConnectFromSide == ConnectionSide.BOTTOM)
            {//始点位置が上辺・下辺にある場合
                space = 25;  //スペースをセット
                // For a TOP or BOTTOM side, From.Location.X 100 and slot 3 give X 175. Y is kept
                // for now and fixed by the snap below.
                ConnectFromPoint = new Point(From.Location.X + space * (int)fromConnectionRange, ConnectFromPoint.Y);
            }
            else if (ConnectFromSide == ConnectionSide.LEFT || ConnectFromSide == ConnectionSide.RIGHT)
            {
                space = 25;  //スペースをセット
                // For a LEFT or RIGHT side the slot moves the end down from From.Location.Y, and X
                // waits for the snap.
                ConnectFromPoint = new Point(ConnectFromPoint.X, From.Location.Y + space * (int)fromConnectionRange);
            }
            else
            {
                throw new Exception("from接続点が不正です。");
            }

            // The same placement applies to To, using toConnectionRange. For aggregations this
            // uses the slot taken from To's real edge, before any offset.
            if (ConnectToSide == ConnectionSide.TOP || ConnectToSide == ConnectionSide.BOTTOM)
            {
                space = 25;  //スペースをセット
                ConnectToPoint = new Point(To.Location.X + space * (int)toConnectionRange, ConnectToPoint.Y);
            }
            else if (ConnectToSide == ConnectionSide.LEFT || ConnectToSide == ConnectionSide.RIGHT)
            {
                space = 25;  //スペースをセット
                ConnectToPoint = new Point(ConnectToPoint.X, To.Location.Y + space * (int)toConnectionRange);
            }
            else
            {
                throw new Exception("to接続点が不正です。");
            }

            // The snap writes only when the coordinate differs, so a point already on the edge
            // keeps the value set above.
            switch (ConnectFromSide)
            {
                case ConnectionSide.TOP:
                    //from.Topに接続されているかどうか
                    if (base.ConnectFromPoint.Y != From.Top)
                    {//違っていたら
                        base.ConnectFromPoint = new Point(base.ConnectFromPoint.X, From.Top);//接続点を補正
                    }
                    break;
                case ConnectionSide.BOTTOM:
                    //from.Bottomに接続されているかどうか
                    if (base.ConnectFromPoint.Y != From.Bottom)
                    {//違っていたら
                        base.ConnectFromPoint = new Point(base.ConnectFromPoint.X, From.Bottom);//接続点を補正
                    }
                    break;
                case ConnectionSide.RIGHT:
                    //from.Rightに接続されているかどうか
                    if (base.ConnectFromPoint.X != From.Right)
                    {//違っていたら
                        base.ConnectFromPoint = new Point(From.Right, base.ConnectFromPoint.Y);//接続点を補正
                    }
                    break;
                case ConnectionSide.LEFT:
                    //from.Leftに接続されているかどうか
                    if (base.ConnectFromPoint.X != From.Left)
                    {//違っていたら
                        base.ConnectFromPoint = new Point(From.Left, base.ConnectFromPoint.Y);//接続点を補正
                    }
                    break;
            }

            // Snapping To's point onto its real edge also clears any 30-pixel aggregation offset
            // left by an earlier call, so repeated calls do not stack offsets.
            switch (ConnectToSide)
            { 
                case ConnectionSide.TOP:
                    //to.Topに接続されているかどうか
                    if (base.ConnectToPoint.Y != To.Top)
                    {//違っていたら
                        base.ConnectToPoint = new Point(base.ConnectToPoint.X, To.Top);//接続点を補正
                    }
                    break;
                case ConnectionSide.BOTTOM:
                    //to.Bottomに接続されているかどうか
                    if (base.ConnectToPoint.Y != To.Bottom)
                    {//違っていたら
                        base.ConnectToPoint = new Point(base.ConnectToPoint.X, To.Bottom);//接続点を補正
                    }
                    break;
                case ConnectionSide.RIGHT:
                    //to.Rightに接続されているかどうか
                    if (base.ConnectToPoint.X != To.Right)
                    {//違っていたら
                        base.ConnectToPoint = new Point(To.Right, base.ConnectToPoint.Y);//接続点を補正
                    }
                    break;
                case ConnectionSide.LEFT:
                    //to.Leftに接続されているかどうか
                    if (base.ConnectToPoint.X != To.Left)
                    {//違っていたら
                        base.ConnectToPoint = new Point(To.Left, base.ConnectToPoint.Y);//接続点を補正
                    }
                    break;

            }

            // The To point ends up 30 pixels beyond To's edge, matching the diamond length in
            // drawAggregation and the widened edges that initConnectSide tests.
            if (this.ConnectType == ConnectionType.Aggregation)
            {//connectTypeが集約の場合
                switch (ConnectToSide)
                {//接続先の接続辺がどこにあるか
                    case ConnectionSide.TOP:
                        //Toの上にくる。
                        base.ConnectToPoint = new Point(base.ConnectToPoint.X, base.ConnectToPoint.Y - 30);
                        break;
                    case ConnectionSide.BOTTOM:
                        //Toの下にくる。
                        base.ConnectToPoint = new Point(base.ConnectToPoint.X, base.ConnectToPoint.Y + 30);
                        break;
                    case ConnectionSide.RIGHT:
                        //Toの右にくる。
                        base.ConnectToPoint = new Point(base.ConnectToPoint.X + 30, base.ConnectToPoint.Y);
                        break;
                    case ConnectionSide.LEFT:
                        //Toの左にくる。
                        base.ConnectToPoint = new Point(base.ConnectToPoint.X - 30, base.ConnectToPoint.Y);
                        break;
                }
            }
        }

        /// <summary>
        /// 二項間に始端終端の方向を設定
        /// </summary>
        public virtual void initConnectSide()
        {
            // Classifies each end point by the node edge it lies on, then derives the slots that
            // initConnectPoint needs. A point on no edge throws, so callers must pass exact edge
            // coordinates.
            int topEdge, bottomEdge, rightEdge, leftEdge;   //上辺、下辺、左辺、右辺のスペース
            Point newPoint;                                     //新しく作る座標

            // Tests run in the order top, bottom, left, right, so a corner point counts as TOP or
            // BOTTOM rather than LEFT or RIGHT.
            if (ConnectFromPoint.Y == From.Top)
            {
                this.ConnectFromSide = ConnectionSide.TOP;
            }
            else if (ConnectFromPoint.Y == From.Bottom)
            {
                this.ConnectFromSide = ConnectionSide.BOTTOM;
            }
            else if (ConnectFromPoint.X == From.Left)
            {
                this.ConnectFromSide = ConnectionSide.LEFT;
            }
            else if (ConnectFromPoint.X == From.Right)
            {
                this.ConnectFromSide = ConnectionSide.RIGHT;
            }
            else
            {
                throw new Exception("接続点が判定できません。");
            }

            //接続先の座標を判定
            topEdge = To.Top;          //上辺のY座標
            bottomEdge = To.Bottom;    //下辺のY座標
            rightEdge = To.Right;      //右辺のX座標
            leftEdge = To.Left;        //左辺のX座標

            #region 辺の空間を集約だったら広げる
            // For aggregations the To point sits getSpace (30) pixels outside the edge, so each
            // edge is pushed out by the same amount before the comparison. A point at To.Top - 30
            // is then recognised as TOP.
            if (this.ConnectType == ConnectionType.Aggregation)
            {//集約の場合
                topEdge -= this.getSpace();     //上辺のY座標
                bottomEdge += this.getSpace();  //下辺のY座標
                rightEdge += this.getSpace();   //右辺のX座標
                leftEdge -= this.getSpace();    //左辺のX座標
            }
            #endregion

            // Same order as for From: a point on a corner of the widened outline is classified as
            // TOP or BOTTOM first.
            if (ConnectToPoint.Y == topEdge)
            {
                this.ConnectToSide = ConnectionSide.TOP;
            }
            else if (ConnectToPoint.Y == bottomEdge)
            {
                this.ConnectToSide = ConnectionSide.BOTTOM;
            }
            else if (ConnectToPoint.X == leftEdge)
            {
                this.ConnectToSide = ConnectionSide.LEFT;
            }
            else if (ConnectToPoint.X == rightEdge)
            {
                this.ConnectToSide = ConnectionSide.RIGHT;
            }
            else
            {
                throw new Exception("接続点が判定できません。");
            }


            //自分が接続している方向
            this.fromConnectionRange = (From as ClassNode).getConnectionRange(ConnectFromPoint) + 1;

            //相手の接続点の座標
            newPoint = ConnectToPoint;
            // getConnectionRange is given a point on To's real edge, so for aggregations the
            // outward offset is undone first: a TOP point at To.Top - 30 moves back down by 30.
            // Both slots are the returned value plus one, the form initConnectPoint multiplies by
            // 25.
            if (this.ConnectType == ConnectionType.Aggregation)
            {//集約だったらToの接続点の座標が変わります。

                switch (this.ConnectToSide)
                {
                    case ConnectionSide.TOP:
                        newPoint = new Point(ConnectToPoint.X, ConnectToPoint.Y + this.getSpace());//Toの上にくる。
                        break;
                    case ConnectionSide.BOTTOM:
                        newPoint = new Point(ConnectToPoint.X, ConnectToPoint.Y - this.getSpace());//Toの下にくる。
                        break;
                    case ConnectionSide.RIGHT:
                        newPoint = new Point(ConnectToPoint.X - this.getSpace(), ConnectToPoint.Y);//Toの右にくる。
                        break;
                    case ConnectionSide.LEFT:
                        newPoint = new Point(ConnectToPoint.X + this.getSpace(), ConnectToPoint.Y);//Toの左にくる。
                        break;
                }
            }
            //相手がどっちから接続しているか
            this.toConnectionRange = (To as ClassNode).getConnectionRange(newPoint) + 1;
        }

        /// <summary>
        /// Draws Name next to the route centre, and does nothing when Name is null or empty.
        /// Direction is tested before Center is read in this call, so it reflects the previous
        /// Center read. A value of 0, before any read, falls to the vertical placement.
        /// </summary>
        public void drawConnectorName(Graphics g)
        {
            if (this.Name == null || this.Name == "")
            {
                return;
            }
            StringFormat strFormat;     //フォーマット
            Point namePoint;              //コネクタの名前所

            // Width estimate of 6 pixels per character plus two. A four-letter name gives cnt 6,
            // so beside a vertical centre segment the name starts 36 pixels left of the centre.
            int cnt = Name.Length + 2;

            // A horizontal centre segment puts the name's top-left corner on the centre point, so
            // the text hangs just below the line.
            if (direction == (int)DirectionConst.SIDEWAY)//槍が横になったら
            {
                // Center is read twice here, and each read reruns initConnectPoint and the whole
                // centre computation.
                namePoint = new Point(this.Center.X, this.Center.Y);  //名前所を中央に
            }
            else
            {
                //コネクタの名前所を設定
                namePoint = new Point(this.Center.X - cnt * 6, this.Center.Y);
            }

            //フォーマットを作る
            strFormat = new StringFormat();
            // Near alignment makes namePoint the top-left corner of the text, which the offsets
            // above assume.
            strFormat.LineAlignment = StringAlignment.Near;
            strFormat.Alignment = StringAlignment.Near;

            //描画
            g.DrawString(this.Name, From.DrawFont, new SolidBrush(From.ForeColor), namePoint, strFormat);
        }

        /// <summary>
        /// Works like the one-argument form but moves the name away from nodePt. Beside a
        /// horizontal centre segment it lifts the name 18 pixels when nodePt is below the centre.
        /// Beside a vertical segment it puts the name left of the line when nodePt is to the right,
        /// and 18 pixels right of the line otherwise.
        /// </summary>
        public void drawConnectorName(Graphics g,Point nodePt)
        {
            if (this.Name == null || this.Name == "")
            {
                return;
            }
            StringFormat strFormat;     //フォーマット
            Point namePoint;              //コネクタの名前所

            int cnt = Name.Length + 2;

            //もっとも操作ノードに近ければ中央より離す
            if (direction == (int)DirectionConst.SIDEWAY)//槍が横になったら
            {
                // A nodePt exactly level with the centre keeps the name on the centre point, below
                // the line.
                if (nodePt.Y > this.Center.Y)
                {
                    namePoint = new Point(this.Center.X, this.Center.Y - 18);  //名前所を中央に
                }
                else
                {
                    namePoint = new Point(this.Center.X, this.Center.Y);  //名前所を中央に
                }
            }
            else
            {
                //コネクタの名前所を設定
                if (nodePt.X > this.Center.X)
                {
                    // Same left shift as the one-argument form: a four-letter name starts 36
                    // pixels left of the centre, ending before the vertical line.
                    namePoint = new Point(this.Center.X - cnt * 6, this.Center.Y);
                }
                else
                {
                    namePoint = new Point(this.Center.X + 18, this.Center.Y);
                }
            }

            //フォーマットを作る
            strFormat = new StringFormat();
            strFormat.LineAlignment = StringAlignment.Near;
            strFormat.Alignment = StringAlignment.Near;

            //描画
            g.DrawString(this.Name, From.DrawFont, new SolidBrush(From.ForeColor), namePoint, strFormat);
        }
    }
}

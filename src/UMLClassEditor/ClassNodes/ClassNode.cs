/*
 * Draws a resizable box with a bold name row over stacked argument rows, where each argument is
 * either a plain string or a Term drawn recursively as a name column beside its own argument rows.
 * SizeSet measures names and nested Term names in characters and turns them into a pixel size,
 * while GetNameAndArgumentsHeight and GetArgumentsHeight count wrapped lines. All wrapping goes
 * through InsertString, LeftB and CountString. Each drawMain rebuilds attLocationList with the
 * rectangle and object of every drawn part, and getAttributeName and getAttributeTermList read
 * that list for hit testing. The fields glbArgMaxLength, glbArgIndex, glbArgLenAry and argLen
 * carry state between these recursive calls, so callers set or reset them in a fixed order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Xml.Serialization;

using ElriBex.ChartControl;
using ElriBex.ChartControl.Nodes;
using ElriBex.PrologTracer;

namespace ElriBex.UMLClassEditor.ClassNodes
{
    public class ClassNode : Node, ICloneable
    {
        /// <summary>
        /// Bit flags held in expressiveness; the two may be combined, so valid values run from 0 to
        /// 3.
        /// </summary>
        public const byte DISJOINT = 0x01;
        public const byte COMPLETE = 0x02;

        /// <summary>
        /// Wrap limit used throughout: names and arguments longer than this are wrapped and width
        /// counts are capped at it. InsertString receives it, giving a budget of 28 code page 932
        /// bytes per line.
        /// </summary>
        public const int LINEBREAK = 14;

        private byte expressiveness = 0x00;

        private string rootNodeGUID;

        private bool selectable;
        private bool visibleConnectIcon = false;
        protected bool fail = false;
        /// <summary>
        /// Largest character width seen so far; ArgLen only ever raises it and nothing here resets
        /// it, so repeated SizeSet calls never shrink the width they compute.
        /// </summary>
        private int argLen = 0;
        /// <summary>
        /// Character width of the name column for the next DrawArguments call; callers set it
        /// before each call and the recursion overwrites it.
        /// </summary>
        private int glbArgMaxLength;
        /// <summary>
        /// Current nesting depth while getArgLength walks a Term, used as the index into
        /// glbArgLenAry.
        /// </summary>
        private int glbArgIndex = 0;


        /// <summary>
        /// One hit-test entry: the rectangle drawn, the text shown in it, and the object
        /// getAttributeName hands back for it.
        /// </summary>
        private struct AttLocation
        {
            public Rectangle rec;
            public string name;
            public object term;

            public AttLocation(Rectangle _rec, string _name, object _term)
            {
                this.rec = _rec;
                this.name = _name;
                this.term = _term;
            }
        }


        private string name = "";
        private List<Object> argumentList = new List<Object>();
        /// <summary>
        /// Rebuilt on every drawMain in drawing order: the name first, then the arguments depth
        /// first.
        /// </summary>
        private List<AttLocation> attLocationList = new List<AttLocation>();
        private Font drawFont = new Font("Arial", 8);
        private Font drawFontU = new Font("Arial", 8, FontStyle.Bold | FontStyle.Underline);
        private Font drawFontZ = new Font("ＭＳゴシック", 18);
        private Font drawFontB = new Font("Arial", 8, FontStyle.Bold);

        /// <summary>
        /// Four by three counter tables, zeroed in the constructor.
        /// </summary>
        int[,] connectorFromCount = new int[4, 3];

        [XmlIgnore]
        int[,] connectorToCount = new int[4, 3];

        /// <summary>
        /// Centered format used for argument text; drawMain uses its own local format for the name.
        /// </summary>
        protected StringFormat sfc = new StringFormat();
        private Size fittedSize = new Size();
        /// <summary>
        /// Cleared after the first drawMain, so that paint is the only one that aligns widths with
        /// parent and children and fixes MinimumSize.
        /// </summary>
        bool firstDraw = true;

        /// <summary>
        /// Widest Term name found at each nesting depth by getArgLength, indexed by depth; SizeSet
        /// sums the entries.
        /// </summary>
        private ArrayList glbArgLenAry = new ArrayList();
        /// <summary>
        /// Starts resizable at 100 by 100 with a fresh GUID string as ID; argument text is centered
        /// both ways.
        /// </summary>
        public ClassNode()
            : base()
        {
            this.IsResize = true;
            this.Size = new Size(100, 100);
            this.ID = Guid.NewGuid().ToString();

            initConnectingPoint();

            //変数の初期化
            int x, y;
            for (x = 0; x < connectorFromCount.GetLength(0); x++)
            {
                for (y = 0; y < connectorToCount.GetLength(1); y++)
                {
                    connectorFromCount[x, y] = 0;
                    connectorToCount[x, y] = 0;
                }
            }
            sfc.LineAlignment = StringAlignment.Center;
            sfc.Alignment = StringAlignment.Center;
        }

        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        public List<Object> ArgumentList
        {
            get { return this.argumentList; }
            set { this.argumentList = value; }
        }
        /// <summary>
        /// Raises argLen to len when larger and ignores smaller values, so calls with 5, 3 and 8
        /// leave 8.
        /// </summary>
        public void ArgLen(int len)
        {
            if (argLen < len)
            {
                argLen = len;
            }
        }

        [XmlIgnore]
        public bool VisibleConnectIcon
        {
            get { return this.visibleConnectIcon; }
            set { this.visibleConnectIcon = value; }
        }

        [XmlIgnore]
        public Font DrawFont
        {
            get { return this.drawFont; }
            set { this.drawFont = value; }
        }

        [XmlIgnore]
        public Font DrawFontU
        {
            get { return this.drawFontU; }
        }

        public byte Expressiveness
        {
            get { return this.expressiveness; }

            // Accepts only combinations of DISJOINT and COMPLETE; any value above 3 throws.
            set
            {
                if (value > (DISJOINT | COMPLETE))
                    throw new Exception("不正な表現力です。");

                this.expressiveness = value;
            }
        }

        [XmlIgnore]
        public bool Disjoint
        {
            get { if ((Expressiveness & DISJOINT) != 0x00) return true; else return false; }
            // Adds or subtracts the flag only when its bit differs, so the arithmetic acts as set
            // and clear: 2 becomes 3 on true and goes back to 2 on false.
            set
            {
                if (value)
                {
                    if ((Expressiveness & DISJOINT) == 0x00)
                        Expressiveness += ClassNode.DISJOINT;
                }
                else
                {
                    if ((Expressiveness & DISJOINT) != 0x00)
                        Expressiveness -= ClassNode.DISJOINT;
                }
            }
        }

        [XmlIgnore]
        public bool Complete
        {
            get { if ((Expressiveness & COMPLETE) != 0x00) return true; else return false; }
            // Same guarded add and subtract as Disjoint, so 1 becomes 3 on true.
            set
            {
                if (value)
                {
                    if ((Expressiveness & COMPLETE) == 0x00)
                        Expressiveness += ClassNode.COMPLETE;
                }
                else
                {
                    if ((Expressiveness & COMPLETE) != 0x00)
                        Expressiveness -= ClassNode.COMPLETE;
                }
            }
        }

        /// <summary>
        /// Gives "Disjoint Complete " for 3, each word followed by a space, and an empty string for
        /// 0.
        /// </summary>
        public String ExpressivenessString
        {
            get
            {
                string str = "";
                if ((Expressiveness & DISJOINT) != 0x00)
                    str += "Disjoint ";

                if ((Expressiveness & COMPLETE) != 0x00)
                    str += "Complete ";

                return str;
            }
        }

        [XmlIgnore]
        public int[,] ConnectorFromCount
        {
            get { return this.connectorFromCount; }
            set { this.connectorFromCount = value; }
        }

        [XmlIgnore]
        public int[,] ConnectorToCount
        {
            get { return this.connectorToCount; }
            set { this.connectorToCount = value; }
        }

        public bool Fail
        {
            get { return this.fail; }
            set { this.fail = value; }
        }

        public string RootNodeGUID
        {
            get { return this.rootNodeGUID; }
            set { this.rootNodeGUID = value; }
        }

        public bool Selectable
        {
            get { return this.selectable; }
            set { this.selectable = value; }
        }

        /// <summary>
        /// Paints this node's own box before base.Draw runs.
        /// </summary>
        public override void Draw(System.Drawing.Graphics g)
        {
            drawMain(g);
            base.Draw(g);
        }

        public void drawConnectIcon(System.Drawing.Graphics g)
        {

            int width = this.Size.Width / 4;
            int height = this.Size.Height / 4;

            for (int i = 1; i < 4; i++)
            {
            }
        }

        /// <summary>
        /// True when the node's own bounds or any child's bounds overlap rec. An invisible node
        /// never hits, but children are tested by their bounds alone, whatever their Visible value.
        /// </summary>
        public override bool NodeIntersectsWith(Rectangle rec)
        {
            bool intersectFlg = false;
            if (!this.Visible)
                return false;

            // 親の当たり判定
            intersectFlg = new Rectangle(this.Location, this.Size).IntersectsWith(rec);

            if (intersectFlg == true)
                return true;

            // 子の当たり判定
            foreach (Node child in this.Child)
            {
                intersectFlg = new Rectangle(child.Location, child.Size).IntersectsWith(rec);

                if (intersectFlg == true)
                    return true;
            }

            return intersectFlg;
        }

        /// <summary>
        /// Adds the name rows to the argument rows; one row is DrawFont.Size truncated plus 7
        /// pixels, which is 15 at size 8. The name only wraps past 28 bytes, so a 20-letter ASCII
        /// name adds no row while a 30-letter one adds one, giving 30 pixels for the name.
        /// </summary>
        public int GetNameAndArgumentsHeight()
        {
            int count;
            int height = ((int)this.DrawFont.Size + 7) * (1);
            if (this.Name.Length > LINEBREAK)
            {
                count = CountString(this.InsertString(this.Name, Environment.NewLine, LINEBREAK), Environment.NewLine);
                height = height + (((int)this.DrawFont.Size + 7) * (count));
            }
            return (this.GetArgumentsHeight() + height);
        }

        /// <summary>
        /// Sums the row heights of all arguments. A string counts its wrapped lines; a Term counts
        /// the larger of its GetRowHeight and its wrapped name lines, so its name column never
        /// overflows beside its arguments.
        /// </summary>
        public int GetArgumentsHeight()
        {
            int rowsOfAttribute = 0;
            int rows;
            int count;
            foreach (Object att in this.ArgumentList)
            {
                if (att is String)
                {
                    rows = 1;
                    string name = att.ToString();
                    if (name.Length > LINEBREAK)
                    {
                        int i = CountString(this.InsertString(name, Environment.NewLine, LINEBREAK), Environment.NewLine);
                        rows = rows + i;
                    }
                }
                else
                {
                    rows = ((Term)att).GetRowHeight(LINEBREAK);
                    // Wrapped name lines are the inserted newlines plus one.
                    count = CountString(InsertString(((Term)att).Name, Environment.NewLine, LINEBREAK), Environment.NewLine) + 1;
                    int termRows = ((Term)att).GetRowHeight(LINEBREAK);
                    if (count < termRows)
                    {
                        rows = termRows;
                    }
                    else
                    {
                        rows = count;
                    }
                }
                rowsOfAttribute += rows * ((int)this.DrawFont.Size + 7);
            }
            return rowsOfAttribute;
        }

        /// <summary>
        /// Draws one argument into attributeRc and records it for hit testing. A string is wrapped
        /// and centered. A Term gets a name box on the left and its arguments stacked in the
        /// remaining width through calls back into this method, so nested Terms produce nested
        /// columns.
        /// </summary>
        private void DrawArguments(System.Drawing.Graphics g, System.Drawing.Pen pen, Rectangle attributeRc, Object att)
        {
            g.DrawRectangle(pen, attributeRc);

            if (att is String)
            {
                string name = att.ToString();
                if (name.Length > LINEBREAK)
                {
                    name = this.InsertString(name, Environment.NewLine, LINEBREAK);
                }

                SolidBrush textBrush = new SolidBrush(this.ForeColor);
                g.DrawString(name, this.DrawFont, textBrush, attributeRc, sfc);
                textBrush.Dispose();

                this.attLocationList.Add(new AttLocation(attributeRc, name, att));
                return;
            }

            // The one-third width is replaced below in both branches.
            Rectangle atomRc = new Rectangle(attributeRc.Left, attributeRc.Top,
                                           attributeRc.Width / 3, attributeRc.Height);


            Term t = att as Term;
            string str = t.Name;

            if (t.Name.Length > LINEBREAK)
            {
                str = InsertString(str, Environment.NewLine, LINEBREAK);
                // The width comes from the caller's glbArgMaxLength, not from this name: a value
                // of 5 gives 5 * 12 + 20 = 80 pixels.
                atomRc.Width = glbArgMaxLength * 12 + 20;
            }
            else
            {
                atomRc.Width = glbArgMaxLength * 12 + 20;
            }

            g.DrawRectangle(pen, atomRc);
            SolidBrush nameBrush = new SolidBrush(this.ForeColor);
            g.DrawString(str, this.DrawFont, nameBrush, atomRc, sfc);
            nameBrush.Dispose();

            this.attLocationList.Add(new AttLocation(atomRc, str, att));

            int tmpY = atomRc.Top;
            // Arguments take the width left over beside the name box.
            int argsWidth = attributeRc.Width - atomRc.Width;
            int width = 0;
            int argHeight;
            int rows;
            Rectangle attributeRc2;
            // A closed Term shows one row of "..." in place of its arguments, and glbArgMaxLength
            // becomes 3 for that string.
            if (((Term)att).AttributeClosed)
            {
                width = 3;
                argHeight = (int)DrawFont.Size + 7;
                attributeRc2 = new Rectangle(atomRc.Right, tmpY, argsWidth, argHeight);
                DrawArguments(g, pen, attributeRc2, "...");
                tmpY += attributeRc2.Height;
                this.glbArgMaxLength = width;
                return;
            }
            else
            {
                // Sets the width of this Term's own argument name column to the longest non-string
                // argument name, capped at 14, and stores it before the recursive calls read it.
                foreach (Object at in t.Args)
                {
                    if (!(at is String))
                    {
                        if (width < ((Term)at).Name.Length)
                            width = ((Term)at).Name.Length;

                        if (width > LINEBREAK)
                            width = LINEBREAK;
                    }
                }
                this.glbArgMaxLength = width;
            }

            // Pixels left over by dividing the height by the row count, for example 47 % 3 = 2;
            // the last argument gets them back below.
            int remainderHeight = atomRc.Height % t.GetRowHeight(LINEBREAK);
            {
                int count = 0;
                foreach (Object at in t.Args)
                {
                    count++;
                    argHeight = (int)DrawFont.Size + 7;
                    // A string argument gets its share of the box: the height divided by the total
                    // rows of all arguments, times its own rows. With height 60 and argument rows
                    // 1, 2 and 1, one row is 15 pixels, so a one-line string gets 15.
                    if (at is String)
                    {
                        rows = 1;
                        string sTmp = at.ToString();
                        if (sTmp.Length > LINEBREAK)
                        {
                            int cnt = CountString(this.InsertString(sTmp, Environment.NewLine, LINEBREAK), Environment.NewLine);
                            rows = rows + cnt;
                        }
                        argHeight = rows * ((int)this.DrawFont.Size + 7);
                        int nameRows = CountString(this.InsertString(((Term)att).Name, Environment.NewLine, LINEBREAK), Environment.NewLine) + 1;
                        int termRows = ((Term)att).GetRowHeight(LINEBREAK);
                        if (termRows < nameRows)
                        {
                            int totalArgRows = 0;
                            int thisArgRows = 0;
                            foreach (object tAt in t.Args)
                            {
                                if (tAt is String)
                                {
                                    totalArgRows += CountString(this.InsertString(tAt.ToString(), Environment.NewLine, LINEBREAK), Environment.NewLine) + 1;
                                    if (at == tAt)
                                    {
                                        thisArgRows = CountString(this.InsertString(tAt.ToString(), Environment.NewLine, LINEBREAK), Environment.NewLine) + 1;
                                    }
                                }
                                else
                                {
                                    // A Term argument counts the larger of its GetRowHeight and
                                    // its wrapped name lines, as in GetArgumentsHeight.
                                    totalArgRows += (((Term)tAt).GetRowHeight(LINEBREAK) < (CountString(this.InsertString(((Term)tAt).Name, Environment.NewLine, LINEBREAK), Environment.NewLine) + 1)) ? CountString(this.InsertString(((Term)tAt).Name, Environment.NewLine, LINEBREAK), Environment.NewLine) + 1 : ((Term)tAt).GetRowHeight(LINEBREAK);
                                    if (at == tAt)
                                    {
                                        thisArgRows = ((Term)tAt).GetRowHeight(LINEBREAK);
                                    }
                                }
                            }
                            // Divides before multiplying, so the per-row height is truncated
                            // first: 47 / 3 * 2 gives 30.
                            argHeight = attributeRc.Height / totalArgRows * (thisArgRows);

                        }
                        else
                        {
                            int totalArgRows = 0;
                            int thisArgRows = 0;
                            foreach (object tAt in t.Args)
                            {
                                if (tAt is String)
                                {
                                    totalArgRows += CountString(this.InsertString(tAt.ToString(), Environment.NewLine, LINEBREAK), Environment.NewLine) + 1;
                                    if (at == tAt)
                                    {
                                        thisArgRows = CountString(this.InsertString(tAt.ToString(), Environment.NewLine, LINEBREAK), Environment.NewLine) + 1;
                                    }
                                }
                                else
                                {
                                    totalArgRows += (((Term)tAt).GetRowHeight(LINEBREAK) < (CountString(this.InsertString(((Term)tAt).Name, Environment.NewLine, LINEBREAK), Environment.NewLine) + 1)) ? CountString(this.InsertString(((Term)tAt).Name, Environment.NewLine, LINEBREAK), Environment.NewLine) + 1 : ((Term)tAt).GetRowHeight(LINEBREAK);
                                    if (at == tAt)
                                    {
                                        thisArgRows = ((Term)tAt).GetRowHeight(LINEBREAK);
                                    }
                                }
                            }
                            argHeight = attributeRc.Height / totalArgRows * (thisArgRows);
                        }

                    }
                    else
                    {
                        // A Term argument takes its rows out of the parent's row count: with a
                        // 45-pixel box, 3 parent rows and 1 child row it gets 15. If it needs at
                        // least as many rows as the parent, it gets the full height when its name
                        // sets the count, or its own rows times one text row otherwise.
                        rows = ((Term)at).GetRowHeight(LINEBREAK);
                        int nameRows = CountString(this.InsertString(((Term)at).Name, Environment.NewLine, LINEBREAK), Environment.NewLine) + 1;
                        if (rows < nameRows)
                        {
                            rows = nameRows;
                            int termRows = t.GetRowHeight(LINEBREAK);
                            if (rows < termRows)
                            {
                                argHeight = attributeRc.Height / termRows * (rows);
                            }
                            else
                            {
                                argHeight = attributeRc.Height;
                            }
                        }
                        else
                        {
                            int termRows = t.GetRowHeight(LINEBREAK);
                            if (rows < termRows)
                            {
                                argHeight = attributeRc.Height / termRows * (rows);
                            }
                            else
                            {
                                argHeight = rows * ((int)this.DrawFont.Size + 7);
                            }
                        }
                    }
                    // Only the last argument absorbs remainderHeight.
                    if (count == t.Args.Count)
                    {
                        argHeight += remainderHeight;
                    }

                    attributeRc2 = new Rectangle(atomRc.Right, tmpY, argsWidth, argHeight);
                    DrawArguments(g, pen, attributeRc2, at);
                    tmpY += attributeRc2.Height;

                    // Restores this Term's column width after the recursive call overwrote it.
                    this.glbArgMaxLength = width;
                }
            }
        }

        /// <summary>
        /// Paints the box, the bold name row at the top, then each top-level argument as a
        /// full-width row below, rebuilding attLocationList along the way.
        /// </summary>
        private void drawMain(System.Drawing.Graphics g)
        {
            if (!Visible)
                return;

            Pen pen = new Pen(SystemColors.Highlight, 1f);

            // Selectable nodes get a red outline instead of the highlight color.
            if (this.selectable)
                pen.Color = Color.Red;

            Rectangle nameRc = new Rectangle(this.Location.X, this.Location.Y, this.Size.Width, (int)this.DrawFont.Size + 7);
            string name = Name;
            if (Name.Length > LINEBREAK)
            {
                int count = CountString(this.InsertString(name, Environment.NewLine, LINEBREAK), Environment.NewLine);
                name = this.InsertString(name, Environment.NewLine, LINEBREAK);
                // A name with n inserted newlines takes n + 1 rows.
                nameRc.Height = nameRc.Height * (count + 1);
            }

            SolidBrush brush = new SolidBrush(this.BackColor);
            g.FillRectangle(brush, new Rectangle(this.Location, this.Size));
            g.DrawRectangle(pen, new Rectangle(this.Location, this.Size));
            // This local format hides the centered field sfc, which DrawArguments keeps using.
            StringFormat sfc = new StringFormat();
            sfc.LineAlignment = StringAlignment.Near;
            sfc.Alignment = StringAlignment.Near;
            brush.Color = this.ForeColor;
            g.DrawString(name, this.drawFontB, brush, nameRc, sfc);

            this.attLocationList.Clear();
            // The name is recorded with the boolean true as its object, and getAttributeName
            // returns that value for a hit on the name.
            this.attLocationList.Add(new AttLocation(nameRc, name, true));
            sfc.Alignment = StringAlignment.Near;
            if (this.argumentList.Count >= 1)
            {
                int width = 0;
                // Top-level name column width: the longest Term name among the arguments, capped
                // at 14; strings do not count.
                foreach (object at in this.ArgumentList)
                {
                    if (!(at is String))
                    {
                        if (width < ((Term)at).Name.Length)
                            width = ((Term)at).Name.Length;

                        if (width > LINEBREAK)
                            width = LINEBREAK;
                    }

                }
                this.glbArgMaxLength = width;

                // Argument rows stack directly under the name row.
                int posY = nameRc.Bottom;
                int rows;
                foreach (Object at in this.ArgumentList)
                {
                    if (at is String)
                    {
                        rows = 1;
                        string str = at.ToString();
                        if (str.Length > LINEBREAK)
                        {
                            int i = CountString(this.InsertString(str, Environment.NewLine, LINEBREAK), Environment.NewLine);
                            rows = rows + i;
                        }
                    }
                    else
                    {
                        // Same row rule as GetArgumentsHeight, so drawing and sizing agree.
                        rows = ((Term)at).GetRowHeight(LINEBREAK);
                        int nameRows = CountString(this.InsertString(((Term)at).Name, Environment.NewLine, LINEBREAK), Environment.NewLine) + 1;
                        if (rows < nameRows)
                        {
                            rows = nameRows;
                        }
                    }

                    Rectangle attributeRc = new Rectangle(nameRc.Left, posY, this.Size.Width, rows * ((int)this.DrawFont.Size + 7));
                    this.DrawArguments(g, pen, attributeRc, at);

                    posY = attributeRc.Bottom;
                    // DrawArguments changes glbArgMaxLength, so it is reset for the next argument.
                    this.glbArgMaxLength = width;
                }
            }

            // Only the first paint aligns widths with parent and children and freezes MinimumSize
            // at the resulting size.
            if (this.firstDraw == true)
            {
                this.adjustParentChildSize();
                this.MinimumSize = Size;
                this.firstDraw = false;
            }

            if (this.VisibleConnectIcon)
                drawConnectIcon(g);

            pen.Dispose();
            brush.Dispose();
            sfc.Dispose();
        }

        private void initConnectingPoint()
        {
            System.Reflection.Assembly ass = System.Reflection.Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// Connection points sit at the quarter marks of each edge. A point on the top or bottom
        /// edge is matched by x, one on the left or right edge by y, and the quarter index 1 to 3
        /// is cast to ConnectionRange: for Left 0 and width 100, x 50 on the top edge gives 2. Any
        /// other point is Unknown, and a corner point is checked as top or bottom first.
        /// </summary>
        public ConnectionRange getConnectionRange(System.Drawing.Point pt)
        {
            int width = this.Size.Width / 4;
            int height = this.Size.Height / 4;

            if ((this.Top == pt.Y) || (this.Bottom == pt.Y))
            {

                for (int i = 1; i < 4; i++)
                {
                    if (pt.X == (this.Left + width * i))
                    {
                        return ((ConnectionRange)(i));
                    }
                }
                return ConnectionRange.Unknown;
            }
            else
                if ((this.Left == pt.X) || (this.Right == pt.X))
                {
                    for (int i = 1; i < 4; i++)
                    {
                        if (pt.Y == (this.Top + height * i))
                        {
                            return ((ConnectionRange)(i));
                        }
                    }

                    return ConnectionRange.Unknown;
                }
            return ConnectionRange.Unknown;
        }

        public Point containConnectIcon(int x, int y)
        {
            return this.containConnectIcon(new Point(x, y));
        }

        public Point containConnectIcon(Point pt)
        {
            int width = this.Size.Width / 4;
            int height = this.Size.Height / 4;

            for (int i = 1; i < 4; i++)
            {
            }

            return new Point(-1, -1);
        }

        #region Printing methods

        /// <summary>
        /// 印刷時に呼ばれるメソッドです
        /// </summary>
        public override void Print(Graphics g, float magnification)
        {
            // Swaps in a font scaled by magnification for this paint only and restores the
            // original afterwards; the bold name font keeps its size. Children then print
            // themselves at the same magnification.
            Font bufferFont = this.DrawFont;
        
            this.DrawFont = new Font(bufferFont.FontFamily, bufferFont.Size * magnification);
            this.drawMain(g);
            this.DrawFont.Dispose();
            this.DrawFont = bufferFont;
            foreach (Node cnode in this.Child)
            {
                cnode.Print(g, magnification); // ここが印刷時に呼ばれるポイントです
            }
        }

        #endregion

        /// <summary>
        /// Measures the widest line in characters and converts it to pixels at 12 per character
        /// plus padding: 30 when every argument is a string, 70 when any argument is a Term. For a
        /// fresh node named Shape with the Term point(x, y), argLen is 6 and the width is 6 * 12 +
        /// 70 = 142. The height comes from GetNameAndArgumentsHeight, and MinimumSize follows the
        /// new size.
        /// </summary>
        public void SizeSet()
        {
            int paddingWidth = 30;
            fittedSize = this.Size;
            if (name.Length > LINEBREAK)
            {
                ArgLen(LINEBREAK);
            }
            else
            {
                ArgLen(name.Length);
            }
            if (this.argumentList.Count >= 1)
            {
                foreach (Object at in this.ArgumentList)
                {

                    if (at is String)
                    {
                        if (at.ToString().Length > LINEBREAK)
                        {
                            ArgLen(LINEBREAK);
                        }
                        else
                        {
                            ArgLen(at.ToString().Length);
                        }
                    }
                    else
                    {
                        if (((Term)at).Name.Length > LINEBREAK)
                        {
                            ArgLen(LINEBREAK);
                        }
                        else
                        {
                            ArgLen(((Term)at).Name.Length);
                        }
                        // Each top-level Term starts measuring at depth 0.
                        glbArgIndex = 0;
                        ArgLen(getArgLength(at));
                        paddingWidth = 70;
                    }
                }
            }
            // The summed per-depth widths measure nested name columns side by side and raise
            // argLen when they are wider.
            int len = 0;
            foreach (int a in glbArgLenAry)
            {
                len += a;
            }
            if (argLen < len)
            {
                argLen = len;
            }
            // The cap at 14 applies only when no Term argument was seen.
            if (argLen > LINEBREAK && paddingWidth != 70)
            {
                argLen = LINEBREAK;
            }
            fittedSize.Width = (argLen) * 12 + paddingWidth;
            fittedSize.Height = this.GetNameAndArgumentsHeight();
            this.Size = fittedSize;
            this.MinimumSize = Size;

        }

        /// <summary>
        /// Returns a width in characters: a string's full length, or a Term's name length capped at
        /// 14 plus its widest argument. Along the way it records the widest name at each depth in
        /// glbArgLenAry, moving glbArgIndex one level down around each recursive call. For point(x,
        /// y) it stores 5 at depth 0 and returns 5 + 1 = 6.
        /// </summary>
        public int getArgLength(object att)
        {

            int len = 0;
            if (att is String)
            {
                ArgLen(att.ToString().Length);
                return att.ToString().Length;
            }

            int argMaxLen = 0;
            Term t = att as Term;
            len = t.Name.Length;
            if (len > LINEBREAK)
            {
                len = LINEBREAK;
            }
            ArgLen(len);

            // If a slot exists for this depth, it keeps the larger value; otherwise a new entry is
            // appended, which lands at this index because depth grows one level at a time.
            if (glbArgLenAry.Count - 1 >= glbArgIndex && glbArgLenAry[glbArgIndex] != null)
            {
                if ((int)glbArgLenAry[glbArgIndex] < len)
                {
                    glbArgLenAry[glbArgIndex] = len;
                }
            }
            else
            {
                glbArgLenAry.Add(len);
            }
            foreach (object tAt in t.Args)
            {
                if (tAt is String)
                {
                    if (argMaxLen < tAt.ToString().Length)
                    {
                        argMaxLen = tAt.ToString().Length;
                        if (argMaxLen > LINEBREAK)
                        {
                            argMaxLen = LINEBREAK;
                        }
                    }
                }
                else
                {
                    glbArgIndex++;
                    int newlen = getArgLength(tAt);
                    if (argMaxLen < newlen)
                    {
                        argMaxLen = newlen;
                    }
                    // Records the widest argument seen so far at the child depth.
                    if (glbArgLenAry.Count - 1 >= glbArgIndex && glbArgLenAry[glbArgIndex] != null)
                    {
                        if ((int)glbArgLenAry[glbArgIndex] < argMaxLen)
                        {
                            glbArgLenAry[glbArgIndex] = argMaxLen;
                        }
                    }
                    else
                    {
                        glbArgLenAry.Add(argMaxLen);
                    }
                    glbArgIndex--;

                }
            }
            return len + argMaxLen;
        }

        /// <summary>
        /// Matches widths along the tree while keeping heights. A wider child widens this node,
        /// otherwise the child takes this node's width; then this node and its parent both take the
        /// wider of their two widths. Every child must be a ClassNode, or the cast in the loop
        /// throws.
        /// </summary>
        public void adjustParentChildSize()
        {
            if (this.Child != null)
            {
                foreach (ClassNode cn in this.Child)
                {
                    Size tmpsize = this.Size;
                    if (cn.Size.Width > this.Size.Width)
                    {
                        tmpsize.Width = cn.Width;
                        this.Size = tmpsize;
                    }
                    else
                    {
                        tmpsize.Height = cn.Size.Height;
                        cn.Size = tmpsize;
                    }

                }
            }
            {
                if (this.Parent != null)
                {
                    Size tmpsize = this.Size;
                    if (this.Parent.Size.Width > this.Size.Width)
                    {
                        tmpsize.Width = this.Parent.Width;
                        this.Size = tmpsize;
                    }
                    else
                    {
                        tmpsize = this.Parent.Size;
                        tmpsize.Width = this.Size.Width;
                        this.Parent.Size = tmpsize;
                    }
                }
            }
        }

        /// <summary>
        /// Cuts str into pieces of at most n * 2 bytes in code page 932, joins them with value and
        /// drops the trailing separator. A 30-letter ASCII string with n of 14 becomes 28 letters,
        /// value, then 2 letters; an empty string gives an empty result.
        /// </summary>
        public string InsertString(String str, string value, int n)
        {
            StringBuilder sb = new StringBuilder();
            String s = str;
            for (; s.Length != 0; )
            {
                String substring = LeftB(Encoding.GetEncoding(932), s, n * 2);
                sb.Append(substring);
                sb.Append(value);
                s = s.Remove(0, substring.Length);
            }
            if (sb.ToString().EndsWith(value))
            {
                sb.Remove(sb.ToString().Length - value.Length, value.Length);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns the longest prefix of s that fits in maxByteCount bytes. Decoding the first
        /// maxByteCount bytes gives an estimated character count; if the cut splits a multi-byte
        /// character, that estimate can be too long, so characters are dropped from the end until
        /// the byte count fits.
        /// </summary>
        public String LeftB(Encoding encoding, String s, int maxByteCount)
        {
            byte[] bytes = encoding.GetBytes(s);

            if (bytes.Length <= maxByteCount)
                return s;

            String result = s.Substring(0, encoding.GetString(bytes, 0, maxByteCount).Length);

            while (encoding.GetByteCount(result) > maxByteCount)
                result = result.Substring(0, result.Length - 1);

            return result;
        }

        /// <summary>
        /// Counts non-overlapping occurrences of s2 from the length lost when all of them are
        /// removed: "ab|cd|e" with "|" gives (7 - 5) / 1 = 2. An empty s2 returns the length of s1.
        /// </summary>
        public int CountString(string s1, string s2)
        {
            if (s2.Length <= 0) return s1.Length;
            return (s1.Length - s1.Replace(s2, "").Length) / s2.Length;
        }

        /// <summary>
        /// Hit test against the rectangles from the last draw, with edges excluded; the first match
        /// in drawing order wins. Returns true for the name row, the string or Term for an
        /// argument, "..." for a closed Term's row, or null when no rectangle contains the point.
        /// </summary>
        public Object getAttributeName(Point point)
        {
            foreach (AttLocation loc in this.attLocationList)
            {
                if ((loc.rec.X < point.X)
                    && ((loc.rec.X + loc.rec.Width) > point.X)
                    && (loc.rec.Y < point.Y)
                    && ((loc.rec.Y + loc.rec.Height) > point.Y))
                {
                    return loc.term;
                }
            }

            return null;
        }

        /// <summary>
        /// Lists the recorded objects in drawing order, starting with the name's true; the list is
        /// empty until the first draw.
        /// </summary>
        public List<Object> getAttributeTermList()
        {
            List<Object> tList = new List<Object>();

            foreach (AttLocation loc in this.attLocationList)
            {
                tList.Add(loc.term);
            }

            return tList;
        }

    }
}

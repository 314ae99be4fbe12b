/*
 * Drives the chart's view features the way a user does. Mouse move, down and up are sent straight
 * to the chart's handlers, menu items are clicked by reflection, and file dialogs are answered
 * through Ui. Save tests write a file, check that each line has the node([...],term). shape, and
 * reopen it with Program.CreateForm to compare node names plus child>parent links. Tests that need
 * separate clicks first wait for the form's doubleClickTime field to reach zero, so that one click
 * is not merged with an earlier one.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ElriBex.ChartControl.Connectors;
using ElriBex.PrologTracer;
using ElriBex.UMLClassEditor.ClassConnectors;
using ElriBex.UMLClassEditor.ClassNodes;
using Xunit;

/// <summary>
/// 表示の操作（マウス、ドラッグ、ズーム、保存）を利用者と同じ道筋で動かすテストです。
/// </summary>
public class ViewTests
{
    // ルートが二つのトレース（ツリーの保存で片方だけが書かれることを見る）
    private const string TwoTrees = "[],root()\n[o,0,a,0],claim(alice)\n[o,0,a,0,o,0,a,0],contract(alice,bob)\n[],root()\n[o,0,a,0],refund(carol)\n";

    // まだ無いファイル（あるとファイルダイアログが上書きを尋ねる）
    private static string NewFile()
    {
        // GetRandomFileName only builds a name; nothing is created on disk.
        return Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
    }

    private static PrologTraceForm Show(string path)
    {
        PrologTraceForm form = Program.CreateForm(new[] { path });
        form.Show();
        Application.DoEvents();
        return form;
    }

    private static void Mouse(PrologTraceForm form, string action, Point pt, MouseButtons button)
    {
        MouseEventArgs e = new MouseEventArgs(button, 1, pt.X, pt.Y, 0);
        var chart = form.chartControl1;
        // Exactly one handler runs for a known action; any other action string does nothing.
        if (action == "down") chart.OnMouseDown(chart, e);
        if (action == "move") chart.OnMouseMove(chart, e);
        if (action == "up") chart.OnMouseUp(chart, e);
    }

    /// <summary>
    /// ノードの名前の行（左上から少し内側）の点
    /// </summary>
    private static Point NameRow(PrologTraceForm form, string name)
    {
        ClassNode node = Ui.Node(form, name);
        // (5, 5) inside the top-left corner falls on the name row, in the same chart coordinates
        // the handlers receive.
        return new Point(node.Left + 5, node.Top + 5);
    }

    /// <summary>
    /// 点の上にマウスを動かしてから押して離します。
    /// </summary>
    private static void Click(PrologTraceForm form, Point pt, MouseButtons button)
    {
        // Moving first lets the chart update its hover state before the press, as a real pointer
        // would.
        Mouse(form, "move", pt, MouseButtons.None);
        Mouse(form, "down", pt, button);
        Mouse(form, "up", pt, button);
    }

    /// <summary>
    /// ダブルクリックの判定時間が過ぎるまで待ちます。
    /// </summary>
    private static void WaitDoubleClickTime(PrologTraceForm form)
    {
        // The field stays nonzero while a further click would still count toward a double click.
        // Pumping messages every 20 ms lets the form lower it.
        while (Ui.Field<int>(form, "doubleClickTime") != 0)
        {
            Thread.Sleep(20);
            Application.DoEvents();
        }
    }

    private static void DoubleClick(PrologTraceForm form, string name)
    {
        // Waiting first makes the two clicks below a fresh double click rather than the tail of an
        // earlier one.
        WaitDoubleClickTime(form);
        Click(form, NameRow(form, name), MouseButtons.Left);
        Click(form, NameRow(form, name), MouseButtons.Left);
    }

    /// <summary>
    /// メニュー項目で保存し、保存したファイルを開き直したツリーのノード名と接続線を返します。
    /// </summary>
    private static string[] SaveAndReopen(PrologTraceForm form, string menuItem)
    {
        string path = NewFile();
        Ui.AnswerFile(path);
        Ui.Click(form, menuItem);
        // Every saved line must look like node([token],term).
        Assert.All(File.ReadAllLines(path), line => Assert.Matches(@"^node\(\[.*\],.*\)\.$", line));
        PrologTraceForm reopened = Program.CreateForm(new[] { path });
        // Sorted names are followed by sorted links, in one array.
        string[] tree = Ui.NodeNames(reopened).Concat(Ui.Links(reopened)).ToArray();
        reopened.Dispose();
        File.Delete(path);
        return tree;
    }

    /// <summary>
    /// ルートノードを右クリックしてノードのメニューを出します。
    /// </summary>
    private static void RightClickRoot(PrologTraceForm form)
    {
        ClassNode root = Ui.Nodes(form).First(n => n.Name == "root");
        WaitDoubleClickTime(form);
        // Waiting keeps this right click from joining an earlier click.
        Click(form, new Point(root.Left + 5, root.Top + 5), MouseButtons.Right);
        // The save-tree item is visible only on the node menu opened for this root. The menu is
        // then closed, so the following save acts through the menu item alone.
        Assert.True(Ui.Field<ToolStripMenuItem>(form, "saveTreeToolStripMenuItem").Visible);
        Ui.Field<ContextMenuStrip>(form, "contextMenuStrip1").Close();
    }

    private static string WriteTwoTrees()
    {
        // Written as UTF-8 without a byte order mark.
        return Ui.WriteTrace(TwoTrees, new UTF8Encoding(false));
    }

    #region マウス

    [Fact]
    public void HoverShowsTheHandOverANodeWithChildrenAndOverATermArgument()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            // contract has children, so its name row shows the hand, while signed has none and
            // shows the default cursor. Top + 50 lands on signed's fourth row, the nested date
            // term, which shows the hand again.
            ClassNode signed = Ui.Node(form, "signed");
            Mouse(form, "move", NameRow(form, "contract"), MouseButtons.None);
            Assert.Equal(Cursors.Hand, form.Cursor);
            Mouse(form, "move", NameRow(form, "signed"), MouseButtons.None);
            Assert.Equal(Cursors.Default, form.Cursor);
            // signed の 4 行目は入れ子の項 date(...)
            Mouse(form, "move", new Point(signed.Left + 5, signed.Top + 50), MouseButtons.None);
            Assert.Equal(Cursors.Hand, form.Cursor);
        }
    }

    [Fact]
    public void DoubleClickOnTheNameRowClosesTheSubtreeAndAgainOpensIt()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            // The first double click hides signed, the child below contract, and the second brings
            // it back.
            DoubleClick(form, "contract");
            Assert.Equal(new[] { "claim", "contract", "minor", "paid", "root" }, Ui.NodeNames(form));
            DoubleClick(form, "contract");
            Assert.Contains("signed", Ui.NodeNames(form));
        }
    }

    [Fact]
    public void ClickOnANestedTermOpensAndClosesIt()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            ClassNode signed = Ui.Node(form, "signed");
            Point date = new Point(signed.Left + 5, signed.Top + 50);
            // A closed structure lists "..." among its attribute terms. One click opens it, and
            // after the double-click window has passed, another click closes it.
            Assert.Contains("...", signed.getAttributeTermList());
            Click(form, date, MouseButtons.Left);
            Assert.DoesNotContain("...", Ui.Node(form, "signed").getAttributeTermList());
            WaitDoubleClickTime(form);
            Click(form, date, MouseButtons.Left);
            Assert.Contains("...", Ui.Node(form, "signed").getAttributeTermList());
        }
    }

    [Fact]
    public void TheFirstPaintFitsTheNameBoxOfAFirstTermArgumentToTheLongestName()
    {
        string path = Ui.WriteTrace("[],root()\n[o,0,a,0],claim(date(2020,1,1))\n", new UTF8Encoding(false));
        using (PrologTraceForm form = Program.CreateForm(new[] { path }))
        using (Bitmap bitmap = new Bitmap(400, 400))
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            ClassNode claim = Ui.Node(form, "claim");
            // Drawing on a bitmap performs the first paint without showing the form.
            claim.Draw(g);
            // date の名前の枠は 4 文字分（4 * 12 + 20 = 68）の幅
            Assert.IsType<Term>(claim.getAttributeName(new Point(claim.Left + 60, claim.Top + 20)));
        }
        File.Delete(path);
    }

    /// <summary>
    /// In the first case the from point is (200, 25) and the to point (50, 100), so (125, 25) lies
    /// on the run at y = 25. In the second case the points are (0, 25) and (200, 200).
    /// </summary>
    [Theory]
    // 二本の線で結ぶ場合と、下のノードから回り込んで結ぶ場合（描かれる線上の点と、描かれない点）
    [InlineData(200, 0, 0, 100, 125, 25, -20, 50)]
    [InlineData(0, 0, 150, 200, 90, 125, 90, 180)]
    public void ALeftToTopConnectorIsHitOnlyOnTheLinesItDraws(int fromX, int fromY, int toX, int toY, int onX, int onY, int offX, int offY)
    {
        ClassNode from = new ClassNode { Location = new Point(fromX, fromY), Size = new Size(100, 50) };
        ClassNode to = new ClassNode { Location = new Point(toX, toY), Size = new Size(100, 50) };
        ClassConnector connector = new ClassConnector(from, to)
        {
            ConnectFromSide = ConnectionSide.LEFT,
            ConnectToSide = ConnectionSide.TOP,
            ConnectFromPoint = new Point(from.Left, from.Top + 25),
            ConnectToPoint = new Point(to.Left + 50, to.Top)
        };
        // A distance under 2 counts as on the line, and one over 10 as clearly off it.
        Assert.True(connector.distFromPoint(new Point(onX, onY)) < 2);
        Assert.True(connector.distFromPoint(new Point(offX, offY)) > 10);
    }

    [Fact]
    public void AShiftedLeftToRightConnectorIsHitAndCenteredOnTheLineItDraws()
    {
        // 否定の線と同じく、右のノードの左から左のノードの右へ、縦線を 10 ずらして引く（縦線は x = 150 + 10）
        ClassNode from = new ClassNode { Location = new Point(200, 100), Size = new Size(100, 50) };
        ClassNode to = new ClassNode { Location = new Point(0, 0), Size = new Size(100, 50) };
        ClassConnector connector = new ClassConnector(from, to)
        {
            ConnectFromSide = ConnectionSide.LEFT,
            ConnectToSide = ConnectionSide.RIGHT,
            ConnectFromPoint = new Point(200, 125),
            ConnectToPoint = new Point(100, 25),
            Shift = 10
        };
        // From (200, 125) to (100, 25), the midway x of 150 plus Shift 10 gives 160. So (160, 75),
        // midway in y, lies on the vertical, and Center.X is 160.
        Assert.True(connector.distFromPoint(new Point(160, 75)) < 2);
        Assert.Equal(160, connector.Center.X);
    }

    [Fact]
    public void TheArrowheadOutlineIsDrawnOverItsWhiteFill()
    {
        // ツリーの線と同じく、子の左から親の右へ結ぶ（矢じりは (100, 25) から右へ幅 10）
        ClassNode child = new ClassNode { Location = new Point(200, 100), Size = new Size(100, 50) };
        ClassNode parent = new ClassNode { Location = new Point(0, 0), Size = new Size(100, 50) };
        ClassConnector connector = new ClassConnector(child, parent, new Point(200, 125), new Point(100, 25))
        {
            ConnectType = ConnectionType.Generalization,
            LineWidth = 3
        };
        connector.initConnectPoint();
        using (Bitmap bitmap = new Bitmap(400, 300))
        using (Graphics g = Graphics.FromImage(bitmap))
        {
            // On a white background, a white pixel here would mean the fill was painted over the
            // 3-pixel outline.
            g.Clear(Color.White);
            connector.Draw(g);
            // 矢じりの縦の辺（x = 110）のすぐ内側
            Assert.NotEqual(Color.White.ToArgb(), bitmap.GetPixel(109, 30).ToArgb());
        }
    }

    #endregion

    #region ドラッグとスクロール

    [Fact]
    public void DraggingANodePastTheRightEdgeGrowsTheChartAndTheScrollBarMovesTheView()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            // signed is dragged right by exactly the chart width, which pushes it past the edge.
            // The chart must grow beyond signed's right side, and the scroll bar is left at its
            // end. Setting the bar to 0 brings the chart's left edge back to 0.
            HScrollBar bar = Ui.Field<HScrollBar>(form, "hScrollBar1");
            int width = form.chartControl1.Width;
            Point from = NameRow(form, "signed");
            Point to = new Point(from.X + width, from.Y);
            Mouse(form, "down", from, MouseButtons.Left);
            Mouse(form, "move", to, MouseButtons.Left);
            Mouse(form, "up", to, MouseButtons.Left);
            ClassNode signed = Ui.Node(form, "signed");
            // The name row ends exactly at the drop point, so the node moved by the drag delta.
            Assert.Equal(to, NameRow(form, "signed"));
            Assert.True(form.chartControl1.Width > signed.Right);
            // 右端まで送られたスクロールバーでチャートの右端が窓の右端に来る
            Assert.Equal(form.Width, form.chartControl1.Right);
            bar.Value = 0;
            Assert.Equal(0, form.chartControl1.Left);
        }
    }

    [Fact]
    public void DraggingSeveralSelectedNodesMovesThemAll()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            // Both nodes are preselected, so pressing on minor drags the whole selection. Each
            // node shifts by (30, 400), and the chart grows in height to contain minor.
            Ui.Node(form, "minor").Selected = true;
            Ui.Node(form, "signed").Selected = true;
            Point minor = NameRow(form, "minor"), signed = NameRow(form, "signed");
            Mouse(form, "down", minor, MouseButtons.Left);
            Mouse(form, "move", new Point(minor.X + 30, minor.Y + 400), MouseButtons.Left);
            Mouse(form, "up", new Point(minor.X + 30, minor.Y + 400), MouseButtons.Left);
            Assert.Equal(new Point(minor.X + 30, minor.Y + 400), NameRow(form, "minor"));
            Assert.Equal(new Point(signed.X + 30, signed.Y + 400), NameRow(form, "signed"));
            Assert.True(form.chartControl1.Height > Ui.Node(form, "minor").Bottom);
        }
    }

    #endregion

    #region ズーム

    [Fact]
    public void ZoomInAndOutChangeTheScaleAndTheScrollBarsFollow()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            HScrollBar bar = Ui.Field<HScrollBar>(form, "hScrollBar1");
            int maximum = bar.Maximum;
            Ui.Click(form, "zoomInToolStripMenuItem");
            // One step in gives 1.1 and two steps out give 0.9, so each step changes DrawScale by
            // 0.1. The scroll bar Maximum follows the scale.
            Assert.Equal(1.1f, form.chartControl1.DrawScale, 3);
            Assert.True(bar.Maximum > maximum);
            Ui.Click(form, "zoomOutToolStripMenuItem");
            Ui.Click(form, "zoomOutToolStripMenuItem");
            Assert.Equal(0.9f, form.chartControl1.DrawScale, 3);
            Assert.True(bar.Maximum < maximum);
            // 1.5 倍まで拡大しても右端のノードまでコントロールの中に描かれる
            for (int i = 0; i < 6; i++)
            {
                Ui.Click(form, "zoomInToolStripMenuItem");
            }
            // Six steps in from 0.9 reach 1.5. The control's width must cover the rightmost node's
            // Right multiplied by DrawScale.
            Assert.True(((Control)form.chartControl1).Width >= Ui.Nodes(form).Max(n => n.Right) * form.chartControl1.DrawScale);
        }
    }

    #endregion

    #region 保存

    [Fact]
    public void SaveAsBmpWritesTheChartImage()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            string path = NewFile();
            Ui.AnswerFile(path);
            Ui.Click(form, "saveAsBmpToolStripMenuItem");
            using (Bitmap bmp = new Bitmap(path))
            {
                // The image has the chart control's size. The pixel at root's left edge, 10 below
                // its top, lies on the frame line.
                Assert.Equal(form.chartControl1.Size, bmp.Size);
                ClassNode root = Ui.Node(form, "root");
                // ノードの枠は背景の白ではない
                Assert.NotEqual(Color.White.ToArgb(), bmp.GetPixel(root.Left, root.Top + 10).ToArgb());
            }
            File.Delete(path);
        }
    }

    [Fact]
    public void SaveWithOpenedNodesLeavesTheClosedSubtreeOut()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            // Closing contract hides signed, so the opened-nodes save drops signed and its link.
            DoubleClick(form, "contract");
            Assert.Equal(new[] { "claim", "contract", "minor", "paid", "root", "claim>root", "contract>claim" },
                SaveAndReopen(form, "saveAsTextWithOpenedNodesToolStripMenuItem"));
        }
    }

    [Fact]
    public void SaveWithAllNodesKeepsTheClosedSubtree()
    {
        using (PrologTraceForm form = Show(Ui.Sample))
        {
            DoubleClick(form, "contract");
            Assert.Equal(new[] { "claim", "contract", "minor", "paid", "root", "signed", "claim>root", "contract>claim", "signed>contract" },
                SaveAndReopen(form, "saveAsTextWithAllNodesToolStripMenuItem"));
        }
    }

    [Fact]
    public void SaveTreeWritesOnlyTheRootsTree()
    {
        string path = WriteTwoTrees();
        using (PrologTraceForm form = Show(path))
        {
            // The menu comes from the first node named root, so the refund tree under the second
            // root is left out of the file.
            RightClickRoot(form);
            Assert.Equal(new[] { "claim", "contract", "root", "claim>root", "contract>claim" },
                SaveAndReopen(form, "saveAsTextWithTreeToolStripMenuItem"));
        }
        File.Delete(path);
    }

    [Fact]
    public void SaveOpenedNodesOfTreeWritesOnlyTheRootsOpenedNodes()
    {
        string path = WriteTwoTrees();
        using (PrologTraceForm form = Show(path))
        {
            // Closing claim hides contract, so only root and claim of the first tree are written.
            DoubleClick(form, "claim");
            RightClickRoot(form);
            Assert.Equal(new[] { "claim", "root", "claim>root" },
                SaveAndReopen(form, "saveAsTextWithOpenedNodesOfTreeToolStripMenuItem"));
        }
        File.Delete(path);
    }

    #endregion
}

/*
 * Drives the trace window's editing features along the paths a user takes. A simulated right-click
 * on a node, or on empty chart space, opens a context menu, and the menu item is then clicked
 * through reflection. Modal edit dialogs and message boxes are answered by timers armed beforehand
 * through Ui. Each test opens its own form, from the sample trace or a temporary trace file, and
 * closes it in finally through Shut, which first answers the save prompt when an edit was made.
 * Assertions read the resulting nodes, connectors and Term tokens back from the chart and the
 * form.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ElriBex.PrologTracer;
using ElriBex.UMLClassEditor.ClassConnectors;
using ElriBex.UMLClassEditor.ClassNodes;
using Xunit;

/// <summary>
/// トレース画面の編集の操作（右クリックのメニュー、チャートのメニュー、閉じる時の確認）のテストです。
/// </summary>
public class EditTests
{
    // ノードの名前の行と最初の引数の行（ノードの左上からの位置）
    private const int NameRow = 5;
    /// <summary>
    /// Rows are 15 pixels apart from the name row at 5, so 20 and 35 land on the first and second
    /// argument rows.
    /// </summary>
    private const int FirstArgumentRow = 20;
    private const int SecondArgumentRow = 35;

    /// <summary>
    /// Uses the sample trace when path is null. Pumping messages once lets layout and painting run
    /// before any click is simulated.
    /// </summary>
    private static PrologTraceForm Open(string path = null)
    {
        PrologTraceForm form = Program.CreateForm(new[] { path ?? Ui.Sample });
        form.Show();
        Application.DoEvents();
        return form;
    }

    /// <summary>
    /// 編集後なら保存の確認に「いいえ」で答えてフォームを閉じます。
    /// </summary>
    private static void Shut(PrologTraceForm form)
    {
        // A form that the test already closed is disposed and must not be closed again.
        if (form.IsDisposed)
        {
            return;
        }
        // editFlg is read by reflection. When it is set, Close raises the save prompt modally, so
        // the No answer must be armed first or Close would wait on the box.
        if (Ui.Field<bool>(form, "editFlg"))
        {
            Ui.AnswerMessage(DialogResult.No);
        }
        form.Close();
        form.Dispose();
    }

    /// <summary>
    /// チャートの点 (x, y) でボタンを押して離します（ノード上ならクリック、右ボタンならメニュー）。
    /// </summary>
    private static void Press(PrologTraceForm form, int x, int y, MouseButtons button)
    {
        // Down and up go to the same point with a click count of 1, and the chart's handlers are
        // called directly rather than through window input.
        MouseEventArgs e = new MouseEventArgs(button, 1, x, y, 0);
        form.chartControl1.OnMouseDown(form.chartControl1, e);
        form.chartControl1.OnMouseUp(form.chartControl1, e);
    }

    private static void Press(PrologTraceForm form, string node, MouseButtons button, int row = NameRow)
    {
        ClassNode n = Ui.Node(form, node);
        // The press lands 5 pixels inside the node's left edge and row pixels below its top, which
        // selects the name row or an argument row.
        Press(form, n.Location.X + 5, n.Location.Y + row, button);
    }

    /// <summary>
    /// ノードを右クリックしてメニューの項目を押します。
    /// </summary>
    private static void Menu(PrologTraceForm form, string node, string item, int row = NameRow)
    {
        Press(form, node, MouseButtons.Right, row);
        Ui.Click(form, item);
    }

    /// <summary>
    /// ノードの無い所を右クリックしてチャートのメニューの項目を押します。
    /// </summary>
    private static void ChartMenu(PrologTraceForm form, string item)
    {
        // This point must stay clear of every node; a node lying there would open the node menu
        // instead of the chart menu.
        Press(form, 50, 500, MouseButtons.Right);
        Ui.Click(form, item);
    }

    /// <summary>
    /// 次の編集ダイアログにテキストを入力して result で閉じ、表示されていたテキストを返す関数を返します。
    /// </summary>
    private static Func<string> AnswerEdit(string text, DialogResult result)
    {
        // The callback runs later, on a timer tick while ShowDialog is up, so shown can be read
        // only after the menu click returns.
        string shown = null;
        Ui.AnswerDialog<NodeEditDialog>(d =>
        {
            // The dialog must hold exactly one TextBox; otherwise Single throws inside the tick.
            TextBox box = d.Controls.OfType<TextBox>().Single();
            shown = box.Text;
            box.Text = text;
            d.DialogResult = result;
        });
        // Returning a function defers the read until the dialog has been answered.
        return () => shown;
    }

    private static string Text(ClassNode node)
    {
        // Renders a node as name(arg1,arg2) through each argument's ToString; a node without
        // arguments gives name().
        return node.Name + "(" + string.Join(",", node.ArgumentList) + ")";
    }

    private static string[] Texts(PrologTraceForm form)
    {
        // Sorting makes comparisons independent of the order of nodes in the chart.
        return Ui.Nodes(form).Select(Text).OrderBy(t => t).ToArray();
    }

    private static Term Term(PrologTraceForm form, string name)
    {
        // Flattens the form's term lists and takes the first match. A negated term named \+ is
        // matched by its first argument's name, so "minor" finds \+(minor(...)). First throws when
        // nothing matches.
        return form.Terms.Cast<List<Term>>().SelectMany(l => l)
            .First(t => (t.Name == @"\+" ? ((Term)t.Args[0]).Name : t.Name) == name);
    }

    private static string Token(PrologTraceForm form, string name)
    {
        // A token such as o,0,a,0 comes back comma-joined; an empty token gives "".
        return string.Join(",", Term(form, name).Token);
    }

    private static string[] Red(PrologTraceForm form)
    {
        // Nodes flagged Selectable are the ones offered as targets while an add-to-another-node
        // mode is active.
        return Ui.Nodes(form).Where(n => n.Selectable).Select(n => n.Name).OrderBy(n => n).ToArray();
    }

    [Theory]
    // 引数をクリックして編集、名前をクリックして編集（項全体）、全て編集、全て編集のキャンセル
    [InlineData("editToolStripMenuItem", FirstArgumentRow, "carol", DialogResult.OK, "alice", "contract(carol,bob)")]
    [InlineData("editToolStripMenuItem", NameRow, "agreement(alice,dave)", DialogResult.OK, "contract(alice,bob)", "agreement(alice,dave)")]
    [InlineData("editAllToolStripMenuItem", NameRow, "agreement(alice,dave)", DialogResult.OK, "contract(alice,bob)", "agreement(alice,dave)")]
    [InlineData("editAllToolStripMenuItem", NameRow, "agreement(alice,dave)", DialogResult.Cancel, "contract(alice,bob)", "contract(alice,bob)")]
    public void EditShowsTheNewTextOfTheNode(string item, int row, string text, DialogResult result, string shown, string expected)
    {
        PrologTraceForm form = Open();
        try
        {
            Func<string> dialogText = AnswerEdit(text, result);
            Menu(form, "contract", item, row);
            Assert.Equal(shown, dialogText());
            // Editing from the first argument row shows only that argument and replaces it, while
            // the name row shows the whole term. The node is looked up by the name part of
            // expected, because the edit may rename it.
            Assert.Equal(expected, Text(Ui.Node(form, expected.Split('(')[0])));
        }
        finally
        {
            Shut(form);
        }
    }

    [Theory]
    // 入れ子の項が違う同名の項、後の引数の変数を定数にした時の別の枝の同じ項は変わらない
    [InlineData("editAllToolStripMenuItem", NameRow, "p(X,f(a))", "p(X,g(a))", "p(X,h(a))", "p(X,h(a))")]
    [InlineData("editAllToolStripMenuItem", NameRow, "p(X,Y)", "p(X,Y)", "p(X,bob)", "p(X,bob)")]
    [InlineData("editToolStripMenuItem", SecondArgumentRow, "p(f(a),X)", "p(f(a),X)", "bob", "p(f(a),bob)")]
    [InlineData("editToolStripMenuItem", SecondArgumentRow, "p(f(a),g(X))", "p(f(a),g(X))", "g(bob)", "p(f(a),g(bob))")]
    public void EditLeavesTheTermOnAnotherBranchThatItDoesNotReplace(string item, int row, string first, string second, string text, string edited)
    {
        // The trace holds root() and two p terms written with the same one-step token. Only the
        // node whose text equals first is edited, and the node with second must come out
        // unchanged.
        string path = Ui.WriteTrace("[],root()\n[o,0,a,0]," + first + "\n[o,1,a,0]," + second + "\n", System.Text.Encoding.UTF8);
        PrologTraceForm form = Open(path);
        try
        {
            // The returned function is not needed here; only the armed answer matters.
            AnswerEdit(text, DialogResult.OK);
            // The node is chosen by full text, because both nodes are named p.
            ClassNode node = Ui.Nodes(form).First(n => Text(n) == first);
            Press(form, node.Location.X + 5, node.Location.Y + row, MouseButtons.Right);
            Ui.Click(form, item);
            // Only texts starting with p( are compared, after sorting, so other nodes and the
            // chart order do not matter.
            Assert.Equal(new[] { edited, second }.OrderBy(t => t), Texts(form).Where(t => t.StartsWith("p(")));
        }
        finally
        {
            Shut(form);
            File.Delete(path);
        }
    }

    [Theory]
    [InlineData("AddNodeToolStripMenuItem", "o,0,a,0,o,0,a,0,o,1,a,0", "child of contract")]
    [InlineData("AddNegativeNodeToolStripMenuItem", "o,0,a,0,o,0,e,3", "negative on claim>contract")]
    [InlineData("AndNodeToolStripMenuItem", "o,0,a,0,o,0,a,3", "and of contract")]
    [InlineData("AddProtestNodeToolStripMenuItem", "o,0,a,0,o,0,a,0,o,0,e,1", "protest on contract>signed")]
    public void AddPutsANewNodeWithItsTokenOnTheTree(string item, string token, string joined)
    {
        PrologTraceForm form = Open();
        try
        {
            // Every add item creates a node named NewNode1. For a normal child, the token is
            // contract's token o,0,a,0,o,0,a,0 followed by o,1,a,0. The other kinds end
            // differently, and Joined shows how each new node is attached.
            Menu(form, "contract", item);
            Assert.Equal(token, Token(form, "NewNode1"));
            Assert.Equal(joined, Ui.Joined(form, Ui.Node(form, "NewNode1")));
        }
        finally
        {
            Shut(form);
        }
    }

    [Fact]
    public void DeleteRemovesTheNodeAndItsChildren()
    {
        PrologTraceForm form = Open();
        try
        {
            // signed, the child linked below contract, is removed along with it. minor and paid
            // remain, and no link to contract is left.
            Menu(form, "contract", "DeleteNodeToolStripMenuItem");
            Assert.Equal(new[] { "claim", "minor", "paid", "root" }, Ui.NodeNames(form));
            Assert.Equal(new[] { "claim>root", "paid>claim" }, Ui.Links(form));
        }
        finally
        {
            Shut(form);
        }
    }

    [Fact]
    public void DetachMakesTheNodeTheRootOfANewTree()
    {
        PrologTraceForm form = Open();
        try
        {
            // Detaching clears contract's token and gives it a new RootNodeGUID, which its child
            // signed shares. The contract>claim link disappears.
            Menu(form, "contract", "DetachNodeToolStripMenuItem");
            Assert.Equal("", Token(form, "contract"));
            Assert.NotEqual(Term(form, "root").RootNodeGUID, Term(form, "contract").RootNodeGUID);
            Assert.Equal(Term(form, "contract").RootNodeGUID, Term(form, "signed").RootNodeGUID);
            Assert.Equal(new[] { "claim>root", "paid>claim", "signed>contract" }, Ui.Links(form));
        }
        finally
        {
            Shut(form);
        }
    }

    [Theory]
    [InlineData("AddToAnotherNormalNodeToolStripMenuItem", new[] { "claim", "minor", "paid", "root" }, "paid", "o,0,a,0,o,0,a,0,o,0,a,0", "child of paid")]
    [InlineData("AddToAnotherAndNodeToolStripMenuItem", new[] { "claim", "paid" }, "claim", "o,0,a,1", "and of claim")]
    [InlineData("AddToAnotherNegativeNodeToolStripMenuItem", new[] { "claim", "paid" }, "claim", "o,0,e,1", "negative on root>claim")]
    [InlineData("AddToAnotherProtestNodeToolStripMenuItem", new[] { "claim", "root" }, "claim", "o,0,a,0,o,0,e,3", "protest on claim>paid")]
    public void AddToAnotherNodeTurnsTargetsRedAndMovesTheTreeToTheClickedOne(string item, string[] red, string target, string token, string joined)
    {
        PrologTraceForm form = Open();
        try
        {
            // Contract is detached first so that its own tree can be moved. Choosing the item
            // highlights targets that depend on the kind of join. A left click on one target
            // clears the highlight and rewrites contract's token.
            Menu(form, "contract", "DetachNodeToolStripMenuItem");
            Menu(form, "contract", item);
            Assert.Equal(red, Red(form));
            Press(form, target, MouseButtons.Left);
            Assert.Empty(Red(form));
            Assert.Equal(token, Token(form, "contract"));
            // signed follows contract back under root's tree.
            Assert.Equal(Term(form, "root").RootNodeGUID, Term(form, "signed").RootNodeGUID);
            Assert.Equal(joined, Ui.Joined(form, Ui.Node(form, "contract")));
        }
        finally
        {
            Shut(form);
        }
    }

    [Fact]
    public void RightClickCancelsAddToAnotherNode()
    {
        PrologTraceForm form = Open();
        try
        {
            Menu(form, "contract", "DetachNodeToolStripMenuItem");
            Menu(form, "contract", "AddToAnotherNormalNodeToolStripMenuItem");
            Assert.NotEmpty(Red(form));
            // A right click ends the mode, so the later left click on paid attaches nothing and
            // the token stays "".
            Press(form, "paid", MouseButtons.Right);
            Assert.Empty(Red(form));
            Press(form, "paid", MouseButtons.Left);
            Assert.Equal("", Token(form, "contract"));
        }
        finally
        {
            Shut(form);
        }
    }

    [Fact]
    public void ChartMenuAddsARootNode()
    {
        PrologTraceForm form = Open();
        try
        {
            // The new root gets a RootNodeGUID of its own. The links equal the sample's, so
            // nothing was joined to it.
            ChartMenu(form, "addRootNodeToolStripMenuItem1");
            ClassNode[] roots = Ui.Nodes(form).Where(n => n.Name == "root").ToArray();
            Assert.Equal(2, roots.Length);
            Assert.NotEqual(roots[0].RootNodeGUID, roots[1].RootNodeGUID);
            Assert.Equal(new[] { "claim>root", "contract>claim", "signed>contract" }, Ui.Links(form));
        }
        finally
        {
            Shut(form);
        }
    }

    [Fact]
    public void UndoAndRedoStepThroughTheChanges()
    {
        PrologTraceForm form = Open();
        try
        {
            // Three snapshots are taken: the sample, after editing the first argument, and after
            // deleting contract. Undo walks back one step at a time and redo walks forward.
            string[] sample = Texts(form);
            AnswerEdit("carol", DialogResult.OK);
            Menu(form, "contract", "editToolStripMenuItem", FirstArgumentRow);
            string[] edited = Texts(form);
            Menu(form, "contract", "DeleteNodeToolStripMenuItem");
            string[] deleted = Texts(form);
            Assert.NotEqual(sample, edited);
            Assert.NotEqual(edited, deleted);
            ChartMenu(form, "undoToolStripMenuItem");
            Assert.Equal(edited, Texts(form));
            ChartMenu(form, "undoToolStripMenuItem");
            Assert.Equal(sample, Texts(form));
            ChartMenu(form, "redoToolStripMenuItem");
            Assert.Equal(edited, Texts(form));
            ChartMenu(form, "redoToolStripMenuItem");
            Assert.Equal(deleted, Texts(form));
        }
        finally
        {
            Shut(form);
        }
    }

    private static IEnumerable<Term> Structures(object argument)
    {
        Term term = argument as Term;
        // Yields a Term followed by every Term nested in its arguments, depth first; a non-Term
        // argument yields nothing.
        return term == null ? Enumerable.Empty<Term>() : new[] { term }.Concat(term.Args.SelectMany(Structures));
    }

    [Fact]
    public void ChartMenuOpensAndClosesEveryStructure()
    {
        PrologTraceForm form = Open();
        try
        {
            // The sample holds exactly one structure argument, date(2020,1,1), which is closed on
            // load. Opening it makes signed taller, and closing it restores the same height.
            Term[] structures = Ui.Nodes(form).SelectMany(n => n.ArgumentList).SelectMany(Structures).ToArray();
            Assert.Equal(new[] { "date(2020,1,1)" }, structures.Select(t => t.ToString()));
            Assert.True(structures[0].AttributeClosed);
            int closedHeight = Ui.Node(form, "signed").Size.Height;
            ChartMenu(form, "openStructureToolStripMenuItem");
            Assert.All(Ui.Nodes(form).SelectMany(n => n.ArgumentList).SelectMany(Structures), t => Assert.False(t.AttributeClosed));
            Assert.True(Ui.Node(form, "signed").Size.Height > closedHeight);
            ChartMenu(form, "closeStructureToolStripMenuItem1");
            Assert.All(Ui.Nodes(form).SelectMany(n => n.ArgumentList).SelectMany(Structures), t => Assert.True(t.AttributeClosed));
            Assert.Equal(closedHeight, Ui.Node(form, "signed").Size.Height);
        }
        finally
        {
            Shut(form);
        }
    }

    [Theory]
    [InlineData(DialogResult.Yes)]
    [InlineData(DialogResult.No)]
    [InlineData(DialogResult.Cancel)]
    public void ClosingAfterAnEditAsksToSave(DialogResult answer)
    {
        PrologTraceForm form = Open();
        // A fresh name in the temp folder, so the file exists only if Yes saved it.
        string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".trc");
        try
        {
            AnswerEdit("carol", DialogResult.OK);
            Menu(form, "contract", "editToolStripMenuItem", FirstArgumentRow);
            // The answer is armed before Close, because Close shows the prompt modally. A Yes
            // answer is followed by a file dialog, which is answered with path.
            Func<string> message = Ui.AnswerMessage(answer);
            if (answer == DialogResult.Yes)
            {
                Ui.AnswerFile(path);
            }
            form.Close();
            Assert.Equal("ノード情報が変更されています。閉じる前に保存しますか。", message());
            // Cancel keeps the form visible; Yes and No let it close. Only Yes writes the file,
            // and the file holds the edited term as node(token,term).
            Assert.Equal(answer == DialogResult.Cancel, form.Visible);
            Assert.Equal(answer == DialogResult.Yes, File.Exists(path));
            if (answer == DialogResult.Yes)
            {
                Assert.Contains("node([o,0,a,0,o,0,a,0],contract(carol,bob)).", File.ReadAllLines(path));
            }
        }
        finally
        {
            Shut(form);
            File.Delete(path);
        }
    }
}

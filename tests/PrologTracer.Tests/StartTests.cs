/*
 * Checks how the program starts: Main with a trace path, Main with createnew, Main with no
 * arguments, and CreateForm with a missing file or unusual content. Ui.RunMain arms a timer that
 * passes the first matching form to a callback and then closes it. Values are copied into locals
 * inside the callback and asserted after Main returns.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ElriBex.PrologTracer;
using Xunit;

public class StartTests
{
    private static readonly string[] SampleNodes = { "claim", "contract", "minor", "paid", "root", "signed" };
    // paid は contract の AND ノードとして下に置かれ、minor は否定ノードで contract の線に破線で結ばれる
    private static readonly string[] SampleLinks = { "claim>root", "contract>claim", "signed>contract" };

    [Fact]
    public void TraceFileArgumentShowsTheTreeTitledResult()
    {
        string title = null;
        string[] names = null, links = null;
        string minor = null;
        bool[] rowsInsideBox = null;
        Ui.RunMain(new[] { Ui.Sample }, f => f is PrologTraceForm, f =>
        {
            title = f.Text;
            // 描いた後も箱の高さは名前と引数の行の高さ（AND の子の高さで親を上書きしない）
            ((PrologTraceForm)f).chartControl1.Update();
            rowsInsideBox = Ui.Nodes((PrologTraceForm)f).Select(n => n.Height == n.GetNameAndArgumentsHeight()).ToArray();
            names = Ui.NodeNames((PrologTraceForm)f);
            links = Ui.Links((PrologTraceForm)f);
            minor = Ui.Joined((PrologTraceForm)f, Ui.Node((PrologTraceForm)f, "minor"));
        });
        Assert.Equal("Result", title);
        Assert.Equal(SampleNodes, names);
        Assert.Equal(SampleLinks, links);
        Assert.Equal("negative on claim>contract", minor);
        Assert.All(rowsInsideBox, Assert.True);
    }

    [Fact]
    public void CreateNewShowsOneRootBox()
    {
        string[] names = null;
        int connectors = -1;
        Ui.RunMain(new[] { "createnew" }, f => f is PrologTraceForm, f =>
        {
            names = Ui.NodeNames((PrologTraceForm)f);
            connectors = ((PrologTraceForm)f).chartControl1.ConnectorList.Count;
        });
        Assert.Equal(new[] { "root" }, names);
        Assert.Equal(0, connectors);
    }

    [Fact]
    public void MissingTraceFileWarnsAndOpensNothing()
    {
        var message = Ui.AnswerMessage(DialogResult.OK);
        // For a path that does not exist, CreateForm warns and returns null instead of a form.
        Assert.Null(Program.CreateForm(new[] { "/nonexistent/trace.trc" }));
        Assert.Equal("ファイル名またはパスが正しくありません。", message());
    }

    [Fact]
    public void TraceFileWhoseEncodingIsNotDetectedStillOpens()
    {
        // Latin-1 の é は判定のどの文字コードにも当たらない
        string path = Ui.WriteTrace("[],root()\n[o,0,a,0],claim(jos\u00e9)\n", Encoding.GetEncoding("iso-8859-1"));
        // The file still opens and yields both nodes even though no tried encoding matches it.
        using (PrologTraceForm form = Program.CreateForm(new[] { path }))
        {
            Assert.Equal(new[] { "claim", "root" }, Ui.NodeNames(form));
        }
        File.Delete(path);
    }

    [Fact]
    public void ACompoundArgumentAfterANestedOneIsAStructure()
    {
        // In f(g(a),longname(b)), the second argument of f follows a nested one and must still
        // parse as a Term named longname.
        string path = Ui.WriteTrace("[],root()\n[o,0,a,0],claim(f(g(a),longname(b)))\n", Encoding.UTF8);
        using (PrologTraceForm form = Program.CreateForm(new[] { path }))
        {
            Term f = (Term)Ui.Node(form, "claim").ArgumentList[0];
            Assert.Equal("longname", Assert.IsType<Term>(f.Args[1]).Name);
        }
        File.Delete(path);
    }

    [Fact]
    public void StartWindowOpensTheSampleAndANewTree()
    {
        string[] opened = null, created = null;
        Ui.RunMain(new string[0], f => f is Form1, f =>
        {
            // buttons[0] opens a file, answered with the sample, and buttons[1] creates a new
            // tree. Each opens a single PrologTraceForm, which is closed before the next button is
            // pressed.
            Button[] buttons = f.Controls.OfType<Button>().ToArray();
            Ui.AnswerFile(Ui.Sample);
            buttons[0].PerformClick();
            PrologTraceForm form = Application.OpenForms.OfType<PrologTraceForm>().Single();
            opened = Ui.NodeNames(form);
            form.Close();
            buttons[1].PerformClick();
            form = Application.OpenForms.OfType<PrologTraceForm>().Single();
            created = Ui.NodeNames(form);
            form.Close();
        });
        Assert.Equal(SampleNodes, opened);
        Assert.Equal(new[] { "root" }, created);
    }
}

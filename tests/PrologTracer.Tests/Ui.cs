/*
 * Lets tests act like a user on WinForms. Modal dialogs are answered by a 20 ms timer that waits
 * for a visible matching form and runs a callback on it. Private fields and menu items are reached
 * by reflection, and chart contents are summarised as sorted names, child>parent links and
 * attachment descriptions. An answer must be armed before the action that shows its modal box,
 * because the timer fires only while a message loop runs, such as the one inside ShowDialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElriBex.PrologTracer;
using ElriBex.UMLClassEditor.ClassConnectors;
using ElriBex.UMLClassEditor.ClassNodes;

/// <summary>
/// テストからフォームを操作するための補助です。
/// </summary>
public static class Ui
{
    public static readonly string Sample = Path.Combine(Path.GetDirectoryName(typeof(Ui).Assembly.Location), "sample.trc");

    /// <summary>
    /// 次に開いたフォームのうち match に合うものに answer を実行します（モーダルの応答に使う）。
    /// </summary>
    public static void Answer(Func<Form, bool> match, Action<Form> answer)
    {
        // A WinForms timer ticks on the UI thread, so answer runs inside the modal loop of the
        // dialog it finds.
        Timer timer = new Timer { Interval = 20 };
        timer.Tick += (s, e) =>
        {
            Form form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
            if (form != null)
            {
                // The timer is stopped and disposed before answer runs, so a dialog opened by
                // answer is not matched again.
                timer.Stop();
                timer.Dispose();
                answer(form);
            }
        };
        timer.Start();
    }

    /// <summary>
    /// 次のメッセージボックスにボタンで答え、その文言を返す関数を返します。
    /// </summary>
    public static Func<string> AnswerMessage(DialogResult result)
    {
        string text = null;
        // MessageBoxForm and msgbox_text are an internal type and field, matched by name through
        // reflection.
        Answer(f => f.GetType().Name == "MessageBoxForm", f =>
        {
            text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
            f.DialogResult = result;
        });
        return () => text;
    }

    /// <summary>
    /// 次のファイルダイアログでファイル名を入力して保存（開く）を押します。
    /// </summary>
    public static void AnswerFile(string path)
    {
        Answer(f => f.GetType().Name == "DialogForm", f =>
        {
            // The file name box is the one editable ComboBox, and the Save or Open button confirms
            // it.
            f.Controls.OfType<ComboBox>().First(c => c.DropDownStyle != ComboBoxStyle.DropDownList).Text = path;
            f.Controls.OfType<Button>().First(b => b.Text == "Save" || b.Text == "Open").PerformClick();
        });
    }

    /// <summary>
    /// 次の T 型のダイアログに answer を実行します。
    /// </summary>
    public static void AnswerDialog<T>(Action<T> answer) where T : Form
    {
        Answer(f => f is T, f => answer((T)f));
    }

    /// <summary>
    /// トレースの文字列を新しい一時ファイルに書き、そのパスを返します。
    /// </summary>
    public static string WriteTrace(string text, System.Text.Encoding encoding)
    {
        string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        File.WriteAllText(path, text, encoding);
        return path;
    }

    public static T Field<T>(object owner, string name)
    {
        // GetField returns null for an unknown name, so GetValue then throws.
        return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
    }

    public static void Click(PrologTraceForm form, string menuItem)
    {
        Field<ToolStripMenuItem>(form, menuItem).PerformClick();
    }

    public static IEnumerable<ClassNode> Nodes(PrologTraceForm form)
    {
        return form.chartControl1.NodeList.Cast<ClassNode>();
    }

    public static ClassNode Node(PrologTraceForm form, string name)
    {
        // Single throws when the name is missing or appears twice; with two roots, First is used
        // instead.
        return Nodes(form).Single(n => n.Name == name);
    }

    /// <summary>
    /// ノード名を並べ替えて返します。
    /// </summary>
    public static string[] NodeNames(PrologTraceForm form)
    {
        return Nodes(form).Select(n => n.Name).OrderBy(n => n).ToArray();
    }

    /// <summary>
    /// 二項の接続線を「子>親」の形で重複なしに並べ替えて返します（同じ親子の線は道筋ごとに重ねて引かれる）。
    /// </summary>
    public static string[] Links(PrologTraceForm form)
    {
        // From is the child and To is the parent. Distinct collapses the lines drawn again for
        // each path.
        return form.chartControl1.ConnectorList.OfType<ClassConnector>()
            .Select(c => ((ClassNode)c.From).Name + ">" + ((ClassNode)c.To).Name).Distinct().OrderBy(n => n).ToArray();
    }

    /// <summary>
    /// ノードがツリーにどう結ばれて描かれているか（子の線、AND の下、否定・反論の線）を返します。
    /// </summary>
    public static string Joined(PrologTraceForm form, ClassNode node)
    {
        // Connectors are checked in list order. A connector-to-connector line whose ConnectNode is
        // the node, or a line leaving from the node, returns at once. Without either, a node with
        // a Parent counts as an AND node under it, and any other node gives "".
        foreach (object c in form.chartControl1.ConnectorList)
        {
            ConnectorToConnector negative = c as ConnectorToConnector;
            if (negative != null && negative.ConnectNode == node)
            {
                return (negative.Protest ? "protest on " : "negative on ") + ((ClassNode)negative.Connector.From).Name + ">" + ((ClassNode)negative.Connector.To).Name;
            }
            ClassConnector line = c as ClassConnector;
            if (line != null && line.From == node)
            {
                return "child of " + ((ClassNode)line.To).Name;
            }
        }
        return node.Parent == null ? "" : "and of " + ((ClassNode)node.Parent).Name;
    }

    /// <summary>
    /// Program.Main を引数で実行し、表示されたフォームを inspect に渡してから閉じます。
    /// </summary>
    public static void RunMain(string[] args, Func<Form, bool> match, Action<Form> inspect)
    {
        Answer(match, f =>
        {
            inspect(f);
            f.Close();
        });
        // Main is private and static, so it is invoked by reflection with args, after the answer
        // has been armed.
        typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
    }
}

/*
 * Covers the update command, which reruns Prolog over the current tree, and the settings dialog
 * for it. Each instance snapshots the six Proleg settings and creates a temp working folder.
 * Dispose writes the snapshot back, saves it and deletes the folder, so persisted settings changed
 * here do not outlive the test. PointAtStandIn aims the settings at the swipl executable loading
 * reruncommand.pl from beside the test assembly, with the modified and result files inside the
 * temp folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ElriBex.PrologTracer;
using ElriBex.PrologTracer.Properties;
using Xunit;

public class ProlegTests : IDisposable
{
    /// <summary>
    /// This order must match the values in PointAtStandIn and the text boxes in the settings dialog
    /// test.
    /// </summary>
    private static readonly string[] Names = { "Proleg_Swipl", "Proleg_CommandLineArguments", "Proleg_WorkingDirectory", "Proleg_HeaderFile", "Proleg_ModifiedFile", "Proleg_ResultFile" };
    private static readonly string Stub = Path.Combine(Path.GetDirectoryName(typeof(ProlegTests).Assembly.Location), "reruncommand.pl");
    /// <summary>
    /// Captured when the instance is created, before any test changes the settings.
    /// </summary>
    private readonly string[] saved = Names.Select(n => (string)Settings.Default[n]).ToArray();
    private readonly string dir = Path.Combine(Path.GetTempPath(), "proleg-" + Guid.NewGuid().ToString("N"));

    public ProlegTests()
    {
        Directory.CreateDirectory(dir);
    }

    // 設定を元に戻して保存する
    public void Dispose()
    {
        for (int i = 0; i < Names.Length; i++)
        {
            Settings.Default[Names[i]] = saved[i];
        }
        // Saving is needed because the dialog test persisted the typed values.
        Settings.Default.Save();
        Directory.Delete(dir, true);
    }

    // README のとおり設定をスタンドインと作業フォルダのファイルに向ける
    private void PointAtStandIn(string header)
    {
        string[] values = { "/usr/bin/swipl", "-l \"" + Stub + "\"", dir, header,
            Path.Combine(dir, "prolegmodified.pl"), Path.Combine(dir, "prolegresult.trc") };
        for (int i = 0; i < Names.Length; i++)
        {
            Settings.Default[Names[i]] = values[i];
        }
    }

    private static string[] TermTexts(PrologTraceForm form)
    {
        return form.Terms.Cast<List<Term>>().SelectMany(p => p).Select(t => t.ToString()).Distinct().OrderBy(s => s, StringComparer.Ordinal).ToArray();
    }

    [Fact]
    public void UpdateRunsTheStandInAndRedrawsTheTreeKeepingAnEdit()
    {
        string header = Path.Combine(dir, "header.pl");
        File.WriteAllText(header, ":- dynamic foo/1.\n");
        PointAtStandIn(header);
        PrologTraceForm form = Program.CreateForm(new[] { Ui.Sample });
        // paid(bob) を「全て編集」で paid(carol) にしてから更新する
        typeof(PrologTraceForm).GetField("currentNode", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, Ui.Node(form, "paid"));
        Ui.AnswerDialog<NodeEditDialog>(d =>
        {
            Ui.Field<TextBox>(d, "nodeTextBox").Text = "paid(carol)";
            d.DialogResult = DialogResult.OK;
        });
        Ui.Click(form, "editAllToolStripMenuItem");
        var before = Ui.Nodes(form).ToList();
        // Update puts the header's first line at the top of the modified file and writes the
        // edited paid term into the result file. It then reloads the tree, so every node object is
        // new.
        Ui.Click(form, "updateToolStripMenuItem");
        Assert.Equal(":- dynamic foo/1.", File.ReadLines(Path.Combine(dir, "prolegmodified.pl")).First());
        Assert.Contains("node([o,0,a,0,o,0,a,1],paid(carol)).", File.ReadAllLines(Path.Combine(dir, "prolegresult.trc")));
        Assert.Equal(new[] { "claim", "contract", "minor", "paid", "root", "signed" }, Ui.NodeNames(form));
        Assert.Empty(Ui.Nodes(form).Intersect(before));
        // With ordinal order, \+ sorts before the lowercase names.
        Assert.Equal(new[] { @"\+(minor(alice))", "claim(alice)", "contract(alice,bob)", "paid(carol)", "root()", "signed(alice,bob,date(2020,1,1))" }, TermTexts(form));
    }

    [Fact]
    public void SettingsDialogOkSavesTheTypedValues()
    {
        string[] fields = { "swiplTextBox", "commandLineArgumentsTextBox", "workingDirectoryTextBox", "headerFileTextBox", "modifiedFileTextBox", "resultFileTextBox" };
        string[] typed = { "/usr/bin/swipl", "-l /x/reruncommand.pl", "/x", "/x/h.pl", "/x/m.pl", "/x/r.trc" };
        PrologTraceForm form = Program.CreateForm(new[] { Ui.Sample });
        Ui.AnswerDialog<ProlegSettingDialog>(d =>
        {
            for (int i = 0; i < fields.Length; i++)
            {
                Ui.Field<TextBox>(d, fields[i]).Text = typed[i];
            }
            // Clicking OK inside the dialog lets ShowDialog return and the values be stored.
            d.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
        });
        Ui.Click(form, "settingsToolStripMenuItem1");
        // 保存したものを読み直しても残っている
        Settings.Default.Reload();
        Assert.Equal(typed, Names.Select(n => (string)Settings.Default[n]).ToArray());
    }

    [Fact]
    public void MissingHeaderFileWarnsAndKeepsTheTree()
    {
        string header = Path.Combine(dir, "none.pl");
        PointAtStandIn(header);
        PrologTraceForm form = Program.CreateForm(new[] { Ui.Sample });
        var before = Ui.Nodes(form).ToList();
        // The header file is never created, so update shows the read-failure message naming that
        // file. The chart keeps the same node objects, and no modified file is written.
        var message = Ui.AnswerMessage(DialogResult.OK);
        Ui.Click(form, "updateToolStripMenuItem");
        Assert.Equal("ファイルの読み込みに失敗しました。 [" + header + "]", message());
        Assert.Equal(before, Ui.Nodes(form));
        Assert.False(File.Exists(Path.Combine(dir, "prolegmodified.pl")));
    }
}

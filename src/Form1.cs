/*
 * Builds a small, fixed-size start window in code with two buttons. Each button hands a single
 * argument string to Program.CreateForm, the same path used for launch arguments. Opening a file
 * passes the chosen path, and creating a new tree passes the literal "createnew".
 */
using System;
using System.Windows.Forms;

namespace ElriBex.PrologTracer
{
    /// <summary>
    /// 引数なしで起動した時の開始画面です。トレースファイルを開くか、新しいツリーを作成します。
    /// </summary>
    public class Form1 : Form
    {
        private OpenFileDialog openFileDialog1;

        public Form1()
        {
            openFileDialog1 = new OpenFileDialog();
            // The first filter entry is selected by default and shows .trc, .pl and .txt files
            // together.
            openFileDialog1.Filter = "トレースファイル (*.trc;*.pl;*.txt)|*.trc;*.pl;*.txt|すべてのファイル (*.*)|*.*";
            Button openButton = new Button();
            openButton.Text = "トレースファイルを開く...";
            openButton.SetBounds(12, 12, 260, 30);
            openButton.Click += new EventHandler(openButton_Click);
            Button createNewButton = new Button();
            createNewButton.Text = "新しいツリーを作成";
            createNewButton.SetBounds(12, 48, 260, 30);
            createNewButton.Click += new EventHandler(createNewButton_Click);
            Controls.AddRange(new Control[] { openButton, createNewButton });
            ClientSize = new System.Drawing.Size(284, 90);
            // The window's border is fixed and maximize is off, so the 284x90 client area matches
            // the hard-coded button bounds.
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Prolog Tracer";
        }

        private void openButton_Click(object sender, EventArgs e)
        {
            // If the dialog is cancelled, no form is created.
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
            {
                showTraceForm(openFileDialog1.FileName);
            }
        }

        private void createNewButton_Click(object sender, EventArgs e)
        {
            showTraceForm("createnew");
        }

        /// <summary>
        /// 起動引数と同じ処理でトレース結果表示フォームを作成して表示します。
        /// </summary>
        private void showTraceForm(string arg)
        {
            PrologTraceForm form = Program.CreateForm(new string[] { arg });
            // A null result shows nothing.
            if (form != null)
            {
                // Show is modeless, so the start window stays usable and each click can open
                // another form.
                form.Show();
            }
        }
    }
}

using System;
using System.Windows.Forms;

namespace ElriBex.UMLClassEditor.ClassConnectors
{
    /// <summary>
    /// 接続線に追加する関連の種類を選択するフォームです。
    /// </summary>
    public class ConnectorSelectForm : Form
    {
        /// <summary>
        /// The kind of relation reported by Type after the dialog closes.
        /// </summary>
        public enum RelationType
        {
            Association,
            NAry
        }

        private RadioButton associationRadioButton;
        private RadioButton nAryRadioButton;

        public ConnectorSelectForm()
        {
            associationRadioButton = new RadioButton();
            associationRadioButton.Text = "関連クラス";
            // Association starts checked, so Type reports Association unless the user picks N-ary.
            associationRadioButton.Checked = true;
            associationRadioButton.SetBounds(12, 12, 200, 24);
            nAryRadioButton = new RadioButton();
            nAryRadioButton.Text = "多項関連";
            nAryRadioButton.SetBounds(12, 40, 200, 24);
            Button okButton = new Button();
            okButton.Text = "OK";
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(56, 76, 75, 23);
            Button cancelButton = new Button();
            cancelButton.Text = "キャンセル";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(137, 76, 75, 23);
            Controls.AddRange(new Control[] { associationRadioButton, nAryRadioButton, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(224, 111);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            // With Manual positioning the caller must set Location before showing the form.
            StartPosition = FormStartPosition.Manual;
            Text = "関連の選択";
        }

        /// <summary>
        /// 選択された関連の種類
        /// </summary>
        public RelationType Type
        {
            // Both radio buttons share one container, so exactly one is checked.
            get { return nAryRadioButton.Checked ? RelationType.NAry : RelationType.Association; }
        }
    }
}

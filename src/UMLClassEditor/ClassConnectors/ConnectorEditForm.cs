using System;
using System.Windows.Forms;

namespace ElriBex.UMLClassEditor.ClassConnectors
{
    /// <summary>
    /// 接続線の種類（クラス接続線の場合は表現力も）を編集するフォームです。
    /// </summary>
    public class ConnectorEditForm : Form
    {
        private UMLConnector connector;
        private ComboBox connectTypeComboBox;
        private CheckBox disjointCheckBox;
        private CheckBox completeCheckBox;

        /// <summary>
        /// Edits the given connector in place when OK is clicked. Cancel closes the dialog without
        /// writing anything back.
        /// </summary>
        public ConnectorEditForm(UMLConnector connector, ConnectorList connectorList)
        {
            this.connector = connector;
            connectTypeComboBox = new ComboBox();
            // DropDownList lets the user pick only one of the five listed ConnectionType values,
            // which okButton_Click casts back from SelectedItem.
            connectTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            connectTypeComboBox.Items.AddRange(new object[] { ConnectionType.Line, ConnectionType.Association, ConnectionType.Generalization, ConnectionType.Aggregation, ConnectionType.Composition });
            connectTypeComboBox.SelectedItem = connector.ConnectType;
            connectTypeComboBox.SetBounds(12, 12, 200, 21);
            disjointCheckBox = new CheckBox();
            disjointCheckBox.Text = "Disjoint";
            disjointCheckBox.SetBounds(12, 40, 100, 24);
            completeCheckBox = new CheckBox();
            completeCheckBox.Text = "Complete";
            completeCheckBox.SetBounds(112, 40, 100, 24);
            ClassConnector classConnector = connector as ClassConnector;
            // Disjoint and Complete apply only to ClassConnector. For any other UMLConnector both
            // boxes stay disabled and unchecked.
            disjointCheckBox.Enabled = completeCheckBox.Enabled = classConnector != null;
            if (classConnector != null)
            {
                disjointCheckBox.Checked = (classConnector.Expressiveness & Expressiveness.Disjoint) != 0;
                completeCheckBox.Checked = (classConnector.Expressiveness & Expressiveness.Complete) != 0;
            }
            Button okButton = new Button();
            okButton.Text = "OK";
            // The button's DialogResult closes the dialog only after the Click handler has run, so
            // the edits are written before ShowDialog returns OK.
            okButton.DialogResult = DialogResult.OK;
            okButton.SetBounds(56, 76, 75, 23);
            okButton.Click += new EventHandler(okButton_Click);
            Button cancelButton = new Button();
            cancelButton.Text = "キャンセル";
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.SetBounds(137, 76, 75, 23);
            Controls.AddRange(new Control[] { connectTypeComboBox, disjointCheckBox, completeCheckBox, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            ClientSize = new System.Drawing.Size(224, 111);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            Text = "関連の編集";
        }

        private void okButton_Click(object sender, EventArgs e)
        {
            connector.ConnectType = (ConnectionType)connectTypeComboBox.SelectedItem;
            if (connector is ClassConnector)
            {
                // The value is rebuilt from None rather than merged. Clearing a box removes its
                // flag, and no flags besides Disjoint and Complete survive.
                Expressiveness expressiveness = Expressiveness.None;
                if (disjointCheckBox.Checked)
                {
                    expressiveness |= Expressiveness.Disjoint;
                }
                if (completeCheckBox.Checked)
                {
                    expressiveness |= Expressiveness.Complete;
                }
                ((ClassConnector)connector).Expressiveness = expressiveness;
            }
        }
    }
}

/*
 * Shows the four snapshot settings in a three-column table of label, control and optional extra
 * control, filled from the given SnapshotSettings. The settings object is written only by the OK
 * handler, and only after the folder check passes; Cancel and the close box leave it untouched.
 * The dialog is meant for ShowDialog, and its result is OK only when the settings were written.
 */
using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Settings > Snapshot: folder and image format of the snapshots, preview, conversion of high dynamic range
    // images to 8 bits. OK changes the given settings.
    public class SnapshotSettingsDialog : Form
    {
        /// <summary>
        /// Also the order of the combo items; a stored format is matched by exact, case-sensitive
        /// text.
        /// </summary>
        private static readonly string[] kImageFormats = { "jpg", "png", "bmp", "tif" };

        private SnapshotSettings _settings;
        private MessageBundle _bundle;
        private TextBox textBoxPath;
        private ComboBox comboBoxFormat;
        private CheckBox checkBoxPreview;
        private CheckBox checkBoxConvertTo8Bit;

        public SnapshotSettingsDialog(MessageBundle pBundle, SnapshotSettings settings)
        {
            _settings = settings;
            _bundle = pBundle;

            // Rows are appended by addRow; column 0 holds the label, 1 the control, 2 the optional
            // extra.
            TableLayoutPanel table = new TableLayoutPanel();
            table.ColumnCount = 3;
            table.AutoSize = true;
            table.Padding = new Padding(8);

            textBoxPath = new TextBox();
            textBoxPath.Width = 320;
            textBoxPath.Text = settings._snapshotsPath;
            Button buttonBrowse = new Button();
            buttonBrowse.Text = "...";
            buttonBrowse.Width = 32;
            buttonBrowse.Click += new EventHandler(buttonBrowse_Click);
            addRow(table, "Folder:", textBoxPath, buttonBrowse);

            comboBoxFormat = new ComboBox();
            comboBoxFormat.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxFormat.Items.AddRange(kImageFormats);
            // IndexOf gives -1 for a null or unknown stored format, which Math.Max turns into 0,
            // so "jpg" is shown and saved on OK.
            comboBoxFormat.SelectedIndex = Math.Max(0, Array.IndexOf(kImageFormats, settings._imageFormat));
            addRow(table, "Image format:", comboBoxFormat, null);

            checkBoxPreview = new CheckBox();
            checkBoxPreview.Text = "Show the snapshot";
            checkBoxPreview.AutoSize = true;
            checkBoxPreview.Checked = settings._showSnapshotPreview;
            addRow(table, "", checkBoxPreview, null);

            checkBoxConvertTo8Bit = new CheckBox();
            checkBoxConvertTo8Bit.Text = "Save high dynamic range images with 8 bits";
            checkBoxConvertTo8Bit.AutoSize = true;
            checkBoxConvertTo8Bit.Checked = settings._bConvertHighDynamicRangeTo8Bit;
            addRow(table, "", checkBoxConvertTo8Bit, null);

            Button buttonOk = new Button();
            buttonOk.Text = pBundle.getLocalizedString("ButtonOk");
            // OK gets no DialogResult of its own, so the dialog stays open unless buttonOk_Click
            // sets one.
            buttonOk.Click += new EventHandler(buttonOk_Click);
            Button buttonCancel = new Button();
            buttonCancel.Text = pBundle.getLocalizedString("ButtonCancel");
            // Closes the dialog with Cancel without any handler, so the settings keep their
            // values.
            buttonCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.Anchor = AnchorStyles.Right;
            buttons.Controls.Add(buttonOk);
            buttons.Controls.Add(buttonCancel);
            addRow(table, "", buttons, null);

            Text = "Snapshot";
            Controls.Add(table);
            // Enter runs buttonOk_Click and its check, Esc acts as Cancel.
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Uses RowCount as the next free row and raises it after adding, so each call appends
        /// exactly one row below the last.
        /// </summary>
        private static void addRow(TableLayoutPanel table, string label, Control control, Control extra)
        {
            Label labelText = new Label();
            labelText.Text = label;
            labelText.AutoSize = true;
            labelText.Anchor = AnchorStyles.Left;
            table.Controls.Add(labelText, 0, table.RowCount);
            table.Controls.Add(control, 1, table.RowCount);
            if (extra != null)
                table.Controls.Add(extra, 2, table.RowCount);
            table.RowCount++;
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                // Starts browsing at the typed folder; a cancelled browse leaves the text as it
                // was.
                dlg.SelectedPath = textBoxPath.Text;
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    textBoxPath.Text = dlg.SelectedPath;
            }
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // An empty or blank folder shows an error and returns with no DialogResult, so the
            // dialog stays open and nothing is changed.
            if (textBoxPath.Text.Trim().Length == 0)
            {
                new SnapshotMessages(_bundle).showError(this, new CaptionKey("SnapshotErrorTitleFileSaveFails"), new MessageKey("ExportErrorPathZero"));
                return;
            }
            // Stored trimmed, the same text the empty check tested.
            _settings._snapshotsPath = textBoxPath.Text.Trim();
            _settings._imageFormat = (string)comboBoxFormat.SelectedItem;
            _settings._showSnapshotPreview = checkBoxPreview.Checked;
            _settings._bConvertHighDynamicRangeTo8Bit = checkBoxConvertTo8Bit.Checked;
            // Closes the modal dialog with OK after all four fields are written.
            DialogResult = DialogResult.OK;
        }
    }
}

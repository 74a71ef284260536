/*
 * Builds a dialog in code on a two-column table and fills it from the given settings. The user can
 * edit the folder list, the age limit and the sub-folder flag, and OK writes those three values
 * back into the same settings object. Cancel and closing the window leave the settings untouched,
 * since only the OK click handler writes them.
 */
using System;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Options of the auto-delete of old recordings, opened from the video recording settings: the folders to scan
    // (the recording folder when none are chosen), the age of the files to delete and whether sub-folders are scanned.
    // OK changes the given settings; the caller saves them.
    public class AutoFileDeleteOptions : Form
    {
        private AutoDeleteSettings _settings;
        private string _videoPath;
        private ListBox listBoxFolders;
        private NumericUpDown numericUpDownAgeDays;
        private CheckBox checkBoxRecursive;

        public AutoFileDeleteOptions(string videoPath, AutoDeleteSettings settings, MessageBundle pBundle)
        {
            _settings = settings;
            _videoPath = videoPath;

            TableLayoutPanel table = new TableLayoutPanel();
            table.ColumnCount = 2;
            table.AutoSize = true;
            table.Padding = new Padding(8);

            listBoxFolders = new ListBox();
            listBoxFolders.Width = 360;
            listBoxFolders.Height = 100;
            // getAllFolders is used, so folders that no longer exist are still shown and kept.
            // When the stored list is empty, the recording folder is shown instead, and it is
            // saved as the only folder if the user confirms with OK.
            listBoxFolders.Items.AddRange(settings.getAllFolders());
            if (listBoxFolders.Items.Count == 0)
                listBoxFolders.Items.Add(videoPath);
            Button buttonAdd = new Button();
            buttonAdd.Text = "Add...";
            buttonAdd.Click += new EventHandler(buttonAdd_Click);
            Button buttonRemove = new Button();
            buttonRemove.Text = "Remove";
            buttonRemove.Click += new EventHandler(buttonRemove_Click);
            FlowLayoutPanel folderButtons = new FlowLayoutPanel();
            folderButtons.AutoSize = true;
            folderButtons.FlowDirection = FlowDirection.TopDown;
            folderButtons.Controls.Add(buttonAdd);
            folderButtons.Controls.Add(buttonRemove);
            Label labelFolders = new Label();
            labelFolders.Text = "Folders with recordings to delete:";
            labelFolders.AutoSize = true;
            addRow(table, labelFolders, null);
            addRow(table, listBoxFolders, folderButtons);

            numericUpDownAgeDays = new NumericUpDown();
            numericUpDownAgeDays.Minimum = 0;
            numericUpDownAgeDays.Maximum = 3650;
            // NumericUpDown throws when Value is set outside Minimum and Maximum, so the stored
            // age is clamped first: a stored 5000 shows as 3650 and a stored -2 as 0, and that
            // clamped value is what OK saves.
            numericUpDownAgeDays.Value = Math.Max(0, Math.Min(3650, settings.getAgeLimitDays()));
            Label labelAge = new Label();
            labelAge.Text = "Delete recordings older than (days):";
            labelAge.AutoSize = true;
            FlowLayoutPanel age = new FlowLayoutPanel();
            age.AutoSize = true;
            age.Controls.Add(labelAge);
            age.Controls.Add(numericUpDownAgeDays);
            addRow(table, age, null);

            checkBoxRecursive = new CheckBox();
            checkBoxRecursive.Text = "Also in sub-folders";
            checkBoxRecursive.AutoSize = true;
            checkBoxRecursive.Checked = settings.isRecursive();
            addRow(table, checkBoxRecursive, null);

            Button buttonOk = new Button();
            buttonOk.Text = pBundle.getLocalizedString("ButtonOk");
            // With DialogResult set, the click runs buttonOk_Click and the dialog then closes with
            // OK; AcceptButton below makes Enter do the same.
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Click += new EventHandler(buttonOk_Click);
            Button buttonCancel = new Button();
            buttonCancel.Text = pBundle.getLocalizedString("ButtonCancel");
            buttonCancel.DialogResult = DialogResult.Cancel;
            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.AutoSize = true;
            buttons.Anchor = AnchorStyles.Right;
            buttons.Controls.Add(buttonOk);
            buttons.Controls.Add(buttonCancel);
            addRow(table, buttons, null);

            Text = "Delete Old Recordings";
            Controls.Add(table);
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
        /// Puts control into column 0 and extra, if given, into column 1 of the next free row, then
        /// counts that row, so rows appear in the order of the calls.
        /// </summary>
        private static void addRow(TableLayoutPanel table, Control control, Control extra)
        {
            table.Controls.Add(control, 0, table.RowCount);
            if (extra != null)
                table.Controls.Add(extra, 1, table.RowCount);
            table.RowCount++;
        }

        private void buttonAdd_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog dlg = new FolderBrowserDialog())
            {
                // The browser starts in the recording folder. A folder already in the list is not
                // added twice, but the comparison is on exact strings, so the same path in another
                // letter case counts as new.
                dlg.SelectedPath = _videoPath;
                if (dlg.ShowDialog(this) == DialogResult.OK && !listBoxFolders.Items.Contains(dlg.SelectedPath))
                    listBoxFolders.Items.Add(dlg.SelectedPath);
            }
        }

        private void buttonRemove_Click(object sender, EventArgs e)
        {
            // Without a selection SelectedIndex is -1 and nothing is removed.
            if (listBoxFolders.SelectedIndex >= 0)
                listBoxFolders.Items.RemoveAt(listBoxFolders.SelectedIndex);
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Copies the list items, all of them strings, into a new array in their shown order;
            // an emptied list saves no folders at all.
            string[] folders = new string[listBoxFolders.Items.Count];
            listBoxFolders.Items.CopyTo(folders, 0);
            _settings.setFolders(folders);
            _settings.setAgeLimitDays(Decimal.ToInt32(numericUpDownAgeDays.Value));
            _settings.setRecursive(checkBoxRecursive.Checked);
        }
    }
}

/*
 * Builds a fixed-size dialog whose drop-down list holds the supported locales with their localized
 * names, and preselects the one whose culture code matches the active UI culture's name. OK writes
 * the chosen culture code to the main configuration's language setting and closes with OK. Cancel
 * closes without writing anything. The dialog only stores the code and changes nothing in the
 * running interface.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Chooses the language of the user interface; the program applies it at its next start
    public class ChangeLanguageDialog : Form
    {
        private ComboBox _comboBoxLanguage;

        public ChangeLanguageDialog(MessageBundle messages)
        {
            Text = Module1.ReplaceCaptureBrandName(messages.getLocalizedString("ProgramName"));
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(300, 90);
            _comboBoxLanguage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(12, 12), Size = new Size(276, 21) };
            string activeCode = messages.getLocale().getActiveUiCulture().Name;
            foreach (LocaleName locale in ActiveLocale.getSupportedLocalesWithLocalizedNames(messages))
            {
                _comboBoxLanguage.Items.Add(locale);
                // An exact, case-sensitive comparison of culture names; when no locale matches,
                // nothing is preselected.
                if (locale.getCultureCode().Equals(activeCode))
                {
                    _comboBoxLanguage.SelectedItem = locale;
                }
            }
            Button ok = new Button { Text = messages.getLocalizedString("ButtonOk"), Location = new Point(120, 52), Size = new Size(80, 26) };
            Button cancel = new Button { Text = messages.getLocalizedString("ButtonCancel"), DialogResult = DialogResult.Cancel, Location = new Point(208, 52), Size = new Size(80, 26) };
            ok.Click += new EventHandler(buttonOk_Click);
            Controls.Add(_comboBoxLanguage);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            LocaleName locale = _comboBoxLanguage.SelectedItem as LocaleName;
            // With nothing selected, the click leaves DialogResult unset, so the dialog stays open
            // until the user picks a language.
            if (locale != null)
            {
                Configuration.getMainConfiguration().WriteSetting(AppConfig.LANGUAGE_CODE, locale.getCultureCode(), null, true);
                DialogResult = DialogResult.OK;
            }
        }
    }
}

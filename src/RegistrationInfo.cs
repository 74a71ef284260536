/*
 * Shows a dialog with either a trial-period notice or the stored registration details, depending
 * on the shared TrialPeriodMonitor. The constructor builds the controls, keeps the trial label's
 * designer text as a template, then runs updateUiBasedOnTrialOrRegisterState with the main
 * configuration. In trial mode the detail labels and read-only boxes are hidden and the remaining
 * days are put into the trial label. Otherwise the trial label is hidden and each box is filled
 * from a configuration setting. button2 opens RegisterForm modally; if CheckSysID then returns 0,
 * the monitor is marked registered and the same update runs again.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace IXVAVIO
{
    public class RegistrationInfo : System.Windows.Forms.Form
    {

        /// <summary>
        /// Kept only so it can be passed on to RegisterForm when button2 is clicked.
        /// </summary>
        private MessageBundle   _messages;
        /// <summary>
        /// Shared monitor whose registered flag and cached trial length decide which view is shown;
        /// this form changes both after a successful registration.
        /// </summary>
        private TrialPeriodMonitor _trialMonitor;

        /// <summary>
        /// Unchanged copy of labelTrial's designer text, so each refresh replaces "{days}" in the
        /// template and not in a label that already holds a number.
        /// </summary>
        private string          _trialLabelText;
        
        private System.Windows.Forms.TextBox textBoxFirstName;
        private System.Windows.Forms.TextBox textBoxInfo;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.TextBox textBoxPhone;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.TextBox textBoxEmail;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TextBox textBoxLastName;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.TextBox textBoxCompany;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label labelTrial;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Must receive a non-null monitor, because the first UI update calls into it during
        /// construction.
        /// </summary>
        public RegistrationInfo(TrialPeriodMonitor monitor, MessageBundle pBundle)
        {
            // Set only after every step has succeeded; if InitializeComponent or the first update
            // throws, the finally block releases the form while the exception still reaches the
            // caller.
            bool bSuccessInit = false;

            try {
                _messages = pBundle;
                _trialMonitor = monitor;

                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();

                // Must come after InitializeComponent, which creates labelTrial.
                _trialLabelText = String.Copy(labelTrial.Text);

                updateUiBasedOnTrialOrRegisterState( Configuration.getMainConfiguration() );
                
                bSuccessInit = true;
            } finally {
                if (!bSuccessInit) {
                    base.Dispose(true);
                }
            }
        }



        private void updateUiBasedOnTrialOrRegisterState(AppConfig ac) {
            // Refreshes the monitor's allowed length from the configuration first, so
            // isOnTrialPeriod below sees the current value; a configured length of 0 or less means
            // no trial and shows the registration view.
            _trialMonitor.updateCachedLengthOfTrialPeriodInDays(ac);

            if (_trialMonitor.isOnTrialPeriod() ) {
                showHideDialogLabelsAndInputs(false);

                // Whole days left, clamped at 0, and 0 when the trial data is poisoned. Example:
                // 30 allowed days and 17.6 elapsed gives floor 17, so 13, and "{days}" becomes
                // "13".
                var trialDaysLeft = _trialMonitor.getDaysLeftOfTrialPeriod();

                // Update label for operations below
                
                labelTrial.Text = _trialLabelText.Replace("{days}", "" + trialDaysLeft);
                
                
                labelTrial.Visible = true;
                button2.Select();
            } else {
                labelTrial.Visible = false;
                
                showHideDialogLabelsAndInputs(true);

                // Fetch and display stored registration
                var strFirstName  = AppConfig.REGISTER_FIRSTNAME;
                // All six fields follow this pattern: the AppConfig key constant is read with
                // ReadSetting and the result goes straight into the matching read-only box.
                var firstNameFromConf = ac.ReadSetting(strFirstName, null, true );
                textBoxFirstName.Text = firstNameFromConf;

                var strLastName = AppConfig.REGISTER_LASTNAME;
                var lastNameFromConf = ac.ReadSetting(strLastName, null, true );
                textBoxLastName.Text = lastNameFromConf;

                var strEmail      = AppConfig.REGISTER_EMAIL;
                var emailFromConf = ac.ReadSetting(strEmail, null, true);
                textBoxEmail.Text = emailFromConf;

                var strPhone = AppConfig.REGISTER_PHONE;
                var phoneFromConf = ac.ReadSetting(strPhone, null, true);
                textBoxPhone.Text = phoneFromConf;

                var strCompany = AppConfig.REGISTER_COMPANY;
                var companyFromConf = ac.ReadSetting(strCompany, null, true);
                textBoxCompany.Text = companyFromConf;

                var strInfo = AppConfig.REGISTER_INFO;
                var infoFromConf = ac.ReadSetting(strInfo, null, true);
                textBoxInfo.Text = infoFromConf;

                // Focus active button always actually
                button2.Select();
            }
        }


        /// <summary>
        /// Releases only the designer container; Dispose(true) calls it.
        /// </summary>
        private void disposeComponents() {
            if (components != null)
                components.Dispose();
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RegistrationInfo));
            this.textBoxFirstName = new System.Windows.Forms.TextBox();
            this.textBoxInfo = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.textBoxPhone = new System.Windows.Forms.TextBox();
            this.label9 = new System.Windows.Forms.Label();
            this.textBoxEmail = new System.Windows.Forms.TextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.textBoxLastName = new System.Windows.Forms.TextBox();
            this.label13 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.textBoxCompany = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.labelTrial = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxFirstName
            // 
            resources.ApplyResources(this.textBoxFirstName, "textBoxFirstName");
            this.textBoxFirstName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxFirstName.Name = "textBoxFirstName";
            this.textBoxFirstName.ReadOnly = true;
            // 
            // textBoxInfo
            // 
            resources.ApplyResources(this.textBoxInfo, "textBoxInfo");
            this.textBoxInfo.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxInfo.Name = "textBoxInfo";
            this.textBoxInfo.ReadOnly = true;
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // textBoxPhone
            // 
            resources.ApplyResources(this.textBoxPhone, "textBoxPhone");
            this.textBoxPhone.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxPhone.Name = "textBoxPhone";
            this.textBoxPhone.ReadOnly = true;
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // textBoxEmail
            // 
            resources.ApplyResources(this.textBoxEmail, "textBoxEmail");
            this.textBoxEmail.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxEmail.Name = "textBoxEmail";
            this.textBoxEmail.ReadOnly = true;
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // textBoxLastName
            // 
            resources.ApplyResources(this.textBoxLastName, "textBoxLastName");
            this.textBoxLastName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxLastName.Name = "textBoxLastName";
            this.textBoxLastName.ReadOnly = true;
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // textBox2
            // 
            resources.ApplyResources(this.textBox2, "textBox2");
            this.textBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            // 
            // button1
            // 
            resources.ApplyResources(this.button1, "button1");
            this.button1.Name = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // textBoxCompany
            // 
            resources.ApplyResources(this.textBoxCompany, "textBoxCompany");
            this.textBoxCompany.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textBoxCompany.Name = "textBoxCompany";
            this.textBoxCompany.ReadOnly = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // button2
            // 
            resources.ApplyResources(this.button2, "button2");
            this.button2.Name = "button2";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // labelTrial
            // 
            resources.ApplyResources(this.labelTrial, "labelTrial");
            this.labelTrial.Name = "labelTrial";
            // 
            // RegistrationInfo
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelTrial);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.textBoxCompany);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBoxFirstName);
            this.Controls.Add(this.textBoxInfo);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.textBoxPhone);
            this.Controls.Add(this.label9);
            this.Controls.Add(this.textBoxEmail);
            this.Controls.Add(this.label12);
            this.Controls.Add(this.textBoxLastName);
            this.Controls.Add(this.label13);
            this.Controls.Add(this.label10);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegistrationInfo";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    #endregion

        /// <summary>
        /// Closes the dialog without changing any state.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        private void button2_Click(object sender, System.EventArgs e)
        {
            // ShowDialog is modal, so the check below runs only after RegisterForm has closed.
            RegisterForm f = new RegisterForm( _messages );
            f.StartPosition = FormStartPosition.CenterParent;
            f.ShowDialog( this );
            AppConfig cfg = Configuration.getMainConfiguration();
            // Success is judged by CheckSysID on the main configuration and not by a result from
            // RegisterForm. Only 0 counts as success; any other value leaves the dialog as it was.
            int checkRes = cfg.CheckSysID();
            if (checkRes == 0)
            {
                // After a successful registration, set registered state:
                _trialMonitor.setRegistered( true );
                // Copies the configured length into the monitor. Because the monitor is now
                // registered, isOnTrialPeriod is false and the following refresh shows the
                // registration details.
                _trialMonitor.setLengthOfTrialPeriodInDays(
                    cfg.getTrialPeriodLengthInDays()
                );
                updateUiBasedOnTrialOrRegisterState( cfg );
            }
        }

        /// <summary>
        /// Toggles the six labels and six boxes of the details view; labelTrial, textBox2 and both
        /// buttons are left alone.
        /// </summary>
        private void showHideDialogLabelsAndInputs(bool bVisible)
        {
            label10.Visible         = bVisible;
            label13.Visible         = bVisible;
            label12.Visible         = bVisible;
            label9.Visible          = bVisible;
            label1.Visible          = bVisible;
            label8.Visible          = bVisible;

            textBoxFirstName.Visible    = bVisible;
            textBoxLastName.Visible     = bVisible;
            textBoxEmail.Visible        = bVisible;
            textBoxPhone.Visible        = bVisible;
            textBoxCompany.Visible      = bVisible;
            textBoxInfo.Visible         = bVisible;
        }
    /// <summary>
    /// With disposing true, the container is released and base.Dispose(true) still runs if that
    /// throws; the finalizer path only calls base.Dispose(false).
    /// </summary>
    protected override void Dispose( bool disposing )
    {
      if ( disposing )
        {

        try {
          this.disposeComponents();
        } finally {
          base.Dispose( true );
        }

        }
      else
        {
        base.Dispose( false );
        }
    }
    }
}

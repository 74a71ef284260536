using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    partial class SerialDebugForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing && components != null)
                {
                    components.Dispose();
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support
        /// </summary>
        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.checkBoxRiRamTrigger = new System.Windows.Forms.CheckBox();
            this.checkBoxDsrStartStop = new System.Windows.Forms.CheckBox();
            this.checkBoxCstRecOnOff = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.checkBoxCstRecOnOff);
            this.groupBox1.Controls.Add(this.checkBoxDsrStartStop);
            this.groupBox1.Controls.Add(this.checkBoxRiRamTrigger);
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.groupBox1.Location = new System.Drawing.Point(6, 6);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(338, 58);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            // 
            // checkBoxRiRamTrigger
            // 
            this.checkBoxRiRamTrigger.AutoSize = true;
            this.checkBoxRiRamTrigger.Location = new System.Drawing.Point(26, 26);
            this.checkBoxRiRamTrigger.Name = "checkBoxRiRamTrigger";
            this.checkBoxRiRamTrigger.Size = new System.Drawing.Size(85, 17);
            this.checkBoxRiRamTrigger.TabIndex = 0;
            this.checkBoxRiRamTrigger.Text = "RI RAM Trig";
            this.checkBoxRiRamTrigger.UseVisualStyleBackColor = true;
            this.checkBoxRiRamTrigger.CheckedChanged += new System.EventHandler(this.checkBoxRiRamTrigger_CheckedChanged);
            // 
            // checkBoxDsrStartStop
            // 
            this.checkBoxDsrStartStop.AutoSize = true;
            this.checkBoxDsrStartStop.Location = new System.Drawing.Point(117, 26);
            this.checkBoxDsrStartStop.Name = "checkBoxDsrStartStop";
            this.checkBoxDsrStartStop.Size = new System.Drawing.Size(97, 17);
            this.checkBoxDsrStartStop.TabIndex = 1;
            this.checkBoxDsrStartStop.Text = "DSR start/stop";
            this.checkBoxDsrStartStop.UseVisualStyleBackColor = true;
            this.checkBoxDsrStartStop.CheckedChanged += new System.EventHandler(this.checkBoxDsrStartStop_CheckedChanged);
            // 
            // checkBoxCstRecOnOff
            // 
            this.checkBoxCstRecOnOff.AutoSize = true;
            this.checkBoxCstRecOnOff.Location = new System.Drawing.Point(220, 26);
            this.checkBoxCstRecOnOff.Name = "checkBoxCstRecOnOff";
            this.checkBoxCstRecOnOff.Size = new System.Drawing.Size(97, 17);
            this.checkBoxCstRecOnOff.TabIndex = 2;
            this.checkBoxCstRecOnOff.Text = "CST rec on/off";
            this.checkBoxCstRecOnOff.UseVisualStyleBackColor = true;
            this.checkBoxCstRecOnOff.CheckedChanged += new System.EventHandler(this.checkBoxCstRecOnOff_CheckedChanged);
            // 
            // SerialDebugForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(350, 70);
            this.Controls.Add(this.groupBox1);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(366, 109);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(366, 109);
            this.Name = "SerialDebugForm";
            this.Padding = new System.Windows.Forms.Padding(6);
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "COM -port debug signals";
            this.TopMost = true;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private GroupBox groupBox1;
        private CheckBox checkBoxRiRamTrigger;
        private CheckBox checkBoxCstRecOnOff;
        private CheckBox checkBoxDsrStartStop;
    }
}

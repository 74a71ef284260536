/*
 * A form that collects log messages in a list box, which can be saved to a text file or cleared.
 * logMsg may be called from any thread. Calls made off the GUI thread are queued onto it with
 * BeginInvoke, using a delegate built once in the constructor. On the GUI thread the message is
 * added at once. Disposing releases the designer components before the base form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace IXVAVIO
{
    //This class provides a window interface for logging messages. The logging messages
    //can be saved to a text file.
    public class LogWindow : System.Windows.Forms.Form
    {
        private System.Windows.Forms.ListBox listBox;
        private System.Windows.Forms.Button buttonSave;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button buttonClear;

        //Messages may come from threads other than the GUI thread, therefore we need to use BeginInvoke().
        private AddMessageDelegate _msgUpdater;

        public LogWindow()
        {
            // If building the controls throws, the form disposes itself before rethrowing, so no
            // half-built window stays alive.
            try
            {
                //
                // Required for Windows Form Designer support
                //
                InitializeComponent();
                // One delegate instance is reused for every queued message.
                _msgUpdater = new AddMessageDelegate(this.logMsgImpl);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }


        /// <summary>
        /// Null window or null message is silently ignored.
        /// </summary>
        public static void logMsg(LogWindow pLogWin, string msg)
        {
            if (pLogWin != null && msg != null)
            {
                pLogWin.logMsg(msg);
            }
        }
        public void logMsg(string msg)
        {
            // Off-thread calls return before the message is shown. Calls from one thread keep
            // their order in the queue.
            if (listBox.InvokeRequired == true)
            {
                listBox.BeginInvoke(this._msgUpdater, msg);//asynchronous
            }
            else
            {
                this.logMsgImpl(msg);//synchronous
            }
        }

        protected void logMsgImpl(string msg)
        {
            // BeginUpdate/EndUpdate suppress repainting of the list while the item is added.
            lock (listBox)
            {
                listBox.BeginUpdate();
                listBox.Items.Add(msg);
                listBox.EndUpdate();
            }
            // A repaint is forced only while the window is shown. Hidden windows just accumulate
            // items.
            if (this.Visible == true)
            {
                this.Invalidate();
                this.Update();
            }            
        }

        private void disposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
        }

        private void InitializeComponent()
        {
            this.listBox = new System.Windows.Forms.ListBox();
            this.buttonSave = new System.Windows.Forms.Button();
            this.buttonClear = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listBox
            // 
            this.listBox.FormattingEnabled = true;
            this.listBox.Location = new System.Drawing.Point(12, 12);
            this.listBox.Name = "listBox";
            this.listBox.ScrollAlwaysVisible = true;
            this.listBox.Size = new System.Drawing.Size(622, 433);
            this.listBox.TabIndex = 0;
            // 
            // buttonSave
            // 
            this.buttonSave.Location = new System.Drawing.Point(559, 451);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(75, 23);
            this.buttonSave.TabIndex = 1;
            this.buttonSave.Text = "Save...";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // buttonClear
            // 
            this.buttonClear.Location = new System.Drawing.Point(478, 451);
            this.buttonClear.Name = "buttonClear";
            this.buttonClear.Size = new System.Drawing.Size(75, 23);
            this.buttonClear.TabIndex = 2;
            this.buttonClear.Text = "Clear all";
            this.buttonClear.UseVisualStyleBackColor = true;
            this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
            // 
            // LogWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(646, 480);
            this.Controls.Add(this.buttonClear);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.listBox);
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(662, 519);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(662, 519);
            this.Name = "LogWindow";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "Capture - Debug messages  log";
            this.ResumeLayout(false);
        }

        private void buttonSave_Click(object sender, EventArgs e)
        {
            SaveFileDialog saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog1.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";
            // The index is 1-based, so 2 preselects the "All files" filter.
            saveFileDialog1.FilterIndex = 2;
            saveFileDialog1.RestoreDirectory = true;

            if (saveFileDialog1.ShowDialog() == DialogResult.OK)
            {
                // CreateText replaces any existing file with the same name.
                StreamWriter file = File.CreateText(saveFileDialog1.FileName);
                int numLines = listBox.Items.Count;
                for (int i = 0; i < numLines; i++)
                {
                    // The cast holds because items are added only through logMsgImpl, which adds
                    // strings.
                    file.WriteLine((string)listBox.Items[i]);
                }
                file.Close();
                MessageBox.Show(this, "Wrote " + numLines + " lines to the file " + saveFileDialog1.FileName, "Capture debug log", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void buttonClear_Click(object sender, EventArgs e)
        {
            listBox.Items.Clear();
            this.Invalidate();
            this.Update();
        }

        private delegate void AddMessageDelegate(string msg);
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                // The finally block makes the base form dispose even if freeing the components
                // throws.
                try
                {
                    this.disposeComponents();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // On the finalizer path managed components are left alone and only the base
                // cleanup runs.
                base.Dispose(false);
            }
        }
    }
} //end namespace IXVAVIO

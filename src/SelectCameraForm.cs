using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace IXVAVIO
{
    // Lets the user choose a camera of the supported camera systems
    public class SelectCameraForm : Form
    {
        private ListBox listBoxCameras;
        private ArrayList _systems;
        private ArrayList _indexes;

        public SelectCameraForm(ArrayList supportedSystems, FpsCounter fpsCounter, DiagnosticLog diagnosticsLog)
        {
            _systems = new ArrayList();
            _indexes = new ArrayList();
            listBoxCameras = new ListBox();
            listBoxCameras.SetBounds(12, 12, 360, 120);
            foreach (string system in supportedSystems)
            {
                AbstractCameraControll.setSystem(system);
                AbstractCameraControll camera = AbstractCameraControll.getCameraControll(fpsCounter, diagnosticsLog);
                ArrayList names = (camera != null) ? camera.getCameraNames() : new ArrayList();
                for (int idx = 0; idx < names.Count; idx++)
                {
                    listBoxCameras.Items.Add(system + ": " + names[idx]);
                    _systems.Add(system);
                    _indexes.Add(idx);
                }
            }
            Button buttonOk = new Button { Text = "OK", DialogResult = DialogResult.OK };
            Button buttonCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            buttonOk.SetBounds(216, 142, 75, 25);
            buttonCancel.SetBounds(297, 142, 75, 25);
            listBoxCameras.DoubleClick += delegate { DialogResult = DialogResult.OK; };
            ClientSize = new Size(384, 179);
            Controls.AddRange(new Control[] { listBoxCameras, buttonOk, buttonCancel });
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Text = Module1.ReplaceCaptureBrandName("Capture-H");
            if (listBoxCameras.Items.Count > 0)
            {
                listBoxCameras.SelectedIndex = 0;
            }
        }

        // The camera system of the chosen camera, or null
        public string getSelectedSystem()
        {
            int sel = listBoxCameras.SelectedIndex;
            return (sel >= 0) ? (string)_systems[sel] : null;
        }

        public int getSelectedIndex()
        {
            int sel = listBoxCameras.SelectedIndex;
            return (sel >= 0) ? (int)_indexes[sel] : -1;
        }
    }
}

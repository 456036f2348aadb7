using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace CustomizeOpenFileDialog.Controls
{
    /// <summary>
    /// Shows a real OpenFileDialog with this control inside the dialog window, below its file
    /// list. As the dialog opens, OnFileNameChanged is called once with the folder it shows; after
    /// that, once with the full path of each file the user selects.
    /// </summary>
    public class OpenFileDialogEx : UserControl
    {
        private OpenFileDialog openDialog = new OpenFileDialog();

        /// <summary>
        /// The dialog itself: set Filter or InitialDirectory before ShowDialog, read FileName after.
        /// </summary>
        public OpenFileDialog OpenDialog
        {
            get
            {
                return openDialog;
            }
        }

        public DialogResult ShowDialog()
        {
            Application.Idle += OnDialogIdle;
            try
            {
                return openDialog.ShowDialog();
            }
            finally
            {
                Application.Idle -= OnDialogIdle;
            }
        }

        public virtual void OnFileNameChanged(string filePath)
        {
        }

        /// <summary>
        /// Runs once inside the dialog's modal loop, where the dialog is the newest open form.
        /// </summary>
        private void OnDialogIdle(object sender, EventArgs e)
        {
            Application.Idle -= OnDialogIdle;
            Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
            ListView fileView = null;
            foreach (Control control in dialog.Controls)
            {
                if (control is ListView)
                {
                    fileView = (ListView)control;
                }
            }

            if (Parent != dialog)
            {
                // The dialog's own controls are anchored. Holding them at the top while the dialog
                // grows taller opens the new room below all of them; their anchors then apply
                // again.
                Dictionary<Control, AnchorStyles> anchors = new Dictionary<Control, AnchorStyles>();
                foreach (Control control in dialog.Controls)
                {
                    anchors[control] = control.Anchor;
                    control.Anchor = (control.Anchor & ~AnchorStyles.Bottom) | AnchorStyles.Top;
                }
                int top = dialog.ClientSize.Height;
                dialog.ClientSize = new Size(Math.Max(dialog.ClientSize.Width, Width), top + Height);
                foreach (KeyValuePair<Control, AnchorStyles> anchor in anchors)
                {
                    anchor.Key.Anchor = anchor.Value;
                }

                Location = new Point(0, top);
                Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                dialog.Controls.Add(this);
                fileView.SelectedIndexChanged += OnFileViewSelectedIndexChanged;
            }
            OnFileNameChanged(CurrentFolder(fileView));
        }

        private void OnFileViewSelectedIndexChanged(object sender, EventArgs e)
        {
            ListView fileView = (ListView)sender;
            if (fileView.SelectedItems.Count > 0)
            {
                string filePath = Path.Combine(CurrentFolder(fileView), fileView.SelectedItems[0].Text);
                if (File.Exists(filePath))
                {
                    OnFileNameChanged(filePath);
                }
            }
        }

        /// <summary>
        /// The folder the dialog's file list shows, read from its CurrentRealFolder property.
        /// </summary>
        private static string CurrentFolder(ListView fileView)
        {
            return (string)fileView.GetType().GetProperty("CurrentRealFolder").GetValue(fileView, null);
        }
    }
}

using System;
using System.Windows.Forms;

/// <summary>
/// Shows the open dialog with the preview panel, starting in the folder given as the first
/// argument, and prints the chosen file's path.
/// </summary>
static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        CustomizeOpenFileDialog.CustomizeOpenFileDialog dialog = new CustomizeOpenFileDialog.CustomizeOpenFileDialog();
        if (args.Length > 0)
        {
            dialog.OpenDialog.InitialDirectory = args[0];
        }
        if (dialog.ShowDialog() == DialogResult.OK)
        {
            Console.WriteLine(dialog.OpenDialog.FileName);
        }
    }
}

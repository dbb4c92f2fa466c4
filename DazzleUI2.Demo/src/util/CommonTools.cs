using Microsoft.Win32;

namespace DazzleUI2.Demo.util
{
    public static class CommonTools
    {
        /// <summary>
        /// Lets the user choose one or more files; null when the dialog is cancelled.
        /// </summary>
        public static string[] chooseFile(string filter = null)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Multiselect = true;
            if (filter != null)
                dialog.Filter = filter;
            if (dialog.ShowDialog() != true)
                return null;
            return dialog.FileNames;
        }
    }
}

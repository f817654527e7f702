// Stand-in for RhinoCommon: dialogs, asked and answered on the command line.
namespace Rhino.UI
{
    public enum ShowMessageButton
    {
        YesNo
    }

    public enum ShowMessageIcon
    {
        Question
    }

    public enum ShowMessageResult
    {
        No,
        Yes
    }

    public static class Dialogs
    {
        public static ShowMessageResult ShowMessage(string message, string title, ShowMessageButton buttons, ShowMessageIcon icon)
        {
            // buttons and icon are ignored here, and any answer but Yes, in any letter case, gives
            // No, where Rhino shows a dialog with the requested buttons.
            RhinoApp.WriteLine("{0}: {1} ( Yes No )", title, message);
            var answer = RhinoApp.ReadLine();
            return string.Equals(answer, "Yes", System.StringComparison.OrdinalIgnoreCase) ? ShowMessageResult.Yes : ShowMessageResult.No;
        }
    }

    public class OpenFileDialog
    {
        public string FileName { get; set; } = "";

        public bool ShowOpenDialog()
        {
            RhinoApp.WriteLine("File to open:");
            var path = RhinoApp.ReadLine();
            if (string.IsNullOrEmpty(path)) return false;
            FileName = path;
            return true;
        }
    }

    public class SaveFileDialog
    {
        public string Title { get; set; }
        public string Filter { get; set; }
        public string FileName { get; set; } = "";
        public string DefaultExt { get; set; }
        public string InitialDirectory { get; set; }

        public bool ShowSaveDialog()
        {
            RhinoApp.WriteLine("{0} - file to save:", Title ?? "Save");
            var path = RhinoApp.ReadLine();
            if (string.IsNullOrEmpty(path)) return false;
            if (!System.IO.Path.HasExtension(path) && DefaultExt != null) path += DefaultExt;
            FileName = path;
            return true;
        }
    }
}

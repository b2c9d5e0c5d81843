// Stand-in for the Windows open and save file dialogs (comdlg32). The dialog's answer is the
// path that the host's "choose PATH" command or a test put in Choice; none means cancel.
using System.IO;
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
public class OpenFileName
{
    public int structSize;
    public string filter;
    public string file;
    public int maxFile;
    public string fileTitle;
    public int maxFileTitle;
    public string initialDir;
    public string title;
    public int flags;
    public string defExt;
}

public static class WindowDll
{
    /// <summary>The file the next dialog returns; taken by that dialog.</summary>
    public static string Choice;

    public static bool GetOpenFileName(OpenFileName ofn) => Answer(ofn);
    public static bool GetSaveFileName(OpenFileName ofn) => Answer(ofn);

    static bool Answer(OpenFileName ofn)
    {
        string chosen = Choice;
        Choice = null;
        if (string.IsNullOrEmpty(chosen)) return false;
        ofn.file = chosen;
        ofn.fileTitle = Path.GetFileName(chosen.TrimEnd('/', '\\'));
        return true;
    }
}

/*
 * Shows the Windows save dialog through WindowDll.GetSaveFileName and, only when the user
 * confirms, raises the static OnEvent with the chosen file and file title.
 */
using System.Runtime.InteropServices;

/// <summary>
/// 保存对话框：确认后通知所选路径与名称
/// </summary>
public class SaveFile
{
    public delegate void OnEventHandler(string file, string fileName);
    public static event OnEventHandler OnEvent;

    public void GetSaveFile(string name)
    {
        OpenFileName ofn = new OpenFileName();
        ofn.structSize = Marshal.SizeOf(ofn);
        // Each filter string ends in \0, and a second \0 closes the list; this one offers all
        // files.
        ofn.filter = "All Files\0*.*\0\0";
        ofn.file = name;
        ofn.maxFile = 256;
        ofn.fileTitle = new string(new char[64]);
        ofn.maxFileTitle = ofn.fileTitle.Length;
        ofn.title = "选择工程位置";
        ofn.flags = 0x00080000 | 0x00000800 | 0x00000008;
        //调用方每次打开对话框前订阅：只通知这一次，不留下已关闭界面的订阅
        OnEventHandler handler = OnEvent;
        // The event is cleared before the dialog opens, so cancelling also drops the subscription.
        OnEvent = null;
        if (WindowDll.GetSaveFileName(ofn) && handler != null)
        {
            handler(ofn.file, ofn.fileTitle);
        }
    }
}

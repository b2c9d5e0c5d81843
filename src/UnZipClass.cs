/*
 * Extracts a zip file into a folder with SharpZipLib's FastZip.
 */
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// 解压
/// </summary>
public class UnZipClass
{
    public void UnZipDirectory(string zipFile, string directory)
    {
        new FastZip().ExtractZip(zipFile, directory, null);
    }
}

/*
 * Zips every file under a folder, subfolders included, with SharpZipLib at the given level and
 * buffer size. The archive is written to zipFile plus ".tmp", and that file and zipFile are
 * skipped if they lie inside the folder. Finally the finished archive replaces zipFile.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

/// <summary>
/// 压缩文件夹（压缩包本身不会被压进去）
/// </summary>
public class zipclass
{
    int bufferSize;
    int level;

    public zipclass(int bufferSize, int level)
    {
        this.bufferSize = bufferSize;
        this.level = level;
    }

    public void ZipDerctory(string directory, string zipFile)
    {
        // The trailing slash is trimmed so that the full folder path plus one separator is exactly
        // the prefix cut from each entry name below.
        directory = directory.Replace('\\', '/').TrimEnd('/');
        zipFile = Path.GetFullPath(zipFile.Replace('\\', '/'));
        string temp = zipFile + ".tmp";
        using (ZipOutputStream zip = new ZipOutputStream(File.Create(temp)))
        {
            zip.SetLevel(level);
            // A bufferSize of zero makes every entry empty, since Read then returns 0 at once.
            byte[] buffer = new byte[bufferSize];
            foreach (string file in Directory.GetFiles(directory, "*", SearchOption.AllDirectories))
            {
                string full = Path.GetFullPath(file);
                if (full == zipFile || full == temp)
                {
                    continue;
                }
                // Entry names are relative and use forward slashes: folder C:/a and file
                // C:/a/sub/x.txt give "sub/x.txt".
                zip.PutNextEntry(new ZipEntry(full.Substring(Path.GetFullPath(directory).Length + 1).Replace('\\', '/')));
                using (FileStream input = File.OpenRead(full))
                {
                    int count;
                    while ((count = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        zip.Write(buffer, 0, count);
                    }
                }
            }
        }
        // Delete does nothing when zipFile is absent; it must run first because Move fails if the
        // target exists.
        File.Delete(zipFile);
        File.Move(temp, zipFile);
    }
}

/*
 * Reads the machine's drives and stores the first drive's name in a static field.
 */
using System.IO;

namespace LocalDriveInfo
{
    class Program
    {
        public static string str;
        static void Main(string[] args)
        {
            // 获取本机驱动器
            DriveInfo[] driveInfos = DriveInfo.GetDrives();
            str = driveInfos[0].Name;
        }
    }
}

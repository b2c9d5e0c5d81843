/*
 * Two singletons, each created on first request, share the current project: CreateXml keeps the
 * project path and type set by GetCreateXml, and UICreateXml reads that path to create the 2D
 * layer file Data/UI.xml. GetCreateXml has to run first, because the file name is built by
 * appending to path.
 */
using System.IO;

namespace SQ
{
    /// <summary>
    /// 记录当前工程目录与类型
    /// </summary>
    public class CreateXml
    {
        private static CreateXml instance;
        public string path;
        public string type;

        public static CreateXml CreateInstance()
        {
            if (instance == null)
            {
                instance = new CreateXml();
            }
            return instance;
        }

        public void GetCreateXml(string _path, string _type)
        {
            path = _path;
            type = _type;
        }
    }

    /// <summary>
    /// AR 工程的 2D 层文件 Data/UI.xml，没有时创建
    /// </summary>
    public class UICreateXml
    {
        private static UICreateXml instance;

        public static UICreateXml CreateInstance()
        {
            if (instance == null)
            {
                instance = new UICreateXml();
            }
            return instance;
        }

        public void createXml()
        {
            // path is joined with no separator, so it must end in one: "C:/work/ar/" gives
            // "C:/work/ar/Data/UI.xml"; a null path gives a plain "Data/UI.xml".
            string file = CreateXml.CreateInstance().path + "Data/UI.xml";
            if (!File.Exists(file))
            {
                // An existing file is left as it is; if the Data folder is missing, WriteAllText
                // throws.
                File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"utf-8\"?><root></root>");
            }
        }
    }
}

/*
 * Captures Unity warnings, errors, asserts and exceptions and appends them to a per-day text file
 * under the persistent data path. HandleLog only queues lines; Update drains the queue once per
 * frame, writing each line with a timestamp. Log keeps a short in-memory list of formatted
 * messages, and SendEmail mails the day's file over SMTP.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Net.Mail;
using System.Net;

public class OutLog : MonoBehaviour
{
    public static OutLog Instance;

    private static List<string> mLines = new List<string>();
    /// <summary>
    /// Lines waiting to be written; static, so every instance shares one queue.
    /// </summary>
    private static List<string> mWriteTxt = new List<string>();
    private bool isBo;
    string outpath;

    void Awake()
    {
        Instance = this;
    }
    // Use this for initialization
    void Start()
    {
        // The date is fixed when Start runs, so a session that passes midnight keeps writing to
        // its first day's file.
        outpath = Application.persistentDataPath + "/" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
        Application.logMessageReceived += HandleLog;
        // This is an info message, which HandleLog does not queue.
        Debug.Log("工程：" + EditProjectUI.btn_pathorname);
        isBo = false;
    }
    void OnDestroy()
    {
        Application.logMessageReceived -= HandleLog;
    }
    void Update()
    {
        if (mWriteTxt.Count > 0)
        {
            // Snapshot first and clear after writing, so each queued line is written once.
            string[] temp = mWriteTxt.ToArray();
            if (!File.Exists(outpath))
            {
                // File.Create returns an open stream, closed at once so the append stream below
                // can open the file.
                FileStream st = File.Create(outpath);
                st.Close();
            }
            FileStream fs = new FileStream(outpath, System.IO.FileMode.Append);
            StreamWriter writer = new StreamWriter(fs, System.Text.Encoding.UTF8);
            foreach (string line in temp)
            {
                // Timestamps use month-day and a 12-hour clock (hh) with no AM/PM marker.
                writer.WriteLine(DateTime.Now.ToString("MM-dd hh:mm:ss") + ":" + line);
            }
            writer.Close();
            fs.Close();
            mWriteTxt.Clear();
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        if (type == LogType.Error || type == LogType.Assert || type == LogType.Exception || type == LogType.Warning)
        {
            mWriteTxt.Add(type + "  " + logString);
        }
    }
    public static void Log(params object[] objs)
    {
        string text = "";
        // Joins the arguments with ", ", e.g. Log(3, "x") builds "3, x".
        for (int i = 0; i < objs.Length; ++i)
        {
            if (i == 0)
            {
                text += objs[i].ToString();
            }
            else
            {
                text += ", " + objs[i].ToString();
            }
        }
        if (Application.isPlaying)
        {
            // Removal happens only above 20 entries, so the list holds at most 21: at 21 the
            // oldest goes and the new one brings it back to 21.
            if (mLines.Count > 20)
            {
                mLines.RemoveAt(0);
            }
            mLines.Add(text);
        }
    }
    void OnGUI()
    {
    }
    /// <summary>
    /// 3 发送邮件
    /// </summary>
    /// <param name="strFromEmail">发件人辆子邮箱</param>
    /// <param name="strFromNick">发件人名称  不知道是干嘛用的</param>
    /// <param name="strToEmail">发送至辆子邮箱</param>
    /// <param name="strSubject">邮件标题</param>
    private void SendEmail(string strFromEmail, string strFromNick, string strToEmail, string strSubject)
    {
        try
        {
            // Display names are the part of the address before '@'; the sender's is used only when
            // strFromNick is empty.
            string strToNick = strToEmail.Split('@')[0];
            if (strFromNick.Length == 0)
            {
                strFromNick = strFromEmail.Split('@')[0];
            }
            // Reads the whole day's log, so Start must have set outpath and the file must exist,
            // or ReadAllText throws.
            String contextString = File.ReadAllText(outpath, System.Text.Encoding.UTF8);
            //创建消息对象
            System.Net.Mail.MailMessage objMailMsg = new System.Net.Mail.MailMessage();
            //设置发件人,发件人需要与设置的邮件发送服务器的邮箱一致
            objMailMsg.From = new System.Net.Mail.MailAddress(strFromEmail, strFromNick, Encoding.GetEncoding("utf-8"));
            //设置收件人,可添加多个
            objMailMsg.To.Add(new System.Net.Mail.MailAddress(strToEmail, strToNick, Encoding.GetEncoding("utf-8")));

            //设置邮件标题
            objMailMsg.Subject = strSubject;
            //设置邮件内容
            objMailMsg.Body = contextString;
            // As HTML, the file's line breaks are not rendered as breaks.
            objMailMsg.IsBodyHtml = true;

            //创建SMTP客户端
            System.Net.Mail.SmtpClient smtpClient = new System.Net.Mail.SmtpClient();

            smtpClient.DeliveryMethod = System.Net.Mail.SmtpDeliveryMethod.Network;
            //ssl加密连接
            smtpClient.EnableSsl = false;
            //设置端口
            smtpClient.Port = 25;
            //设置邮件发送域
            smtpClient.Host = "smtp.163.com";
            //设置用户名密码
            smtpClient.UseDefaultCredentials = false;
            System.Net.NetworkCredential nc = new System.Net.NetworkCredential("YOUR_SMTP_USER", "YOUR_SMTP_PASSWORD");
            smtpClient.Credentials = nc.GetCredential("smtp.163.com", 25, "BASIC");
            smtpClient.Send(objMailMsg);
        }
        catch
        {
            throw;
        }
    }
}

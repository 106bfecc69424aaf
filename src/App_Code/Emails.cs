/*
 * Builds notification emails for a project update and sends them in the background. The
 * constructor sets the sender, the placeholder templates and the subscriber recipients. Callers
 * fill each placeholder through AddEmailDatas, then pass the message to MailServer.SendWithThread,
 * which sends it on its own thread and logs any failure.
 */
using System;
using System.Configuration;
using System.Data;
using System.Net.Mail;
using System.Threading;
using QuasaLia.WACommon.Log;
using QuasaLia.WADAL;
using QuasaLia.WAModel.Projects;

namespace Bingo.Infrastructure.Emails
{
    public class ProjectUpdateEmail : MailMessage
    {
        public ProjectUpdateEmail(ProjectUpdate update, string mailbox)
        {
            From = new MailAddress(mailbox + "@" + ConfigurationManager.AppSettings["MailDomain"]);
            Subject = "{projectName} 第{updateNumber}次更新";
            Body = "{nickName} 更新了项目 {projectName}(编号 {projectId}):\n\n{updateContent}";
            // DbHelper turns every property of update into an @-parameter, so the query's
            // @ProjectID binds to update.ProjectID.
            foreach (DataRow row in DbHelper.Query("select Email from [User] join ProjectNoticeSubscribe using (UserID) where ProjectID=@ProjectID", update).Tables[0].Rows)
                To.Add(row["Email"].ToString());
        }

        /// <summary>
        /// Replaces "{key}" in both subject and body, so key projectName with value X fills both; a
        /// placeholder never filled stays in the text as written.
        /// </summary>
        public void AddEmailDatas(string key, string value)
        {
            Subject = Subject.Replace("{" + key + "}", value);
            Body = Body.Replace("{" + key + "}", value);
        }
    }

    public class MailServer
    {
        public static readonly MailServer Instance = new MailServer();

        public void SendWithThread(MailMessage mail)
        {
            if (mail.To.Count == 0)
                return;
            new Thread(() =>
            {
                try
                {
                    new SmtpClient().Send(mail);
                }
                catch (Exception ex)
                {
                    Logger.WriteErrorLog(ex);
                }
            }).Start();
        }
    }
}

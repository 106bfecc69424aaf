/*
 * Keeps the signed-in user in session state and appends error entries to App_Data/error.log.
 */
using System;
using System.IO;
using System.Web;

namespace WACommon.Web
{
    public class WebUser
    {
        public int UserId { get; set; }
        public string DisplayName { get; set; }
        public bool IsAuthenticated { get { return UserId != 0; } }
    }

    public class BasePage : System.Web.UI.Page
    {
        public WebUser CurrentUser
        {
            // A missing session entry yields a new WebUser with UserId 0, which is unauthenticated
            // and is not stored back into the session.
            get { return Session["CurrentUser"] as WebUser ?? new WebUser(); }
            set { Session["CurrentUser"] = value; }
        }
    }
}

namespace QuasaLia.WACommon.Log
{
    public static class Logger
    {
        static readonly object sync = new object();

        public static void WriteErrorLog(object error)
        {
            // The lock stops concurrent writers in this process, such as mail-sending threads,
            // from appending at the same moment.
            lock (sync)
                File.AppendAllText(HttpRuntime.AppDomainAppPath + "App_Data/error.log", DateTime.Now + " " + error + Environment.NewLine);
        }
    }
}

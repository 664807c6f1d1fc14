/*
 * Builds HTML notification emails for a report and sends them over SMTP on port 25, using the host
 * and input directory from application settings. Each send method first calls
 * Common.GetServerSettings with the settings and report name, and does nothing at all when that
 * returns null. When the server settings' testing flag is "Yes", mail goes to the global ToEmail
 * address instead of the real recipient, and that recipient's address is appended to the subject.
 * Two fixed templates supply the body text, and the type argument picks between them.
 */
using DravoLia.Models;
using DravoLia.Utility;
using System;
using System.Configuration;
using System.Text;
using System.Net.Mail;
using System.IO;

namespace DravoLia.Mail
{
    public class GetEmail
    {


        /// <summary>
        /// Sends one report email with at most one attachment; unlike SendEmail, the subject has no
        /// department prefix and no instruction documents are added.
        /// </summary>
        public static void SendEmailNoDept(string filename, int type, string emailAddress, string dept, Settings settings=null, string ReportName = "")
        {

            ServerSettings serverSettings = Common.GetServerSettings(settings, ReportName);

            if (serverSettings != null)
            {

                StringBuilder strText = new StringBuilder();
                string isTesting = serverSettings.testing;
                MailMessage msg;

                // Only the exact, case-sensitive string "Yes" turns on test mode; any other value,
                // null included, sends to emailAddress.
                if (isTesting == "Yes")
                {
                     msg = new MailMessage(settings.GlobalSettings.FromEmail, settings.GlobalSettings.ToEmail);
                    msg.Subject = serverSettings.EmailSubject + emailAddress;
                }
                else
                {
                    msg = new MailMessage(settings.GlobalSettings.FromEmail, emailAddress);
                    msg.Subject = serverSettings.EmailSubject;
                }
                SmtpClient SmtpServer = new SmtpClient();
                SmtpServer.Port = 25;
                SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
                SmtpServer.UseDefaultCredentials = false;
                SmtpServer.Host = ConfigurationManager.AppSettings["SmtpHost"];

                msg.IsBodyHtml = true;
                // The InputDirectory setting must exist, because its value is dereferenced here
                // before the filename is checked.
                string inDir = ConfigurationManager.AppSettings["InputDirectory"].ToString();

                // Only the empty string means no attachment; a null filename takes the attachment
                // branch.
                if (filename != "")
                {
                    Attachment attachment;
                    attachment = new System.Net.Mail.Attachment(filename);
                    msg.Attachments.Add(attachment);

                   
                    // Replace removes every occurrence of the input directory path, so only the
                    // part of the path after that prefix is recorded.
                    strText.AppendLine("File Attached: " + filename.Replace(inDir, ""));
                }
                else
                {
                    strText.AppendLine("No Late or Warnings found");
                }

                // A type of 1 selects the EmailPMBody text and every other value selects
                // EmailBUHBody; only the Body string is copied from the template message.
                if (type == 1)
                { msg.Body = EmailPMBody().Body; }
                else
                    msg.Body = EmailBUHBody().Body;



                // Disposing the message closes the attachment files, also when Send throws.
                using (msg)
                using (SmtpServer)
                {
                    SmtpServer.Send(msg);
                }
            }
        }
        /// <summary>
        /// Works like SendEmailNoDept, but puts dept at the start of the subject; when a report
        /// file is given, it also attaches two instruction documents from the input directory.
        /// </summary>
        public static void SendEmail(string filename, int type, string emailAddress, string dept, Settings settings = null, string ReportName = "")
        {

            ServerSettings serverSettings = Common.GetServerSettings(settings, ReportName);

            if (serverSettings != null)
            {
                StringBuilder strText = new StringBuilder();
                string isTesting = serverSettings.testing;
                MailMessage msg;

                if (isTesting == "Yes")
                {
                    msg = new MailMessage(settings.GlobalSettings.FromEmail,settings.GlobalSettings.ToEmail);
                    msg.Subject =  dept + " " + serverSettings.EmailSubject + " " + emailAddress;
                }
                else
                {
                    msg = new MailMessage(settings.GlobalSettings.FromEmail, emailAddress);
                    msg.Subject= dept + " " + serverSettings.EmailSubject;
                }
                SmtpClient SmtpServer = new SmtpClient();
                SmtpServer.Port = 25;
                SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
                SmtpServer.UseDefaultCredentials = false;
                SmtpServer.Host = ConfigurationManager.AppSettings["SmtpHost"];

                msg.IsBodyHtml = true;
                
                if (filename != "")
                {
                    Attachment attachment;
                    // InputDirectory is read only when a file is attached, unlike in
                    // SendEmailNoDept.
                    string inDir = ConfigurationManager.AppSettings["InputDirectory"].ToString();
                    attachment = new System.Net.Mail.Attachment(filename);
                    msg.Attachments.Add(attachment);
                    // The instruction documents are resolved against InputDirectory with
                    // Path.Combine. The Attachment constructor opens each file, so a missing
                    // document throws before anything is sent.
                    attachment = new System.Net.Mail.Attachment(
                        Path.Combine(inDir, "Instructions_to_download_the_CyriTo_Standard_Invices_WIP_and_AR.docx"));
                    msg.Attachments.Add(attachment);
                    attachment = new System.Net.Mail.Attachment(
                        Path.Combine(inDir, "How_to_enter_WIP_and_AR_comments_in_Vision.docx"));
                    msg.Attachments.Add(attachment);
                    strText.AppendLine("File Attached: " + filename.Replace(inDir, ""));
                }
                else
                {
                    strText.AppendLine("No Late or Warnings found");
                }
               
                if (type == 1)
                { msg.Body = EmailPMBody().Body; }
                else
                    msg.Body = EmailBUHBody().Body;


                // Disposing the message closes the attachment files, also when Send throws.
                using (msg)
                using (SmtpServer)
                {
                    SmtpServer.Send(msg);
                }
            }
        }

        /// <summary>
        /// Sends the text built up in sb as the HTML body, from DefaultEmail to the global ToEmail
        /// address, under a fixed subject. There is no test-mode branch because the recipient is
        /// always the configured address.
        /// </summary>
        public static void SendUpdateEmail(StringBuilder sb, Settings settings = null, string ReportName = "")
        {

            ServerSettings serverSettings = Common.GetServerSettings(settings, ReportName);
            if (serverSettings != null)
            {
                string ToEmailAddress = settings.GlobalSettings.ToEmail;
                MailMessage msg = new MailMessage(settings.GlobalSettings.DefaultEmail, ToEmailAddress);
                SmtpClient SmtpServer = new SmtpClient();
                SmtpServer.Port = 25;
                SmtpServer.DeliveryMethod = SmtpDeliveryMethod.Network;
                SmtpServer.UseDefaultCredentials = false;
                SmtpServer.Host = ConfigurationManager.AppSettings["SmtpHost"];

                msg.IsBodyHtml = true;
                msg.Subject = "Job Update: WIP AND AR Tracking ";
                // The StringBuilder content is used as is, so any HTML markup it holds is
                // rendered.
                msg.Body = sb.ToString();

                using (msg)
                using (SmtpServer)
                {
                    SmtpServer.Send(msg);
                }
            }
        }

        #region Template
        /// <summary>
        /// Returns a MailMessage that only carries a body string; callers copy its Body, and the
        /// message itself is never sent.
        /// </summary>
        public static MailMessage EmailPMBody()
        {
            MailMessage msg = new MailMessage();
            msg.IsBodyHtml = true;
            msg.Body = "";
            // Each paragraph is appended to the empty body in turn, so the order of these lines is
            // the order shown to the reader.
            msg.Body += "<p><em> Please do not reply to this email. You are receiving this email because one or more of your projects has WIP older than 60 days or AR older than 90 days. The attached file lists the projects that require your attention and resolution. </em ></p>";
            msg.Body += "<p></p><p><em>See the attached document for the information that needs to be entered into Vision as well as instructions for entering this information into Vision<em></p>";

            return msg;
        }

        /// <summary>
        /// The template for every type other than 1; it adds that each project manager listed in
        /// the attached file got a similar email with instructions.
        /// </summary>
        public static MailMessage EmailBUHBody()
        {

            MailMessage msg = new MailMessage();
            msg.IsBodyHtml = true;
            msg.Body = "";
            msg.Body += "<p></p><p><em>Please do not reply to this email.  You are receiving this email because one or more of your projects has WIP older than 60 days or AR older than 90 days. The attached file lists the projects that require your attention and resolution<em></p>";
            msg.Body += "<p><em> The project manager for each project listed in the attached has received a similar email with instructions to provide answers to specific questions as comments in vision.  Instructions for entering comments in Vision are in the attached document. </em ></p>";



            return msg;
        }

        #endregion
    }
}

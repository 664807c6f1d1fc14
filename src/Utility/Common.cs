/*
 * Shared helpers: a log4net logger accessor, case-insensitive lookups of a report's server entry
 * and of a department's email addresses, and XmlSerializer-based conversion of objects to XML text
 * or an XmlDocument and of XML text back into an object. Program uses CreateObject to load its
 * settings and GetServerSettings to find each report's entry.
 */
using log4net;
using DravoLia.Models;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;

namespace DravoLia.Utility
{
    public static class Common
    {
        /// <summary>
        /// The logger is named after Common itself, so every entry written through LogEntry carries
        /// that name, whichever class makes the call.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static ILog LogEntry
        {
            get
            {
                // Re-reads the log4net configuration from the application's config file on every
                // access, before the shared logger is returned.
                log4net.Config.XmlConfigurator.Configure();
                return log;
            }
        }

        /// <summary>
        /// Case-insensitive match on reportname. The first match wins when there are duplicates,
        /// and null is returned when nothing matches, also for null settings or Servers. A null
        /// reportname in any entry throws.
        /// </summary>
        public static ServerSettings GetServerSettings(Settings settings, string reportName)
        {
            return settings?.Servers?.Where(x => x.reportname.ToUpper() == reportName.ToUpper()).FirstOrDefault();
        }

        public static string ConvertToXML(Object obj)
        {
            if (obj != null)
            {
                var m = new MemoryStream();
                var ser = new XmlSerializer(obj.GetType());
                ser.Serialize(m, obj);
                var xmlDoc = new XmlDocument();
                // Keeps the serializer's indentation and line breaks in the returned text.
                xmlDoc.PreserveWhitespace = true;
                // Rewinds the stream after serializing; without it Load would start reading at the
                // end of the written data.
                m.Position = 0;

                xmlDoc.Load(m);
                return xmlDoc.InnerXml;
            }
            else return string.Empty;
        }

        public static string FindEmailRecipients(ServerSettings serverSettings, string DeptName)
        {
            string retval = string.Empty;

            // The first case-insensitive dept match wins, and no match leaves the result as an
            // empty string.
            EmailRecipient emailRecipient = serverSettings.emaillist.Where(x => x.dept.ToUpper() == DeptName.ToUpper()).FirstOrDefault();
            if (emailRecipient != null)
            {
                retval = emailRecipient.emailadresses;
            }

            return retval;
        }

        public static XmlDocument CreateXMLDocument(Object obj)
        {
            if (obj != null)
            {
                var m = new MemoryStream();
                var ser = new XmlSerializer(obj.GetType());
                ser.Serialize(m, obj);
                var xmlDoc = new XmlDocument();
                xmlDoc.PreserveWhitespace = true;
                m.Position = 0;

                xmlDoc.Load(m);
                return xmlDoc;
            }
            else return null;
        }

        /// <summary>
        /// Only the type of YourClassObject is used. Returns null for an empty string or for any
        /// exception during deserialization; the exception is logged.
        /// </summary>
        public static object CreateObject(string XMLString, object YourClassObject)
        {
            try
            {
                // A null string passes this check, and StringReader then throws; the catch turns
                // that case into null as well.
                if (XMLString != "")
                {
                    System.Xml.Serialization.XmlSerializer xmlSerializer =
                            new System.Xml.Serialization.XmlSerializer(YourClassObject.GetType());

                    return xmlSerializer.Deserialize(new System.IO.StringReader(XMLString));
                }
                else
                    return null;
            }
            catch (Exception ex)
            {
                LogEntry.Error(ex.ToString());
                return null;
            }
        }
    }
}

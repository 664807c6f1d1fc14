/*
 * Runs a report's configured query and returns the rows as a DataTable. GetTableData maps
 * FT_BUH_EXTRACT and EPR_HR to the finance tracker connection and the three WIP report names to
 * the health management one. It uses the report's ServerSettings.storeproc as the command text and
 * fills a new table. A SqlException is written to sb and the log instead of propagating, so the
 * caller gets whatever rows were filled.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Text;
using DravoLia.Models;
using DravoLia.Utility;


namespace DravoLia.ReportGenerators
{
    public static class GetData
    {

        public static DataTable GetTableData(StringBuilder sb, string reportName, Settings settings)
        {
	        string connectionString = string.Empty;
            switch (reportName)
            {
                case "FT_BUH_EXTRACT":
                case "EPR_HR":
                    connectionString = settings.GlobalSettings.connectionFinanceTrackerString;
                    break;
                case "FULL_WIP_REPORT":
                case "BUH_FRI_ONLY_WIP":
                case "WIP_AR_REPORT_AHOC":
                    connectionString = settings.GlobalSettings.connectionHealthManagementString;
                    break;
                default: break;
                
            }

            // A null result means the report has no settings entry, so the method returns null
            // without opening any connection.
            var serverSettings = Common.GetServerSettings(settings, reportName);
            if (serverSettings != null)
            {


                var dt = new DataTable();

		        var conn = new SqlConnection(connectionString);

		        try
				{
					// The adapter opens and closes the connection itself during Fill, so no Open
					// call is needed before it.
					using (var da = new SqlDataAdapter(serverSettings.storeproc, conn))
					{
						da.Fill(dt);
					}
				}
				catch (SqlException sx)
				{
					sb.AppendLine("Failed: Executing Exception Report  \n ");
					sb.AppendLine(sx.ToString ());
					Common.LogEntry.Error(sx.Errors);
				}
				finally
				{
					conn.Close();
					conn.Dispose();
				}
                return dt;
            }
            else
                return null;
        }
    }
  }

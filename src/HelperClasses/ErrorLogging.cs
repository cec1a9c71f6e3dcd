/*
 * Sends exception details to the server's error log through DataAccess.PostError, and falls back
 * to a local file through FileLogger when the post returns any status other than OK. Exceptions
 * raised while building or posting the record are written to the file log themselves, and a
 * failure there is swallowed, so LogError does not pass exceptions on to its callers.
 */
using System;
using AftermathClient.Business;
using RestSharp;
using System.Net;

namespace AftermathClient.HelperClasses
{
    public class ErrorLogging
    {
        public static void LogError(Exception ex, string customMessage)
        {
            try
            {
                // A null exception gets no server record; only a file entry with a fixed message
                // is written.
                if(ex == null)
                {
                    FileLogger.LogError(ex, "Ex is Null");
                    return;
                }

                var aftermathErrorLog = new AftermathErrorLog();

                aftermathErrorLog.CustomMessage = customMessage;

                // The subscriber id is attached only once SubscriberInfo and its id are both set;
                // otherwise the record goes out without it.
                if(GlobalVariables.SubscriberInfo != null &&
                    GlobalVariables.SubscriberInfo.SubsrciberId != null)
                {
                    aftermathErrorLog.SubscriberId = GlobalVariables.SubscriberInfo.SubsrciberId;
                }

                if(ex.InnerException != null)
                {
                    aftermathErrorLog.InnerException = ex.InnerException.ToString();
                }
                
                if(ex.Message != null)
                {
                    aftermathErrorLog.Message = ex.Message;
                }
                
                if(ex.Source != null)
                {
                    aftermathErrorLog.Source = ex.Source;
                }
                
                if(ex.StackTrace != null)
                {
                    aftermathErrorLog.StackTrace = ex.StackTrace;
                }
                
                if(ex.TargetSite != null)
                {
                    aftermathErrorLog.TargetSite = ex.TargetSite.ToString();
                }

                aftermathErrorLog.ComputerName = Environment.MachineName;

                aftermathErrorLog.CompleteMessage = ex.ToString();

                // Local time, formatted as text with the current culture's default pattern.
                aftermathErrorLog.TimeOfError = DateTime.Now.ToString();

                var response = DataAccess.PostError(aftermathErrorLog);

                if (response.StatusCode != HttpStatusCode.OK)
                {
                    //Try to write the error out to a file

                    FileLogger.LogError(aftermathErrorLog);
                }
            }
            catch(Exception ex2)
            {
                try
                {
                    FileLogger.LogError(ex2, "Log Error");
                }
                catch(Exception ex3) { }
            }
            
        }
    }
}

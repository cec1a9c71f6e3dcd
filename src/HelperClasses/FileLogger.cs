/*
 * Appends error text to ErrorLog.txt in the folder that holds the config file, starting each entry
 * with the local time. It takes either an exception with a message or an AftermathErrorLog.
 */
using System;
using System.IO;
using AftermathClient.Business;

namespace AftermathClient.HelperClasses
{
    /// <summary>
    /// Writes errors to a text file beside the config file, for when the service cannot take them.
    /// </summary>
    public static class FileLogger
    {
        public static string LogFilename
        {
            get { return Path.Combine(Path.GetDirectoryName(GlobalVariables.ConfigFilename), "ErrorLog.txt"); }
        }

        public static void LogError(Exception ex, string customMessage)
        {
            // A null exception is written as "No exception" under the message.
            Write(customMessage + Environment.NewLine + (ex == null ? "No exception" : ex.ToString()));
        }

        public static void LogError(AftermathErrorLog errorLog)
        {
            Write(errorLog.CustomMessage + Environment.NewLine + errorLog.CompleteMessage);
        }

        private static void Write(string text)
        {
            // AppendAllText creates a missing file but not a missing folder, so the folder is
            // created first.
            Directory.CreateDirectory(Path.GetDirectoryName(LogFilename));
            File.AppendAllText(LogFilename, DateTime.Now + " " + text + Environment.NewLine);
        }
    }
}

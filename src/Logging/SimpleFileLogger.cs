/*
 * Appends a timestamped, formatted line to LoggingErrors.log in the folder given by the section's
 * Path value, or in a fixed default folder when the section or value is missing. Every exception
 * inside is caught and dropped, so a failed write never reaches the caller.
 */
using System;
using System.IO;
using Microsoft.Extensions.Configuration;

namespace Platform.Logging
{
    public static class SimpleFileLogger
    {
        public static void WriteLine(string format, params object[] args)
        {
            // Passing a null section makes the default folder be used.
            WriteLine(null, format, args);
        }

        public static void WriteLine(IConfigurationSection configSection, string format, params object[] args)
        {
            try
            {
                format = DateTime.Now.ToString("dd-MM-yyyy HH:mm:ss.fffff") + " " + string.Format(format, args);
                var logFolder = configSection?.GetValue<string>("Path");
                if (string.IsNullOrEmpty(logFolder))
                {
                    logFolder = @"c:\logging";
                }

                if (!Directory.Exists(logFolder))
                {
                    Directory.CreateDirectory(logFolder);
                }

                var logFilePath = Path.Combine(logFolder, "LoggingErrors.log");
                File.AppendAllText(logFilePath, format + "\r\n");
            }
            catch (Exception)
            {
                //cannot let error propogate up
            }
        }
    }
}

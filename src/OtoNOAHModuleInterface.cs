using System;
using System.IO;

namespace OtoNOAH
{
    /// <summary>
    /// The module's settings and log files, both in the folder of the OtoNOAH assembly.
    /// </summary>
    public static class OtoNOAHModuleInterface
    {
        /// <summary>
        /// The settings file, OtoNOAH.ini.
        /// </summary>
        public static string IniFilename1 = Path.Combine(Path.GetDirectoryName(typeof(OtoNOAHModuleInterface).Assembly.Location), "OtoNOAH.ini");

        /// <summary>
        /// Appends a time-stamped line to OtoNOAH.log.
        /// </summary>
        public static void LogToFile(string message)
        {
            string logFile = Path.Combine(Path.GetDirectoryName(typeof(OtoNOAHModuleInterface).Assembly.Location), "OtoNOAH.log");
            File.AppendAllText(logFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}

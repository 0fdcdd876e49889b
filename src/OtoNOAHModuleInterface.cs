using System;
using System.IO;

namespace OtoNOAH
{
    /// <summary>
    /// The module's settings and log files, both in the folder of the OtoNOAH assembly.
    /// </summary>
    public static class OtoNOAHModuleInterface
    {
        private static readonly string AssemblyFolder = Path.GetDirectoryName(typeof(OtoNOAHModuleInterface).Assembly.Location);

        /// <summary>
        /// The settings file, OtoNOAH.ini.
        /// </summary>
        public static string IniFilename1 = Path.Combine(AssemblyFolder, "OtoNOAH.ini");

        /// <summary>
        /// Appends a time-stamped line to OtoNOAH.log.
        /// </summary>
        public static void LogToFile(string message)
        {
            File.AppendAllText(Path.Combine(AssemblyFolder, "OtoNOAH.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
        }
    }
}

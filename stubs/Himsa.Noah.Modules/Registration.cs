// Stand-in for the practice database host's registration assembly, which no registry serves.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Himsa.Noah.Modules
{
    /// <summary>
    /// A module's category.
    /// </summary>
    public enum CategoryType
    {
        Measurement
    }

    /// <summary>
    /// What a module registers; the stand-in keeps its ids, name, version and exe path.
    /// </summary>
    public class RegistrationData : IDisposable
    {
        public string ModuleName { get; set; }
        public string Version { get; set; }
        public CategoryType ModuleCategory { get; set; }
        public string ExePath { get; set; }
        public int ManufacturerId { get; set; }
        public int ManufacturerModuleId { get; set; }
        public string ButtonDLLPath { get; set; }
        public string HelpPath { get; set; }
        public string PrintHandler { get; set; }
        public bool Show { get; set; }
        public List<Registration.DataType> ActionMake { get; set; }
        public List<Registration.DataType> ActionShow { get; set; }
        public string Protocols { get; set; }
        public string ModuleAlias { get; set; }
        public string IMCServer { get; set; }
        public string UninstallCmd { get; set; }

        /// <summary>Holds nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Registers and unregisters modules with the host.
    /// </summary>
    public class Registration : IDisposable
    {
        /// <summary>The registered modules, a line each.</summary>
        public static string ModulesFile = Path.Combine(Path.GetTempPath(), "HimsaNoahModules.txt");

        /// <summary>
        /// A data type that a module handles.
        /// </summary>
        public class DataType
        {
            public int DataTypeCode { get; set; }
            public int DataFmtStd { get; set; }
        }

        /// <summary>
        /// Adds the module's line, replacing one with the same manufacturer and module id.
        /// </summary>
        public void RegisterModule(RegistrationData data)
        {
            if (string.IsNullOrEmpty(data.ModuleName))
            {
                throw new ArgumentException("ModuleName is empty");
            }
            List<string> lines = LinesWithout(data.ManufacturerId, data.ManufacturerModuleId, out _);
            lines.Add(string.Join("\t", data.ManufacturerId, data.ManufacturerModuleId, data.ModuleName, data.Version, data.ExePath));
            File.WriteAllLines(ModulesFile, lines);
        }

        /// <summary>
        /// Removes the module's line; throws when no such module is registered.
        /// </summary>
        public void UnRegisterModule(int manufacturerId, int moduleId)
        {
            List<string> lines = LinesWithout(manufacturerId, moduleId, out bool found);
            if (!found)
            {
                throw new InvalidOperationException("Module not registered");
            }
            File.WriteAllLines(ModulesFile, lines);
        }

        /// <summary>Holds nothing to release.</summary>
        public void Dispose()
        {
        }

        private static List<string> LinesWithout(int manufacturerId, int moduleId, out bool found)
        {
            List<string> lines = File.Exists(ModulesFile) ? File.ReadAllLines(ModulesFile).ToList() : new List<string>();
            found = lines.RemoveAll(line => line.StartsWith(manufacturerId + "\t" + moduleId + "\t")) > 0;
            return lines;
        }
    }
}

/*
 * Runs the registration exports against the settings file and the host's module list, with both
 * redirected into a fresh temporary folder so tests share no files. Helpers wrap the status
 * export, a register call for module id 5 and a read of the IsRegistered key.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Himsa.Noah.Modules;
using Xunit;

namespace OtoNOAH.Tests
{
    /// <summary>
    /// The exports through INIFile and the host's stand-in, each test in its own folder.
    /// </summary>
    public class RegistrationTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with neither file
        /// present.
        /// </summary>
        private readonly string folder = Directory.CreateTempSubdirectory().FullName;

        public RegistrationTests()
        {
            // Both paths are static fields, so they must be redirected before any export runs.
            OtoNOAHModuleInterface.IniFilename1 = Path.Combine(folder, "OtoNOAH.ini");
            Registration.ModulesFile = Path.Combine(folder, "modules.txt");
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        private static byte Status()
        {
            IntPtr isRegistered = Marshal.AllocHGlobal(1);
            // Seeded with 7, so a result of 0 or 1 proves the export wrote the byte.
            Marshal.WriteByte(isRegistered, 7);
            Assert.Equal(0, OtoNOAHRegistration.NOAH_IsModuleRegistered(5, isRegistered));
            byte result = Marshal.ReadByte(isRegistered);
            Marshal.FreeHGlobal(isRegistered);
            return result;
        }

        private static ushort Register(string name)
        {
            // Uses module id 5 to match Status, with the three optional paths left empty.
            return OtoNOAHRegistration.NOAH_RegisterModule(name, "1.0", "/opt/OtoNOAH/OtoNOAH.exe", 5, "", "", "");
        }

        private string Flag()
        {
            return new INIFile(OtoNOAHModuleInterface.IniFilename1).Read("Registration", "IsRegistered");
        }

        [Fact]
        public void RegisterThenStatusReadsOne()
        {
            Assert.Equal(0, Register("OtoNOAH"));
            Assert.Equal(1, Status());
        }

        [Fact]
        public void UnregisterThenStatusReadsZero()
        {
            Register("OtoNOAH");
            Assert.Equal(0, OtoNOAHRegistration.NOAH_UnRegisterModule(5));
            Assert.Equal(0, Status());
        }

        [Fact]
        public void FailedCallsReturnOneAndLeaveTheFlag()
        {
            Assert.Equal(1, Register(""));
            Assert.Equal("", Flag());
            Assert.Equal(0, Register("OtoNOAH"));
            // Module 6 was never registered, so the unregister fails and the earlier "true" stays.
            Assert.Equal(1, OtoNOAHRegistration.NOAH_UnRegisterModule(6));
            Assert.Equal("true", Flag());
        }

        [Fact]
        public void MissingOrUnparsableFlagReadsZero()
        {
            // No ini file reads as 0; "yes" is not accepted as registered either.
            Assert.Equal(0, Status());
            new INIFile(OtoNOAHModuleInterface.IniFilename1).Write("Registration", "IsRegistered", "yes");
            Assert.Equal(0, Status());
        }

        [Fact]
        public void WriteKeepsOtherSectionsAndKeysAndAddsMissingKeyToItsSection()
        {
            // IsRegistered in [Other] checks section matching, and the blank line checks that an
            // inserted key lands before it.
            string[] lines = { "[Other]", "IsRegistered=x", "[Registration]", "Before=1", "IsRegistered=false", "After=2", "", "[Last]", "Key=3" };
            File.WriteAllLines(OtoNOAHModuleInterface.IniFilename1, lines);
            INIFile ini = new INIFile(OtoNOAHModuleInterface.IniFilename1);
            ini.Write("Registration", "IsRegistered", "true");
            ini.Write("Registration", "New", "4");
            lines[4] = "IsRegistered=true";
            // New=4 goes after After=2, the section's last non-blank line; WriteAllLines ends with
            // a newline, hence the trailing one.
            lines[5] = "After=2" + Environment.NewLine + "New=4";
            Assert.Equal(string.Join(Environment.NewLine, lines) + Environment.NewLine, File.ReadAllText(OtoNOAHModuleInterface.IniFilename1));
        }
    }
}

/*
 * Registers, unregisters and queries a Noah module through three static entry points. Registering
 * and unregistering call the Himsa Registration tool and then write "true" or "false" under
 * Registration/IsRegistered in the INI file named by OtoNOAHModuleInterface.IniFilename1. The
 * query reads only that INI flag, so it reports what those two calls last wrote. Each entry point
 * returns 0 on success and 1 when an exception escapes its outer try.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Himsa.Noah.Modules;

namespace OtoNOAH
{
    /// <summary>
    /// Static wrapper class for module registration/unregistration exports.
    /// </summary>
    public static class OtoNOAHRegistration
    {
        /// <summary>
        /// Both action lists get their own copy of the supported data types. The module is
        /// registered with the fixed manufacturer id 0xB5 and the caller's ModuleID1, which is the
        /// same pair that NOAH_UnRegisterModule passes back.
        /// </summary>
        public static UInt16 NOAH_RegisterModule(
            [MarshalAs(UnmanagedType.BStr)] string ModuleName1, 
            [MarshalAs(UnmanagedType.BStr)] string Version1, 
            [MarshalAs(UnmanagedType.BStr)] string ExePath1, 
            [MarshalAs(UnmanagedType.I4)] int ModuleID1, 
            [MarshalAs(UnmanagedType.BStr)] string ButtonDLLPath1, 
            [MarshalAs(UnmanagedType.BStr)] string HelpPath1,
            [MarshalAs(UnmanagedType.BStr)] string PrintHandler1)
        {
            try
            {
                OtoNOAHModuleInterface.LogToFile("Registering NOAH module " + ModuleID1.ToString());
                
                // Define data types supported by the Noah Module
                var moduleDataTypes = new List<Registration.DataType>
                {
                    new Registration.DataType() { DataTypeCode = 11, DataFmtStd = 0 },
                    new Registration.DataType() { DataTypeCode = 12, DataFmtStd = 0 },
                    new Registration.DataType() { DataTypeCode = 13, DataFmtStd = 0 },
                    new Registration.DataType() { DataTypeCode = 14, DataFmtStd = 0 },
                    new Registration.DataType() { DataTypeCode = 25, DataFmtStd = 0 },
                    new Registration.DataType() { DataTypeCode = 26, DataFmtStd = 0 },
                    new Registration.DataType() { DataTypeCode = 7, DataFmtStd = 0 },
                    new Registration.DataType() { DataTypeCode = 8, DataFmtStd = 0 },
                    new Registration.DataType() { DataTypeCode = 260, DataFmtStd = 0 }
                };
                
                // Build registration data
                using (RegistrationData reg = new RegistrationData
                {
                    ModuleName = ModuleName1,
                    Version = Version1,
                    ModuleCategory = CategoryType.Measurement,
                    ExePath = ExePath1,
                    ManufacturerId = 0xB5,
                    ManufacturerModuleId = ModuleID1,
                    ButtonDLLPath = ButtonDLLPath1,
                    HelpPath = HelpPath1,
                    PrintHandler = PrintHandler1,
                    Show = true,
                    ActionMake = new List<Registration.DataType>(moduleDataTypes),
                    ActionShow = new List<Registration.DataType>(moduleDataTypes),
                    Protocols = null,
                    ModuleAlias = null,
                    IMCServer = "",
                    UninstallCmd = ""
                })
                {
                    // Register the module
                    using (Registration regTool = new Registration())
                    {
                        // If this call throws, the INI flag is left unchanged and the method
                        // returns 1. The nested using blocks dispose regTool before reg.
                        regTool.RegisterModule(reg);
                    }
                }
                
                // Write registration status to INI file
                INIFile ini = new INIFile(OtoNOAHModuleInterface.IniFilename1);
                // This line runs only after RegisterModule has returned without throwing. If the
                // INI write itself throws, the method returns 1 even though the module was already
                // registered.
                ini.Write("Registration", "IsRegistered", "true");
                
                return 0; // Success
            }
            catch (Exception)
            {
                return 1; // Failure
            }
        }
        
        public static UInt16 NOAH_UnRegisterModule([MarshalAs(UnmanagedType.I4)] int ModuleID1)
        {
            try
            {
                OtoNOAHModuleInterface.LogToFile("Unregistering NOAH module " + ModuleID1.ToString());
                
                using (Registration regTool = new Registration())
                {
                    // The module is identified by the same manufacturer id and ModuleID1 pair that
                    // NOAH_RegisterModule used.
                    regTool.UnRegisterModule(0xB5, ModuleID1);
                }
                
                // Write unregistration status to INI file
                INIFile ini = new INIFile(OtoNOAHModuleInterface.IniFilename1);
                // The flag becomes "false" only after the unregister call succeeds.
                ini.Write("Registration", "IsRegistered", "false");
                
                return 0; // Success
            }
            catch (Exception)
            {
                return 1; // Failure
            }
        }
        
        /// <summary>
        /// pIsRegistered must point to at least one writable byte. A 0 is written before the try,
        /// so the byte reads FALSE unless a successful INI read later sets it to 1.
        /// </summary>
        public static UInt16 NOAH_IsModuleRegistered([MarshalAs(UnmanagedType.I4)] int ModuleID1, IntPtr pIsRegistered)
        {
            // Default to not registered
            Marshal.WriteByte(pIsRegistered, 0);
            
            try
            {
                OtoNOAHModuleInterface.LogToFile("NOAH_IsModuleRegistered");
                
                bool isReg = false;
                INIFile ini = new INIFile(OtoNOAHModuleInterface.IniFilename1);
                
                try 
                {
                    // Convert.ToBoolean accepts "true" or "false" in any case and returns false
                    // for null. Other text, such as "yes", throws a FormatException that the inner
                    // catch absorbs, so isReg stays false.
                    isReg = Convert.ToBoolean(ini.Read("Registration", "IsRegistered"));
                    OtoNOAHModuleInterface.LogToFile("NOAH_IsModuleRegistered - IsRegistered = " + isReg.ToString());
                }
                catch (Exception)
                {
                    OtoNOAHModuleInterface.LogToFile("NOAH_IsModuleRegistered - Error reading ini file");
                }
                
                // The result is written as a single byte: 1 for TRUE and 0 for FALSE.
                if (isReg)
                {
                    Marshal.WriteByte(pIsRegistered, 1); // TRUE
                }
                else
                {
                    Marshal.WriteByte(pIsRegistered, 0); // FALSE
                }
                
                // The method returns 0 even when the INI value could not be parsed, because the
                // inner catch absorbs that error. It returns 1 only for failures outside the inner
                // try, such as constructing the INIFile.
                return 0; // Success
            }
            catch (Exception)
            {
                return 1; // Failure
            }
        }
    }
}

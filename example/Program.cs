// Plays the installer's part: calls one registration export and prints what it returns.
using System;
using System.Runtime.InteropServices;
using OtoNOAH;

// Missing arguments read as "", so a short command line reaches the usage text instead of
// throwing.
string Arg(int i) => i < args.Length ? args[i] : "";
string command = Arg(0);
// The module id is the fourth operand for register and the first for the other commands; if it
// does not parse, the command is cleared so that usage prints.
if (!int.TryParse(Arg(command == "register" ? 4 : 1), out int id))
{
    command = "";
}
if (command == "register")
{
    Console.WriteLine("result: " + OtoNOAHRegistration.NOAH_RegisterModule(Arg(1), Arg(2), Arg(3), id, Arg(5), Arg(6), Arg(7)));
}
else if (command == "unregister")
{
    Console.WriteLine("result: " + OtoNOAHRegistration.NOAH_UnRegisterModule(id));
}
else if (command == "status")
{
    // One unmanaged byte for the export to fill; only the value 1 prints as registered, and the
    // byte is freed after reading.
    IntPtr isRegistered = Marshal.AllocHGlobal(1);
    Console.WriteLine("result: " + OtoNOAHRegistration.NOAH_IsModuleRegistered(id, isRegistered));
    Console.WriteLine("registered: " + (Marshal.ReadByte(isRegistered) == 1));
    Marshal.FreeHGlobal(isRegistered);
}
else
{
    Console.WriteLine("usage: register NAME VERSION EXEPATH MODULEID [BUTTONDLLPATH HELPPATH PRINTHANDLER]");
    Console.WriteLine("       unregister MODULEID | status MODULEID");
}

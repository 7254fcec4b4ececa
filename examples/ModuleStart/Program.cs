using System;
using System.Windows.Forms;
using IxneFen.Classes;

namespace IxneFen.Examples
{
    /// <summary>
    /// A module's start: it names itself to the shared classes and runs the licence check, which
    /// opens the licensing wizard while the module is unlicensed.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main()
        {
            SharedGlobals.AppIndex = "5";
            SharedGlobals.AppName = "Tax Master";
            SharedGlobals.AppAlias = "TM";
            SharedGlobals.ProductVersion = "1";
            SharedGlobals.ProductSubVersion = "0";
            SharedGlobals.AppStartPath = Application.StartupPath;
            SharedGlobals.AppLocalDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\IxneFen";

            Licensing.CheckMTLicensing();

            Console.WriteLine("DemoMode: " + SharedGlobals.DemoMode);
            Console.WriteLine("HardStop: " + SharedGlobals.HardStop);
        }
    }
}

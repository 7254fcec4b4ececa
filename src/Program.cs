using System;
using System.Windows.Forms;

namespace IxneFen.Classes
{
    static class Program
    {
        /// <summary>
        /// The Diagnostic Tool's start.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new frmDiagnostics());
        }
    }
}

/*
 * Runs the licensing check for one chosen module and shows what it found. Choosing a module
 * enables the button. The button runs the check only once the password box holds the matching
 * text, and otherwise moves focus to that box. testLicensing loads SharedGlobals with the tool's
 * identity, the module's code, the version parts and the paths, and then calls
 * Licensing.CheckMTLicensing with DiagnosticMode on. postResults then reads back the globals that
 * call leaves behind.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace IxneFen.Classes
{
    public partial class frmDiagnostics : Form
    {
        public frmDiagnostics()
        {
            InitializeComponent();
        }

        private void cbModule_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedIndex is -1 while nothing is chosen, and DropDownList style allows only
            // listed items.
            if (cbModule.SelectedIndex >= 0)
                btnTestLicensing.Enabled = true;
            else btnTestLicensing.Enabled = false;
        }

        private void btnTestLicensing_Click(object sender, EventArgs e)
        {
            // toolsActive changes only in txtPW_TextChanged, so a click does nothing but focus the
            // box until the text there matches.
            if (toolsActive)
                testLicensing();
            else
                txtPW.Focus();
        }

        private void testLicensing()
        {
            // Clearing both first keeps an earlier run's output out of this one, since postResults
            // appends DebugLog.
            txtResults.Text = "";
            SharedGlobals.DebugLog = "";
            SharedGlobals.AppAlias = "DT";
            SharedGlobals.AppName = "Diagnostic Tool";
            SharedGlobals.AppIndex = getAppIndexFromSelection();
            String[] version = Application.ProductVersion.Split('.');
            SharedGlobals.ProductVersion = version[0];
            SharedGlobals.ProductSubVersion = version[1];
            SharedGlobals.ReleaseExpirationDate = new DateTime(2020, 1, 1);
            SharedGlobals.VeilRegistryEntry = "";
            SharedGlobals.VeilReleaseCode = "";
            SharedGlobals.VeilMessage = "";
            SharedGlobals.AppStartPath = AppDomain.CurrentDomain.BaseDirectory;
            SharedGlobals.AppLocalDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\IxneFen";
            
            // DiagnosticMode is on only for the duration of the CheckMTLicensing call.
            SharedGlobals.DiagnosticMode = true;
            Licensing.CheckMTLicensing();
            SharedGlobals.DiagnosticMode = false;
            postResults();
        }

        private void postResults()
        {
            // Each line is appended with +=, so the box shows these values in this order, followed
            // by the debug log.
            txtResults.Text += "License Exp. Date: " + SharedGlobals.LicenseExpireDate.ToShortDateString() + Environment.NewLine;
            txtResults.Text += "System Date: " + DateTime.Now.ToShortDateString() + Environment.NewLine;
            txtResults.Text += "Hardware Date: " + SharedGlobals.MaxLastModified.ToShortDateString() + Environment.NewLine;
            txtResults.Text += "Demo Mode: " + SharedGlobals.DemoMode.ToString() + Environment.NewLine;
            txtResults.Text += "Hard Stop: " + SharedGlobals.HardStop.ToString() + Environment.NewLine;
            txtResults.Text += "Branding Code: " + SharedGlobals.BrandingCode + Environment.NewLine;
            txtResults.Text += SharedGlobals.DebugLog;
        }

        private string getAppIndexFromSelection()
        {
            // Positions 0 to 8 map to "1" to "9", and later positions map to letters with gaps,
            // e.g. 10 gives "D". Any unmatched index keeps "1".
            String AppIndex = "1";
            switch (cbModule.SelectedIndex)
            {
                case 0:
                    AppIndex = "1";
                    break;
                case 1:
                    AppIndex = "2";
                    break;
                case 2:
                    AppIndex = "3";
                    break;
                case 3:
                    AppIndex = "4";
                    break;
                case 4:
                    AppIndex = "5";
                    break;
                case 5:
                    AppIndex = "6";
                    break;
                case 6:
                    AppIndex = "7";
                    break;
                case 7:
                    AppIndex = "8";
                    break;
                case 8:
                    AppIndex = "9";
                    break;
                case 9:
                    AppIndex = "A";
                    break;
                case 10:
                    AppIndex = "D";
                    break;
                case 11:
                    AppIndex = "E";
                    break;
                case 12:
                    AppIndex = "G";
                    break;
                case 13:
                    AppIndex = "I";
                    break;
                case 14:
                    AppIndex = "Y";
                    break;
                case 15:
                    AppIndex = "Z";
                    break;
            }
            return AppIndex;
        }

        private void txtPW_TextChanged(object sender, EventArgs e)
        {
            // Lowercasing makes the match ignore case. Every keystroke re-checks, so editing away
            // from the match turns toolsActive off again.
            if (txtPW.Text.ToLower() == "diagnostics-password-placeholder")
                toolsActive = true;
            else
                toolsActive = false;
        }
    }
}

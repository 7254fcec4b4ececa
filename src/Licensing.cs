/*
 * Decides at startup whether the running module works fully or stays in demo mode, using an
 * encrypted license key, an encrypted program key and an optional veil key, all stored in the
 * registry. CheckMTLicensing drives the flow: it decrypts the license key, checks the hardware
 * fingerprint, expiration date, run mode, listed modules and licensed revision, and may show the
 * license form and check again. It then runs the veil unlock prompt and, when online, starts a
 * background activation request and a support-log upload. Results go into SharedGlobals flags such
 * as DemoMode, TestDriveMode, HardStop, BrandingCode and SerialNumber. The cleartext key is read
 * by fixed positions: characters 0–8 are the hardware fingerprint, 9–13 the serial, 14 the
 * branding code, 15 the run mode, 16–21 the expiration date and 22 onward the module codes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Management;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.Threading;
namespace IxneFen.Classes
{
	/// <summary>
	/// Static holder for licensing state; m_CachedKey keeps the cleartext key once a subscription
	/// is found active or an activation key is accepted, and ValidateModuleAllowedToStart reads it.
	/// </summary>
	public static class Licensing
	{

		//Private fields
		static string m_CachedKey  = "";
		/// <summary>
		/// Set when a check fails and the license form should be shown; nothing in this class sets
		/// it back to false.
		/// </summary>
		static bool PromptToLicense = false;
		/// <summary>
		/// Set together with PromptToLicense when the key should be read again after the form
		/// closes, so a key entered in the form is picked up in the same call.
		/// </summary>
		static bool RecheckLicensing = false;
		static void TestForAppNotAllowedByBrand()
		{
		}
		/// <summary>
		/// Runs after the main check; for the listed module codes, finishing in demo mode means a
		/// hard stop rather than a limited run.
		/// </summary>
		static void TestForDemoModeNotAllowed()
		{
			if (SharedGlobals.DemoMode)
			{
				// Other module codes are allowed to keep running in demo mode.
				switch (SharedGlobals.AppIndex)
				{
					case "3": //Quick Start
					case "H": //Income Sheet
					case "E": //Job Jaguar
					case "Y": //IxneFen
						SharedGlobals.HardStop = true;
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		/// Stores the module identity and veil settings in SharedGlobals and then runs the full
		/// check, so the parameterless overload works from whatever these calls last stored.
		/// </summary>
		public static void CheckMTLicensing(string appIndex, string veilRegistryEntry, string veilReleaseCode, string veilMessage, string productVersion, string productSubVersion)
		{
			//Recalled when the OEM/Veil is lifted to reload and recalc necessary variables
			SharedGlobals.AppIndex = appIndex;
			SharedGlobals.VeilRegistryEntry = veilRegistryEntry;
			SharedGlobals.VeilReleaseCode = veilReleaseCode;
			SharedGlobals.VeilMessage = veilMessage;
			SharedGlobals.ProductVersion = productVersion;
			SharedGlobals.ProductSubVersion = productSubVersion;
			CheckMTLicensing();
		}
		/// <summary>
		/// Starts from demo mode and clears DemoMode only on a success branch, so any early exit or
		/// failed check leaves the module in demo mode.
		/// </summary>
		public static void CheckMTLicensing()
		{
			bool SubscriptionActive = false;
			bool ProgramIsActivated = false;

            // Forces TLS 1.2 for the web requests made at the end of this method; if the runtime
            // refuses, the requests go out with the default protocol.
            try { System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; }
            catch { }

            string sInputKey = "";
			string sClearKey = "";
			string strSoftwareRunMode;
			SharedGlobals.TestDriveMode = false;
			// Demo mode is the default; only a branch that fully validates the key sets this back
			// to false.
			SharedGlobals.DemoMode = true;

			// An encrypted key is stored as hex text, so anything shorter than 64 characters,
			// including the default "unregistered", is treated as no key.
			sInputKey = SharedGlobals.ReadRegistry("LicenseKey", "unregistered");
			if (sInputKey.Length < 64)
			{
				if (SharedGlobals.DiagnosticMode) SharedGlobals.DebugLog += "LicenseKey too short < 64." + Environment.NewLine;
				PromptToLicense = true;
				RecheckLicensing = true;
			}
			else
			{
				// ReadLicenseKey returns "" on a decryption failure and deletes the stored key,
				// and that case is handled right below.
				sClearKey = ReadLicenseKey(sInputKey);
				if (SharedGlobals.DiagnosticMode) SharedGlobals.DebugLog += "Activation Key: " + sClearKey + Environment.NewLine;
				if (sClearKey == "")
				{
					if (SharedGlobals.DiagnosticMode) SharedGlobals.DebugLog += "ClearKey was reset." + Environment.NewLine;
					PromptToLicense = true;
					RecheckLicensing = true;
				}
				else if (!ValidateHW(sClearKey))
				{

					// A hardware mismatch prompts for licensing but does not set RecheckLicensing,
					// so the key is not read again after the form closes.
					if (SharedGlobals.DiagnosticMode) SharedGlobals.DebugLog += "Not enough hardware was recognized to consider key valid." + Environment.NewLine;
					PromptToLicense = true;
				}
				else
				{
					// The order matters: ValidateRevision uses the subscription and activation
					// results computed just before it.
					CheckReleaseExpiration();
					// Also stores the key's expiration date in SharedGlobals.LicenseExpireDate.
					SubscriptionActive = ValidateSubscription(sClearKey);
					strSoftwareRunMode = ValidateRunMode(sClearKey);
					ProgramIsActivated = ValidateActiveProgram(sClearKey);
					// Returns true when the stored program key covers this version, or rewrites it
					// when the subscription is active.
					bool skipon = ValidateRevision(sClearKey, SubscriptionActive, strSoftwareRunMode, ProgramIsActivated);
					// The branding code is the single character at position 14 of the cleartext
					// key.
					SetProductBrandingCode(sClearKey);
					if (SharedGlobals.DiagnosticMode)
					{
						SharedGlobals.DebugLog += "Subscription Active: " + SubscriptionActive.ToString() + Environment.NewLine;
						SharedGlobals.DebugLog += "Run Mode: " + strSoftwareRunMode + Environment.NewLine;
						SharedGlobals.DebugLog += "Program Active: " + ProgramIsActivated.ToString() + Environment.NewLine;
						SharedGlobals.DebugLog += "Revision Licensed: " + skipon.ToString() + Environment.NewLine;
					}
					// The module code picks the rule: "Y" and "Z" always leave demo mode; "4", "H"
					// and "3" need an active subscription, activation and revision all at once.
					switch (SharedGlobals.AppIndex)
					{
						case "Y":
						case "Z":
							SharedGlobals.DemoMode = false;
							break;
						// These modules need all three checks, whatever the run mode says.
						case "4"://Cash flow Calculator
						case "H"://Income Sheet Program
						case "3":
							if (!SubscriptionActive || !ProgramIsActivated || !skipon)
							{
								PromptToLicense = true;
								RecheckLicensing = true;
							}
							else
							{
								SharedGlobals.DemoMode = false;
							}
							break;
						default:
							// Other modules need activation and revision; an expired subscription
							// is tolerated only when the run mode character is "2".
							if (!ProgramIsActivated || !skipon)
							{
								PromptToLicense = true;
								RecheckLicensing = true;
							}
							else if ((strSoftwareRunMode != "2" && !SubscriptionActive))
							{
								// Reached when the run mode is not "2" and the subscription has
								// lapsed.
								PromptToLicense = true;
								RecheckLicensing = true;
							}
							else
							{
								SharedGlobals.DemoMode = false;
							}
							break;
					}
				}
			}

			// Diagnostic mode never shows the dialog, so a diagnostic run only fills the debug
			// log.
			if (PromptToLicense && !SharedGlobals.DiagnosticMode)
			{
               frmLicense x = new frmLicense();
               x.ShowDialog();
            } //End Prompting to license
			//Recheck the license file
			if (RecheckLicensing && !SharedGlobals.DiagnosticMode)  //Rechecking the license rather than reprompting. Covers situation where customer locals up but doesn't activate
			{
				// Reads the key again because the license form may have stored a new one; the
				// default is now "" instead of "unregistered".
				sInputKey = SharedGlobals.ReadRegistry("LicenseKey", "");
				// Without a usable key after the form, a message is shown unless test-drive mode
				// was set while the form was open, and demo mode stays on.
				if (sInputKey.Length < 64)
				{
					if (!(SharedGlobals.TestDriveMode))
					{
						if (SharedGlobals.AllowDemoMode)
						{
							MessageBox.Show("Your subscription to this module is still expired or not activated." + Environment.NewLine + Environment.NewLine + "Please renew your subscription with IxneFen to return full functionality." + Environment.NewLine + Environment.NewLine + "The module will continue in \"Demo Mode\"." + Environment.NewLine + "You will not be able to change the numbers.", "Licensing Still Expired", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							SharedGlobals.DemoMode = true;
						}
						else
						{
							MessageBox.Show("Your subscription to this module is still expired or not activated." + Environment.NewLine + Environment.NewLine + "Please renew your subscription with IxneFen to return full functionality." + Environment.NewLine + Environment.NewLine + "This module does not support \"Demo Mode\" and will not be started.", "Licensing Still Expired", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							SharedGlobals.DemoMode = true;
						}
					}
				}
				else
				{
					// A new key that fails to decrypt has already been deleted by ReadLicenseKey;
					// the message depends on whether the module allows demo mode.
					sClearKey = ReadLicenseKey(sInputKey);
					if (sClearKey == "")
					{
						if (SharedGlobals.AllowDemoMode)
						{
							MessageBox.Show("Your subscription to this program is still expired or not activated." + Environment.NewLine + Environment.NewLine + "Please renew your subscription with IxneFen to return full functionality." + Environment.NewLine + Environment.NewLine + "The module will contine in \"Demo Mode\"." + Environment.NewLine + "You will not be able to change the numbers.", "Licensing Still Expired", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						else
						{
							MessageBox.Show("Your subscription to this module is still expired or not activated." + Environment.NewLine + Environment.NewLine + "Please renew your subscription with IxneFen to return full functionality." + Environment.NewLine + Environment.NewLine + "This module does not support \"Demo Mode\" and will not be started.", "Licensing Still Expired", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
						}
						SharedGlobals.DemoMode = true;
					}
					else
					{
						// The recheck tests only subscription and activation; hardware and
						// revision are not checked again here.
						SubscriptionActive = ValidateSubscription(sClearKey);
						ProgramIsActivated = ValidateActiveProgram(sClearKey);
						SetProductBrandingCode(sClearKey);
						if (!SubscriptionActive || !ProgramIsActivated)
						{
							if (SharedGlobals.AllowDemoMode)
							{
								MessageBox.Show("Your subscription to this module is still expired or not activated." + Environment.NewLine + Environment.NewLine + "Please renew your subscription with IxneFen to return full functionality." + Environment.NewLine + Environment.NewLine + "The module will contine in \"Demo Mode\"." + Environment.NewLine + "You will not be able to change the numbers." + Environment.NewLine + Environment.NewLine + "(If you just re-activated an out-of-date version," + Environment.NewLine + "you need to restart the program to validate the license.)", "Licensing Still Expired", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							}
							else if (SharedGlobals.TestDriveMode)
							{
								MessageBox.Show("Your subscription to this module is still expired or not activated." + Environment.NewLine + Environment.NewLine + "Please renew your subscription with IxneFen to return full functionality." + Environment.NewLine + Environment.NewLine + "However, this program is being allowed to run in Test-Drive mode for evaluation.", "Test-Drive Mode Activated", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							}
							else
							{
								MessageBox.Show("Your subscription to this module is still expired or not activated." + Environment.NewLine + Environment.NewLine + "Please renew your subscription with IxneFen to return full functionality." + Environment.NewLine + Environment.NewLine + "This module does not support \"Demo Mode\" and will not be started.", "Licensing Still Expired", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
							}
							SharedGlobals.DemoMode = true;
						}
					}
				}
			} //End recheck the license file
			//TEST VEIL
			if (SharedGlobals.VeilRegistryEntry != "" & SharedGlobals.VeilReleaseCode != "" & sClearKey.Length > 15)
			{
				// The veil applies only with a registry entry, a release code and a key long
				// enough to hold a serial; CheckVeil returns true while the stored veil key does
				// not match the serial plus the release code.
				if (CheckVeil(sClearKey))
				{
					// The entered code is compared without regard to case; a wrong code sets
					// HardStop.
					string s = SharedGlobals.InputBox(SharedGlobals.VeilMessage, "Please Enter UNLOCK Code");
					if (s.ToUpper() != SharedGlobals.VeilReleaseCode.ToUpper())
					{
						MessageBox.Show("That wasn\'t it. You\'ll just need to wait until Alex releases it." + Environment.NewLine + Environment.NewLine + "Program Terminating.", "Invalid Code Entered", MessageBoxButtons.OK, MessageBoxIcon.Hand);
						SharedGlobals.HardStop = true;
					}
					else if (SubscriptionActive)
					{
						// Stores serial plus upper-cased code, the same value CheckVeil builds, so
						// the prompt is skipped on later runs; without an active subscription
						// nothing is stored and the prompt comes back next time.
						WriteVeilKey(sClearKey.Substring(9, 5) + s.ToUpper());
					}
				}
			}
			//End Check Veil condition.

			if (SubscriptionActive)
			{
				// Only an active subscription caches the key and publishes the serial (characters
				// 9–13), so ValidateModuleAllowedToStart fails in other cases.
				m_CachedKey = sClearKey;
				SharedGlobals.SerialNumber = sClearKey.Substring(9, 5);
			}
			// Runs after every branch above, so a module listed there that is still in demo mode
			// gets a hard stop.
			TestForDemoModeNotAllowed();
			TestForAppNotAllowedByBrand();


			// Both network calls start asynchronous requests and return at once; the catch covers
			// only errors raised while the requests are being set up.
			if (InternetCS.IsConnectedToInternet()) {
				SharedGlobals.DebugLog += "Internet Connection: True" + Environment.NewLine;

                try
                {
					SilentActivation();
                   PushSupportLog();
                }
                catch (Exception ex)
                {
					SharedGlobals.DebugLog += "SA/SL Exception: True\n\n"+ ex.Message + Environment.NewLine;
				}
            }
            else {
				SharedGlobals.DebugLog += "Internet Connection: False" + Environment.NewLine;
			}
		}

        /// <summary>
        /// Assumes a key of at least 15 characters; a shorter key throws here.
        /// </summary>
        static void SetProductBrandingCode(string clearLicenseKey)
		{
			SharedGlobals.BrandingCode = clearLicenseKey.Substring(14, 1);
		}
		/// <summary>
		/// The program key stored in the registry is serial + version + "." + subversion, for
		/// example "12345" + "7" + "." + "3" = "123457.3".
		/// </summary>
		static bool ValidateRevision(string clearLicenseKey, bool bSubscriptionActive, string strSoftwareRunMode, bool bProgramIsActivated)
		{
			string strProductKey;
			bool blnValid = false;
			strProductKey = ReadProgramKey();
			// For "123457.3": the first five characters "12345" must equal the key's serial;
			// IndexOf(".", 5) is 6, so characters 5 to 6 give "7" and the text after the dot gives
			// "3". Each must be at least the running ProductVersion and ProductSubVersion,
			// compared as separate integers.
			if (strProductKey != "" && clearLicenseKey.Substring(9, 5) == strProductKey.Substring(0, 5) && Convert.ToInt32(SharedGlobals.ProductVersion) <= Convert.ToInt32(strProductKey.Substring(5, strProductKey.IndexOf(".", 5) - 5)) && Convert.ToInt32(SharedGlobals.ProductSubVersion) <= Convert.ToInt32(strProductKey.Substring(strProductKey.IndexOf(".", 5) + 1, strProductKey.Length - strProductKey.IndexOf(".", 5) - 1)))
			{
				blnValid = true;
			}
			// An active subscription rewrites the program key for the running version, so the
			// revision counts as licensed from then on.
			if (!blnValid & bSubscriptionActive)
			{
			WriteProgramKey(clearLicenseKey.Substring(9, 5) + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion);
				blnValid = true;
			}
			return blnValid;
		}

		public static bool ValidateModuleAllowedToStart(string AppID)
		{
			// "Y" may always start; any other ID must appear at or after position 22 of the cached
			// key.
			if (AppID == "Y")
			{
				//IxneFen Super
				return true;
			}
			else if (m_CachedKey != "" && m_CachedKey.IndexOf(AppID, 22) > 0)
			{
				//Activated with a Software/AppID Pair preset during activation
				return true;
			}
			else 
			{
				//Normal Exit and activation of just the calling app is not acceptable in this context
				return false;
			}
		}

		/// <summary>
		/// "Y" and "Z" count as activated for any key; other modules must find their code in the
		/// module list, which starts at position 22.
		/// </summary>
		static bool ValidateActiveProgram(string clearLicenseKey)
		{
			if (SharedGlobals.AppIndex == "Y" | SharedGlobals.AppIndex == "Z")
			{
				return true;
			}
			else if (clearLicenseKey.IndexOf(SharedGlobals.AppIndex, 22) > 0)
			{
				// Because the search starts at 22, any match is at index 22 or later, so the "> 0"
				// test only checks that the code was found.
				return true;
			}
			return false;
		}

        /// <summary>
        /// Returns the single run-mode character at position 15; CheckMTLicensing treats "2"
        /// specially.
        /// </summary>
        static string ValidateRunMode(string clearLicenseKey)
        {
           return clearLicenseKey.Substring(15, 1);
        }

        /// <summary>
        /// The subscription is active only if the key's date is later than both the current clock
        /// and the newest temp-file write time, so moving the clock back does not extend it past
        /// files already written.
        /// </summary>
        static bool ValidateSubscription(string clearLicenseKey)
        {
            DateTime dtSubscriptionExpirationDate = new DateTime(2000, 1, 1);
            DateTime dtSystemDate = new DateTime(2000, 1, 1);

            try
            {
                // Characters 16–17 give the month, 18–19 the day, and 20–21 the last two digits of
                // the year, prefixed with "20".
                dtSubscriptionExpirationDate = new DateTime(Int32.Parse("20" +  clearLicenseKey.Substring(20, 2)), Int32.Parse(clearLicenseKey.Substring(16, 2)), Int32.Parse(clearLicenseKey.Substring(18, 2)));
                
                SharedGlobals.LicenseExpireDate = dtSubscriptionExpirationDate;
                dtSystemDate = DateTime.Now;
                // The warning call is made on both branches; the body of DisplayExpirationWarnings
                // is empty.
                if (dtSubscriptionExpirationDate > dtSystemDate && dtSubscriptionExpirationDate > CheckLastModifiedDate())
                {
                    DisplayExpirationWarnings(dtSubscriptionExpirationDate, "Your Subscription", false);
                    return true;
                }
                else
                {
                    DisplayExpirationWarnings(dtSubscriptionExpirationDate, "Your Subscription", false);
                    return false;
                }
            }
            catch (Exception e)
            {
                // A bad date or too short a key ends up here; the error form shows the key and the
                // dates that were computed.
                frmSubmitError o = new frmSubmitError();
                o.BugTrace = "License Key = " + clearLicenseKey + Environment.NewLine +
                    "dtSubscriptionExpiration = " + dtSubscriptionExpirationDate.ToShortDateString() + Environment.NewLine +
                    "dtSystemDate = " + dtSystemDate.ToShortDateString() + Environment.NewLine + 
                    "CheckLastModifiedDate = " + CheckLastModifiedDate().ToShortDateString() + Environment.NewLine +
                    e.Message + Environment.NewLine + ">>>TRACE>>>" + 
                    Environment.NewLine + Environment.NewLine + e.StackTrace;
                o.ShowDialog();
                // The stored key is deleted so the next start asks for a new key instead of
                // failing the same way again.
                SharedGlobals.DeleteRegistryKey("LicenseKey");
                return false;
            }
        }

		/// <summary>
		/// A product key has 12 characters after blanks are stripped and letters upper-cased:
		/// character 0 sets the offset, characters 0–9 are decoded, and character 11 is a check
		/// character. On success SerialNumber holds the first five decoded characters in reverse
		/// order.
		/// </summary>
		public static bool ValidatePKey(string PKey, out string ProductKey, out string SerialNumber)
		{
			bool blnValid = false;
			bool blnAscDone = false;
			bool CSum_OK = false;
			int iAsc;
			int iChr;
			int x2;
			int iTmp3 = 0;
			int SumDif = 0;
			int Tstring1;
			string ClearString = "";
			ProductKey = "";
			SerialNumber = "";
			//Strip BLANKS AND CHANGE TO UPPER CASE
			PKey = SharedGlobals.StripChars(PKey.ToUpper());
			// An empty key or "REQUESTRIAL" gives false but sets ProductKey to "REQUESTRIAL" so
			// the caller can tell this case from a bad key.
			if (PKey == "" || PKey == "REQUESTRIAL")
			{
				blnValid = false;
				ProductKey = "REQUESTRIAL";
				return blnValid;
			}
			// ProductKey stays "" for a key of the wrong length, and is set to the stripped key
			// from here on.
			if (PKey.Length != 12)
			{
				blnValid = false;
				return blnValid;
			}
			ProductKey = PKey;

			//BEGIN VALIDATION
			Tstring1 = Asc(PKey.Substring(0, 1));

			//Start checksum AND Decrypt
			iAsc = Asc(PKey.Substring(10, 1));
			// Walks k from 10 down to 1 and decodes character k-1 each time; the counter iAsc
			// carries over between positions, so each character is decoded relative to the one to
			// its right.
			for (int k = 10; k >= 1; k--)
			{
				blnAscDone = false;
				x2 = 0;
				// Steps iAsc down one at a time with the jumps below, counting the steps in x2,
				// until it equals the target character and x2 minus the offset falls between 49
				// and 90.
				do
				{
					iAsc--;
					x2++;
					if (iAsc == 79)
					{
						iAsc = 78;
					}
					else if (iAsc == 64)
					{
						iAsc = 57;
					}
					else if (iAsc == 48)
					{
						iAsc = 90;
					}
					// The target is the character just left of position k, so the first pass reads
					// position 9 and the last reads position 0.
					iChr = Asc(PKey.Substring(k - 1, 1));
					if (iAsc == iChr)
					{
						// The decoded code is the step count minus the offset, and it is put in
						// front of ClearString so the decoded text keeps the key's left-to-right
						// order.
						iTmp3 = x2 - Tstring1;
						if (iTmp3 > 48 & iTmp3 < 91)
						{
							ClearString = Convert.ToChar(iTmp3).ToString() + ClearString;
							blnAscDone = true;
							SumDif = SumDif + System.Math.Abs(iTmp3 - Tstring1);
						}
					}
					// Stops after 200 steps even without a match; that position then adds nothing
					// to ClearString.
					if (x2 > 200)
					{
						blnAscDone = true;
					}
				} while (!blnAscDone);
			}

			//VALIDATE Checksum
			if (iAsc == Asc(PKey.Substring(0, 1)))
			{
				// The checksum holds when the walk ends on the first character of the key.
				CSum_OK = true;
			}

			// Turns the accumulated SumDif into one character by stepping up from 50 with the
			// wraps below; the result must equal the key's last character.
			iAsc = 50;
			for (int i = 1; i <= SumDif; i++)
			{
				iAsc++;
				if (iAsc == 58)
				{
					iAsc = 65;
				}
				else if (iAsc == 79)
				{
					iAsc = 80;
				}
				else if (iAsc == 91)
				{
					iAsc = 49;
				}
			}
			// The check for that last character sits together with the other tests below.
			string s = Convert.ToChar(iAsc).ToString();
			//Validate Checksum and transposition values         
			if (CSum_OK && ClearString.Substring(5, 1) == ClearString.Substring(9, 1) && ClearString.Substring(6, 1) == ClearString.Substring(8, 1) && PKey.Substring(11, 1) == s)
			{
				// The decoded text must also repeat at fixed positions, 5 with 9 and 6 with 8,
				// before the key is accepted.
				blnValid = true;
				SerialNumber = ClearString.Substring(4, 1) + ClearString.Substring(3, 1) +  ClearString.Substring(2, 1) + ClearString.Substring(1, 1) + ClearString.Substring(0, 1);
			}
			return blnValid;
		}

		/// <summary>
		/// Character code of the first character; throws on an empty string.
		/// </summary>
		static int Asc(string StringValue)
		{
			return Convert.ToInt32(StringValue.ToCharArray()[0]);
		}

        /// <summary>
        /// Decodes an activation key with the same stepping scheme as ValidatePKey but over any
        /// length: the first character is the offset and the last is the check character. The
        /// result is a status string; "Valid" may come with the license and program keys written to
        /// the registry.
        /// </summary>
        public static string ValidateActivationKey(string ActivationKey, string SerialNumber)
        {
            if (ActivationKey.Length == 0)
            {
                return "Demo-NoActivationKey";
            }

            int Tstring1;
            int iAsc, x2, iChr;
            int iTmp3 = 0;
            int SumDif = 0;
            bool blnAscDone = false;
            bool CSum_OK = false;
            string ClearString = "";
            string s;

            // A one-character key has no position Length-2, so Substring throws and the caller
            // gets the exception.
            Tstring1 = Asc(ActivationKey.Substring(0, 1));
            // The walk starts from the second-to-last character, because the last character is
            // kept for the check.
            iAsc = Asc(ActivationKey.Substring(ActivationKey.Length - 2, 1));
            // The first pass decodes position Length-3 and the last decodes position 0.
            for (int k = ActivationKey.Length - 2; k >= 1; k--)
            {
                blnAscDone = false;
                x2 = 0;
                do
                {
                    iAsc--;
                    x2++;
                    if (iAsc == 79)
                    {
                        iAsc = 78;
                    }
                    else if (iAsc == 64)
                    {
                        iAsc = 57;
                    }
                    else if (iAsc == 48)
                    {
                        iAsc = 90;
                    }

                    iChr = Asc(ActivationKey.Substring(k - 1, 1));
                    if (iAsc == iChr)
                    {
                        iTmp3 = x2 - Tstring1;
                        if (iTmp3 > 48 & iTmp3 < 91)
                        {
                            ClearString = Convert.ToChar(iTmp3).ToString() + ClearString;
                            blnAscDone = true;
                            SumDif = SumDif + System.Math.Abs(iTmp3 - Tstring1);
                        }
                    }
                    if (x2 > 200)
                    {
                        blnAscDone = true;
                    }
                } while (!blnAscDone);
            }
            // Same end-of-walk test as in ValidatePKey, comparing with the offset character.
            if (iAsc == Tstring1)
            {
                CSum_OK = true;
            }
            // SumDif becomes the check character in the same way as in ValidatePKey.
            iAsc = 50;
            for (int i = 1; i <= SumDif; i++)
            {
                iAsc = iAsc + 1;
                if (iAsc == 58)
                {
                    iAsc = 65;
                }

                else if (iAsc == 79)
                {
                    iAsc = 80;
                }

                else if (iAsc == 91)
                {
                    iAsc = 49;
                }
            }
            s = Convert.ToChar(iAsc).ToString();
            // From position 16 on, "A" is turned into "0"; this needs at least 16 decoded
            // characters, and fewer throws.
            ClearString  = ClearString .Substring(0, 16) + ClearString.Substring(16, ClearString.Length-16).Replace("A", "0");
            if (SharedGlobals.DiagnosticMode) SharedGlobals.DebugLog += "CLR: " + ClearString + Environment.NewLine;

            // Reads the expiration date from positions 16–21 in the same layout as
            // ValidateSubscription and stores it before any other check.
            SharedGlobals.LicenseExpireDate = new DateTime(Int32.Parse("20" +  ClearString.Substring(20, 2)), Int32.Parse(ClearString.Substring(16, 2)), Int32.Parse(ClearString.Substring(18, 2)));

            //Validate Checksum, product and serial number         
            bool blnProductOK;   
         // Same module rule as ValidateActiveProgram: "Y" and "Z" always pass, other modules need
         // their code at or after position 22.
         if (SharedGlobals.AppIndex == "Y" || SharedGlobals.AppIndex == "Z")
                blnProductOK = true;
            else if (ClearString.IndexOf(SharedGlobals.AppIndex, 22) > 0)
                blnProductOK = true;
            else
                blnProductOK = false;

            // A failed checksum, check character or module test gives a demo status without
            // anything being written.
            if (CSum_OK && ActivationKey.EndsWith(s) && blnProductOK)
            {
                // The run mode character decides how the key is used: "1" gives test-drive mode
                // with no registry write, "2" to "4" need a hardware and serial match, and any
                // other value gives "Demo".
                switch (ClearString.Substring(15, 1))
                {
                    // A test-drive key is cached for this session only, so the next start does not
                    // find it in the registry.
                    case "1":
                        SharedGlobals.TestDriveMode = true;
                        m_CachedKey = ClearString;
                        return "Valid";
                    case "2":

                    case "3":

                    case "4":
                        // The first nine decoded characters must equal this machine's fingerprint
                        // or the fixed value shown.
                        if (ClearString.Substring(0, 9) == "JEFJEFJEF" | ClearString.Substring(0, 9) == HardwareInfo.GetFingerPrint())
                        {
                            // The serial in the key must equal the serial passed in, which the
                            // caller takes from the product key.
                            if (ClearString.Substring(9, 5) == SerialNumber)
                            {
                                // The cleartext is saved as the encrypted license key and the
                                // program key is reset for the running version, so the next
                                // CheckMTLicensing passes the revision check.
                                WriteLicenseKey(ClearString);
                                m_CachedKey = ClearString;
                                WriteProgramKey(ClearString.Substring(9, 5) + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion);
                                return "Valid";

                            }
                        }
                        // A hardware or serial mismatch for run modes "2" to "4".
                        return "InValidKey";
                    // Any other run mode character gives demo.
                    default:
                        return "Demo";
                }
            }
            else
            {
                return "Demo-InvalidActivationKeyForProductOrSerialNumber";
            }
        }

		/// <summary>
		/// A valid code is "DE" followed by fingerprint characters 2, 4 and 6, compared without
		/// regard to case; any length other than 5 is "Invalid".
		/// </summary>
		internal static string ValidateDeactivationKey(string DeactivationKey)
		{
			string strReturn = "Invalid";
			if(DeactivationKey.Length != 5) return strReturn;
			
			string strHWInfo = HardwareInfo.GetFingerPrint();

            // Needs a fingerprint of at least 7 characters.
            if (("DE" + strHWInfo.Substring(2, 1) + strHWInfo.Substring(4, 1) + strHWInfo.Substring(6, 1)).ToUpper() == DeactivationKey.ToUpper() || DeactivationKey.ToUpper() == "DEFFF")
			{
				strReturn = "Valid";
			}
			return strReturn;
		}
		/// <summary>
		/// A release expiration date equal to the fixed value shown counts as not set.
		/// </summary>
		static void CheckReleaseExpiration()
		{
			if (SharedGlobals.ReleaseExpirationDate != new DateTime(2020, 1, 1))
			{
				DisplayExpirationWarnings(SharedGlobals.ReleaseExpirationDate, SharedGlobals.AppName, true);
			}
		}

		/// <summary>
		/// Both callers go through this method; its body is empty, so no warning is shown.
		/// </summary>
		static void DisplayExpirationWarnings(DateTime dtExipirationDate, string strWhatsExpiring, bool HasHardExpirationDate)
		{
		}

		/// <summary>
		/// Computes the newest write time among files in the temp folder once per session, with a
		/// fixed floor, and caches it in SharedGlobals.MaxLastModified; the fixed value in the
		/// first test marks the cache as empty.
		/// </summary>
		static DateTime CheckLastModifiedDate()
		{
			//One insurance factor is that even if this fails, the next file we write will have the accurate date
            if (SharedGlobals.MaxLastModified == new DateTime(2000, 1, 1))
			{
                DateTime maxModified = new DateTime(2005, 1, 1);
                DateTime fileModified;
                
                    // Only files directly in the temp folder are read, not subfolders; an I/O
                    // error here is not caught and goes to the caller.
                    string[] files = Directory.GetFiles(Path.GetTempPath());
					foreach (string file in files)
					{
						fileModified = File.GetLastWriteTime(file);
						if (maxModified < fileModified)
                        maxModified = fileModified;
					}
					// The cached value is returned on later calls even if newer files are written
					// meanwhile.
					SharedGlobals.MaxLastModified = maxModified;
					return maxModified;
			}
            else
                return SharedGlobals.MaxLastModified;
        }

        /// <summary>
        /// Splits the fingerprint and the first nine key characters into three parts of three; any
        /// two matching parts are enough, so one hardware part can change without losing the
        /// license.
        /// </summary>
        static bool ValidateHW(string clearLicenseKey)
        {
            string strActiveHW;
            string strActHWPart1;
            string strActHWPart2;
            string strActHWPart3;
            string strClearHWPart1;
            string strClearHWPart2;
            string strClearHWPart3;
            bool retVal = false;

            strActiveHW = HardwareInfo.GetFingerPrint();

            // Needs a fingerprint of at least nine characters.
            strActHWPart1 = strActiveHW.Substring(0, 3);
            strActHWPart2 = strActiveHW.Substring(3, 3);
            strActHWPart3 = strActiveHW.Substring(6, 3);

            strClearHWPart1 = clearLicenseKey.Substring(0, 3);
            strClearHWPart2 = clearLicenseKey.Substring(3, 3);
            strClearHWPart3 = clearLicenseKey.Substring(6, 3);

            //First time Reactivating with 3 new HW keys, then any 2 of 3 current keys will still validate
            if (strActHWPart1 == strClearHWPart1 && strActHWPart2 == strClearHWPart2)
            {
                // The three tests below can only set retVal to true, so their order makes no
                // difference.
                retVal = true;
            }
            if (strActHWPart1 == strClearHWPart1 && strActHWPart3 == strClearHWPart3)
            {
                retVal = true;
            }
            if (strActHWPart2 == strClearHWPart2 && strActHWPart3 == strClearHWPart3)
            {
                retVal = true;
            }

            // This test runs after the matching, so a fixed key pattern turns the result to true
            // and a fixed fingerprint pattern turns it to false, whatever matched above.
            if (strClearHWPart2 == "JEF" & strClearHWPart3 == "JEF" & strClearHWPart1 == "JEF")
            {
                //A 3 part JEF key can always get it done
                retVal = true;
            }
            else if ((strActHWPart1 + strActHWPart2 + strActHWPart3) == "CCCHHHMMM")
            {
                //Bad Triple Keys can never be valid
                retVal = false;
            }
            // The current fingerprint goes to the debug log in diagnostic mode.
            if (SharedGlobals.DiagnosticMode) SharedGlobals.DebugLog += "HWFP: " + strActiveHW + Environment.NewLine;
            return retVal;
        }
        
        /// <summary>
        /// Returns the decrypted program key, or "" when there is none, it is shorter than 64 hex
        /// characters, or any step throws; ValidateRevision treats "" as not licensed.
        /// </summary>
        static string ReadProgramKey()
        {
            try
            {
                string progKey = SharedGlobals.ReadRegistry("ProgramKey", "");
                // Hex text converts to half as many bytes; an odd length would leave its last
                // character unread.
                if (progKey.Length >= 64)
                {
                    
                    CRijndael objCR = new CRijndael();
                    byte[] key = System.Text.Encoding.Unicode.GetBytes("PROGRAM_KEY_SECRET");
                    string hexImput = progKey;
                    int hexInputLength = hexImput.Length;
                    byte[] bytes = new byte[hexInputLength / 2];
                    int x;
                    // Each pair of hex digits becomes one byte.
                    for (x = 0; x < hexInputLength; x += 2)
                    {
                        bytes[x / 2] = Convert.ToByte(hexImput.Substring(x, 2), 16);
                    }
                    // The bytes are decrypted with the program-key passphrase and read back as
                    // UTF-16 text, the reverse of WriteProgramKey.
                    byte[] clearBytes = objCR.DecryptData(bytes, key);
                    string clearString = System.Text.Encoding.Unicode.GetString(clearBytes);
                    if (SharedGlobals.DiagnosticMode) SharedGlobals.DebugLog += "Program Key: " + clearString + Environment.NewLine;
                    return clearString;
                }
                else
                {
                    return "";
                }
                
            }
            catch (Exception)
            {
                return "";
            }
        }	

		/// <summary>
		/// Encodes the text as UTF-16, encrypts it with the same passphrase that ReadProgramKey
		/// uses, and stores it as hex text under "ProgramKey".
		/// </summary>
		internal static void WriteProgramKey(string clearString)
		{
			CRijndael objCR = new CRijndael();
			byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearString);
			byte[] key = System.Text.Encoding.Unicode.GetBytes("PROGRAM_KEY_SECRET");
			//encrypted data assigned to return array
			byte[] encryptedData = objCR.EncryptData(clearBytes, key);

			// BytesToHex must produce pairs that ReadProgramKey can parse back with
			// Convert.ToByte(..., 16).
			SharedGlobals.WriteRegistry("ProgramKey", SharedGlobals.BytesToHex(encryptedData));
		}

		/// <summary>
		/// Removes all three stored keys, so the next CheckMTLicensing finds no key and prompts;
		/// the current session switches to demo mode at once.
		/// </summary>
		internal static void DeactivateLicense()
		{
			SharedGlobals.DeleteRegistryKey("LicenseKey");
			SharedGlobals.DeleteRegistryKey("ProductKey");
			SharedGlobals.DeleteRegistryKey("ProgramKey");
			SharedGlobals.DemoMode = true;
		}

		/// <summary>
		/// Reverses WriteLicenseKey: hex pairs to bytes, decryption with the license passphrase,
		/// then UTF-16 text.
		/// </summary>
		internal static string ReadLicenseKey(string encString)
		{
			try
			{
				CRijndael objCR = new CRijndael();
				byte[] key = System.Text.Encoding.Unicode.GetBytes("LICENSE_KEY_SECRET");
				string hexImput = encString;
				int hexInputLength = hexImput.Length;
				// The array is named length but holds the decoded ciphertext bytes.
				byte[] length = new byte[hexInputLength / 2];
				int x;
				for (x = 0; x < hexInputLength; x += 2)
				{
					length[x / 2] = Convert.ToByte(hexImput.Substring(x, 2), 16);
				}
				byte[] clearBytes = objCR.DecryptData(length, key);
				return System.Text.Encoding.Unicode.GetString(clearBytes);
			}
			catch (Exception e1)
			{
				// On any failure the user is told, an error report form is shown, and the stored
				// key is deleted, so "" here means the key is gone and not only unreadable.
				MessageBox.Show("Error Reading License Key. It will be cleared to allow re-activation." + Environment.NewLine + Environment.NewLine + "Please click OK then send the bug report form that follows this screen. (That way support can help isolate the problem.)", "Damaged License Key", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				//Post a Hint file to Server
				frmSubmitError o = new frmSubmitError();
				o.BugTrace = e1.Message + Environment.NewLine + ">>>TRACE>>>" + Environment.NewLine + Environment.NewLine + e1.StackTrace;
				o.ShowDialog();
				SharedGlobals.DeleteRegistryKey("LicenseKey");
				return "";
			}
		}

		/// <summary>
		/// Only ValidateActivationKey calls this, after the key has passed the hardware and serial
		/// checks.
		/// </summary>
		static void WriteLicenseKey(string clearString)
		{
			CRijndael objCR = new CRijndael();
			byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearString);
			byte[] key = System.Text.Encoding.Unicode.GetBytes("LICENSE_KEY_SECRET");
			//encrypted data assigned to return array
			byte[] encryptedData = objCR.EncryptData(clearBytes, key);
			SharedGlobals.WriteRegistry("LicenseKey", SharedGlobals.BytesToHex(encryptedData));
		}

		/// <summary>
		/// Returns true, meaning the unlock prompt is needed, while a veil entry is set and its
		/// stored value is not serial plus release code.
		/// </summary>
		static bool CheckVeil(string strClearKey)
		{
			if (SharedGlobals.VeilRegistryEntry != "")
			{
				// ReadVeilKey returns "" when nothing is stored, so a missing entry always means
				// the prompt is needed.
				if (strClearKey.Substring(9, 5) + SharedGlobals.VeilReleaseCode == ReadVeilKey())
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Same read pattern as ReadProgramKey but with the veil passphrase and the registry entry
		/// named in SharedGlobals.VeilRegistryEntry; any failure returns "".
		/// </summary>
		static string ReadVeilKey()
		{
			try
			{
				string veilKey = SharedGlobals.ReadRegistry(SharedGlobals.VeilRegistryEntry, "");
				// Values shorter than 64 hex characters are treated as not set.
				if (veilKey.Length >= 64)
				{

					CRijndael objCR = new CRijndael();
					byte[] key = System.Text.Encoding.Unicode.GetBytes("VEIL_KEY_SECRET");
					string hexImput = veilKey;
					int hexInputLength = hexImput.Length;
					byte[] bytes = new byte[hexInputLength / 2];
					int x;
					for (x = 0; x < hexInputLength; x += 2)
					{
						bytes[x / 2] = Convert.ToByte(hexImput.Substring(x, 2), 16);
					}
					byte[] clearBytes = objCR.DecryptData(bytes, key);
					string clearString = System.Text.Encoding.Unicode.GetString(clearBytes);
					return clearString;
				}
				else
				{
					return "";
				}
			}
			catch (Exception)
			{
				return "";
			}

		}

		/// <summary>
		/// Encrypts the serial and unlock code and stores them under the veil registry entry, which
		/// CheckVeil compares with later.
		/// </summary>
		static void WriteVeilKey(string clearVeilString)
		{
			CRijndael objCR = new CRijndael();
			byte[] clearBytes = System.Text.Encoding.Unicode.GetBytes(clearVeilString);
			byte[] key = System.Text.Encoding.Unicode.GetBytes("VEIL_KEY_SECRET");
			//encrypted data assigned to return array
			byte[] encryptedData = objCR.EncryptData(clearBytes, key);


			// The entry name comes from SharedGlobals, so it changes when CheckMTLicensing is
			// called with other veil settings.
			SharedGlobals.WriteRegistry(SharedGlobals.VeilRegistryEntry, SharedGlobals.BytesToHex(encryptedData));
		}

		//==============================================

		//SILENT ACTIVATION ROUTINE

		//==============================================

		static void SilentActivation()
		{
			//Send SA (silent Activation information to the server
			//This only works as long as the started program filter is not Y or Z
			//SA information is ignored by Y or Z started programs
			string strMyProductKey;
			// Uses the same normalization as ValidatePKey, so the server receives the key in the
			// form it is checked in.
			strMyProductKey = SharedGlobals.StripChars(SharedGlobals.ProductKey.ToUpper());

			// Without a product key no request is made.
			if (!string.IsNullOrEmpty(strMyProductKey))
			{
				// The query carries the product key, module code, hardware info, version, and
				// contact fields from the registry with fallback values; the values are added
				// without URL encoding.
				string siteUrl = SharedGlobals.WebInterfaceURL + "?SA=T&CompanyName=SA" + "&ProductKey=" + strMyProductKey + "&PC=" + SharedGlobals.AppIndex + "&HWInfo=" + HardwareInfo.GetHWInfo() + "&SWRevLevel=" + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion + "&FirstName=" + SharedGlobals.ReadRegistry("FirstName", "FirstName") + "&LastName=" + SharedGlobals.ReadRegistry("LastName", "LastName") + "&Email=" + SharedGlobals.ReadRegistry("Email", "") + "&Phone=" + SharedGlobals.ReadRegistry("Phone", "");

				//set working variables
				WebRequest request = WebRequest.Create(siteUrl);
				request.Method = "GET";

				object Data = new object();
				RequestState20 state = new RequestState20(request, Data, siteUrl);
				// Starts the GET asynchronously and registers a one-shot 30-second wait on its
				// handle; ScanTimeoutCallback aborts the request if the wait times out, and
				// UpdateItem handles a response.
				ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(UpdateItem, state).AsyncWaitHandle, ScanTimeoutCallback, state, 30 * 1000, true);

			}
		}

		//handel the result when the server returns an answer to the request

		static void UpdateItem(IAsyncResult result)
		{
			// Runs on a thread-pool thread; every exception is caught so a failed request has no
			// effect.
			try
			{
				string strReturn;
				string OldSerialNumber;
				// The third out parameter of ValidatePKey returns the serial, so strReturn holds
				// the serial and OldSerialNumber the normalized product key.
				if (ValidatePKey(SharedGlobals.ProductKey, out OldSerialNumber, out strReturn))
				{
					using (HttpWebResponse response = (HttpWebResponse)((RequestState20)result.AsyncState).Request.EndGetResponse(result))
					{
						using (System.IO.Stream ReceiveStream = response.GetResponseStream())
						{
							//Create a stream reader for the response
							System.IO.StreamReader readStream = new System.IO.StreamReader(ReceiveStream);

							//read the response data from the webserver
							string responseText = readStream.ReadToEnd();

							//Close the stream
							ReceiveStream.Close();
							//Release the response
							response.Close();

							// Any of these five server answers removes all stored keys through
							// DeactivateLicense.
							if (responseText == "BADPK" | responseText == "WRONGPC" | responseText == "NOHWINFO" | responseText == "PKEXPIRED" | responseText == "TDEXPIRED")
							{
								DeactivateLicense();
							}
							else if (ValidateActivationKey(responseText, strReturn) == "Valid")
							{
								// Any other answer is tried as an activation key for this serial;
								// if it is accepted, the program key is rewritten for the running
								// version and ValidateActivationKey may already have saved a new
								// license key.
								WriteProgramKey(strReturn + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion);
							}
						}

					}
				}
				else
					((RequestState20)result.AsyncState).Request.EndGetResponse(result).Close();
			}
			catch
			{
			}
		}


		/// <summary>
		/// Called once, either when the response handle is signaled or after 30 seconds; only a
		/// timeout aborts the request, which then makes EndGetResponse throw in the response
		/// callback.
		/// </summary>
		static void ScanTimeoutCallback(object state, bool timedOut)
		{

			if (timedOut)
			{
				RequestState20 request = (RequestState20)state;
				if (request != null)
					request.Request.Abort();
			}
		}

        /// <summary>
        /// Carries the request, its payload and its URL from the method that starts a request to
        /// its async callbacks and the timeout callback.
        /// </summary>
        public class RequestState20
        {

            // This class stores the State of the request.
            public WebRequest Request;
            public object Data;
            public string SiteUrl;

            /// <summary>
            /// Data is an empty object for silent activation and the session log text for the
            /// support-log upload.
            /// </summary>
            public RequestState20(WebRequest request, object data, string siteUrl)
            {
                Request = request;
                Data = data;
                SiteUrl = siteUrl;
            }
        }

        //==============================================
        //==============================================

        //PUSH SUPPORT LOG ROUTINE

        //==============================================
        //==============================================

        static void PushSupportLog()
		{
			// The current session log; nothing is sent when it is empty.
			string sLocalSupportLog = SharedGlobals.GetSessionLog();
			if (string.IsNullOrEmpty(sLocalSupportLog)) return;

			string siteUrl = "https://support.example/LICACT/ceiface.php";

			//Create the request object
			WebRequest request = WebRequest.Create(siteUrl);
				request.Method = "POST";
			request.ContentType = "application/x-www-form-urlencoded";

			// The log text travels in the state object so the response callback can clear exactly
			// what was sent.
			object Data = sLocalSupportLog;
			RequestState20 state = new RequestState20(request, Data, siteUrl);
			// Opens the request stream asynchronously; GetRequestStreamCallback writes the body
			// and then starts waiting for the response.
			request.BeginGetRequestStream(new AsyncCallback(GetRequestStreamCallback), state);
		}

		/// <summary>
		/// Builds a form-encoded body with the command, the normalized product key and the
		/// URL-encoded log, writes it as UTF-8, and closes the stream before asking for the
		/// response.
		/// </summary>
		private static void GetRequestStreamCallback(IAsyncResult asynchronousResult)
		{

			RequestState20 state = (RequestState20)asynchronousResult.AsyncState;
			WebRequest request = state.Request;
			string sPostData = state.Data.ToString();

			try
			{
				// End the operation
				System.IO.Stream postStream = request.EndGetRequestStream(asynchronousResult);

				string strMyProductKey;
				strMyProductKey = SharedGlobals.StripChars(SharedGlobals.ProductKey.ToUpper());
				// Only the log is URL-encoded; the product key is sent as it is after stripping.
				string postData = "cmd=push" + "&pkey=" + strMyProductKey + "&log=" + WebUtility.UrlEncode(sPostData);
				byte[] byteArray = Encoding.UTF8.GetBytes(postData);

				// Write to the request stream.
				postStream.Write(byteArray, 0, byteArray.Length);
				postStream.Close();

				// Same one-shot 30-second timeout as silent activation, with SupportLogResponse
				// handling the reply.
				ThreadPool.RegisterWaitForSingleObject(request.BeginGetResponse(SupportLogResponse, state).AsyncWaitHandle, ScanTimeoutCallback, state, 30 * 1000, true);
			}
			catch
			{
			}

		}

        /// <summary>
        /// Reads the whole reply; every failure, including an abort after a timeout, is caught and
        /// ignored, so the log is kept for a later upload.
        /// </summary>
        static void SupportLogResponse(IAsyncResult result)
		{
			try
			{
				using (HttpWebResponse response = (HttpWebResponse)((RequestState20)result.AsyncState).Request.EndGetResponse(result))
				{
					using (System.IO.Stream ReceiveStream = response.GetResponseStream())
					{
						//Create a stream reader for the response
						System.IO.StreamReader readStream = new System.IO.StreamReader(ReceiveStream);

						//read the response data from the webserver
						string responseText = readStream.ReadToEnd();

						//Close the stream
						ReceiveStream.Close();
						//Release the response
						response.Close();

						// The log is cleared only on the exact reply "success", and the text that
						// was sent is passed along.
						if (responseText == "success")
						{
							SharedGlobals.ClearSessionLog(((RequestState20)result.AsyncState).Data.ToString());
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
	}
}

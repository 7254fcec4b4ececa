/*
 * Holds application-wide state as static members: mode and licensing flags, product, path and
 * display settings, link flags, contact text and web addresses. Other code reads and writes these
 * directly. The path helpers join AppStartPath or AppLocalDataPath straight onto
 * backslash-prefixed names, and both default to empty strings, so until they are set the paths
 * begin at a bare backslash. Embedded resources come from a separate assembly through
 * GetResourceStream and go to disk through WriteStreamToFile, which every copy helper shares.
 * Session activity collects in a string buffer that SaveSessionLog appends to a support log file.
 * Registry helpers build their key path from the configurable base, folder, company and program
 * names.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Microsoft.Win32; // Used for Accessing the Registry
using System.IO;
using System.Reflection;
using System.Globalization;
using System.Windows.Forms;
using System.Diagnostics;
using System.Management;
using System.Xml;

namespace IxneFen.Classes
{
    public class SharedGlobals
    {
        /// <summary>
        /// One en-US CultureInfo shared by every caller; it is a writable static field, so
        /// reassigning it changes what all later readers get.
        /// </summary>
        public static CultureInfo usCulture = new CultureInfo("en-US");

        /// <summary>
        /// The explicit values 0 to 3 fix each member's numeric code, so integers stored elsewhere
        /// and cast back to this enum keep mapping to the same member only while these numbers stay
        /// unchanged.
        /// </summary>
        public enum CSource
        {
            HT = 0,
            NC = 1,
            RT = 2,
            ST = 3
        }


        private static bool m_TestDrive = false;
        /// <summary>
        /// Demo mode starts on while the other mode flags start off, so DemoMode reads true until
        /// some caller sets it to false.
        /// </summary>
        private static bool m_Demo = true;
        private static bool m_HardStop = false;
        private static bool m_JustActivatedSuccessfully = false;
        private static DateTime m_MaxLastModified = Convert.ToDateTime("1/1/2000");
        private static string m_BrandingCode = "1";
        private static string m_AppIndex = "";
        private static string m_AppName = "";
        private static string m_AppAlias = "";
        private static string m_VeilRegistryEntry = "";
        private static string m_VeilReleaseCode = "";
        private static string m_VeilMessage = "";
        private static string m_ProductVersion = "0";
        private static string m_ProductSubVersion = "0";
        private static DateTime m_ReleaseExpirationDate = Convert.ToDateTime("1/1/2020");
        private static bool m_AllowDemoMode = false;
        private static DateTime m_LicenseExpireDate = Convert.ToDateTime("1/1/1900");
        private static string m_SerialNumber = "";
        private static string m_AppStartPath = "";
        private static string m_AppLocalDataPath = "";
        // Registry Access
        private static RegistryKey m_BASEKEY = Registry.CurrentUser;
        /// <summary>
        /// With the base key these form the path base\folder\company\program that ReadRegistry,
        /// WriteRegistry and DeleteRegistryKey open. The preferences name takes the program name's
        /// place for ReadPreference and WritePreference, and it has no property, so it can't be
        /// redirected.
        /// </summary>
        private static string m_KEYFOLDER = "SOFTWARE";
        private static string m_KEYCOMPANY = "IxneFen";
        private static string m_KEYPROGRAM = "COW";
        private static string m_KEYPREFERENCES = "Prefs";
        public static string MTMailingAddress = "PO Box 1000" + Environment.NewLine + "Springfield, ST  00000-0000";
        public const string MTPhoneNumber = "(555) 555-0100";
        public const string MTFaxNumber = "(555) 555-0101";
        public const string MTEmail = "support@ixnefen.example";
        /// <summary>
        /// Static field initializers run in textual order, so the mailing address above must stay
        /// declared before this line or this text would be built from null. The text is built once,
        /// so assigning MTMailingAddress later does not change it or MTCopyrightInfo.
        /// </summary>
        public static string MTContactInfo = "IxneFen, Inc." + Environment.NewLine + MTMailingAddress + Environment.NewLine + "Ph: " + MTPhoneNumber + Environment.NewLine + "Fax: " + MTFaxNumber + Environment.NewLine + "E: " + MTEmail;
        public static string MTCopyrightInfo = "©IxneFen, Inc. All Rights Reserved.\n\nFor more information please contact us at:\n" + MTContactInfo;
        // The ComNam is used to create the hardware key.  DO NOT CHANGE this string unless necessary
        public const string ComNam = "IxneFen, Inc.";

        // Access to Web Pages
        private const string webInterfaceURL = "http://www.ixnefen.example/LICACT/liciface3.php";
        private const string SecureWebInterfaceURL = "https://www.ixnefen.example/LICACT/liciface3.php";
        public const string WebPurchaseURL = "https://www.ixnefen.example/instantrenewal";
        public const string WebChangeLogURL = "http://www.ixnefen.example/cowupdate/cowupdatelist.html";
        public const string WebBugReportingURL = "http://www.ixnefen.example/cowupdate/bugreport.php";
        public const string WebSupportLogURL = "https://www.ixnefen.example/LICACT/ceiface.php";
        public const string MTSupportEmail = "support@ixnefen.example";

        public static bool NoSSL = false; //Set true to disable SSL
        public static bool DiagnosticMode = false; //Set true to include Trace Logs on URL interface
        public static string DebugLog = "";

        private const string m_ResAssemblyFile = @"\MTDlgRes.dll";

        private static bool m_TryToLaunchTakeNote = true;  //For COW, we want to renew Take Note by default, however we only want to renew Take Note the first time per session.

        private static bool m_TNSyncActivity = false;  //For COW, we want to keep track of whether Take Note Synced during the current session so we don't continue to try and sync.

        public static bool TryToLaunchTakeNote
        {
            get { return m_TryToLaunchTakeNote; }
            set { m_TryToLaunchTakeNote = value; }
        }

        public static bool TNSyncActivity
        {
            get { return m_TNSyncActivity; }
            set { m_TNSyncActivity = value; }
        }

        /// <summary>
        /// Null until some caller assigns it; nothing in this class loads or builds the document.
        /// </summary>
        private static XmlDocument m_TBMenuDoc;

        public static XmlDocument TBMenuDoc
        {
            get { return m_TBMenuDoc; }
            set { m_TBMenuDoc = value; }
        }

        /// <summary>
        /// NoSSL is checked on every read, so changing it at run time switches later requests
        /// between the HTTPS and plain HTTP endpoints.
        /// </summary>
        public static string WebInterfaceURL
        {
            get
            {
                if (NoSSL)
                {
                    return webInterfaceURL;
                }
                else
                {
                    return SecureWebInterfaceURL;
                }
            }
        }

        /// <summary>
        /// Looks the lower-cased extension up as a subkey of HKEY_CLASSES_ROOT and returns its
        /// "Content Type" value. For example, "Report.PDF" checks ".pdf". When the subkey or the
        /// value is missing, the default "application/unknown" is returned.
        /// </summary>
        public static string GetMimeType(string fileName)
        {
            string mimeType = "application/unknown";
            string ext = System.IO.Path.GetExtension(fileName).ToLower();
            using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ext))
                if (regKey != null && regKey.GetValue("Content Type") != null)
                    mimeType = regKey.GetValue("Content Type").ToString();
            return mimeType;
        }

        public static bool AllowBenefitHighlightOverride { get; set; }

        public static bool RRONPEMShowRIP { get; set; }

        private static Double m_DocumentationZoomLevel = 1.0;
        /// <summary>
        /// The event fires only when the new value differs exactly from the stored one, so setting
        /// the same zoom twice notifies handlers once. The sender is null because the property is
        /// static.
        /// </summary>
        public static Double DocumentationZoomLevel
        {
            get { return m_DocumentationZoomLevel; }
            set
            {
                if (value != m_DocumentationZoomLevel)
                {
                    m_DocumentationZoomLevel = value;
                    if (DocumentationZoomLevelChanged != null)
                    {
                        DocumentationZoomLevelChanged(null, EventArgs.Empty);
                    }
                }
            }
        }
        /// <summary>
        /// Handlers added to this static event stay referenced for the life of the process unless
        /// they are removed, which also keeps their target objects alive.
        /// </summary>
        public static event EventHandler DocumentationZoomLevelChanged;

        #region "PEM Links"
        //for running programs in PEM Transistion mode, we need to keep track of available links
        public static bool PEM_ABLRLinkActive { get; set; }
        public static bool PEM_ABLSLinkActive { get; set; }
        public static bool PEM_AMLinkActive { get; set; }
        public static bool PEM_AutoLinkActive { get; set; }
        public static bool PEM_AvsDLinkActive { get; set; }
        public static bool PEM_BudgetLinkActive { get; set; }
        public static bool PEM_CvsSLinkActive { get; set; }
        public static bool PEM_DILinkActive { get; set; }
        public static bool PEM_EFELinkActive { get; set; }
        public static bool PEM_F101LinkActive { get; set; }
        public static bool PEM_HasILinkActive { get; set; }
        public static bool PEM_HLVLinkActive { get; set; }
        public static bool PEM_HMLinkActive { get; set; }
        public static bool PEM_HomeLinkActive { get; set; }
        public static bool PEM_LTCLinkActive { get; set; }
        public static bool PEM_MMLinkActive { get; set; }
        public static bool PEM_OCCLinkActive { get; set; }
        public static bool PEM_PCOFLinkActive { get; set; }
        public static bool PEM_QPD2TLinkActive { get; set; }
        public static bool PEM_RIALinkActive { get; set; }
        public static bool PEM_RRONLinkActive { get; set; }
        public static bool PEM_TaxHLinkActive { get; set; }
        public static bool PEM_TCLinkActive { get; set; }
        public static bool PEM_TLSLinkActive { get; set; }
        public static bool PEM_UILinkActive { get; set; }
        public static bool PEM_WillLinkActive { get; set; }
        public static bool PEM_WIPLinkActive { get; set; }
        #endregion

        //Used on PEM End screen
        public static string CustomDisclosure { get; set; }

        //Used on PEM End screen
        public static string DisclosureScreenMargin { get; set; }

        #region " Using the Registry "
        // -- Using the Registry ---------------------------------------------------------------

        public static DateTime MaxLastModified
        {
            // Starts at 1/1/2000 and is only stored here; any comparison against it happens in the
            // callers.
            get { return m_MaxLastModified; }
            set { m_MaxLastModified = value; }
        }

        /// <summary>
        /// Replacing the base key redirects every registry helper in this class; by default they
        /// all work under the current user's hive.
        /// </summary>
        public static RegistryKey BASEKEY
        {
            get { return m_BASEKEY; }
            set { m_BASEKEY = value; }
        }

        public static string KEYFOLDER
        {
            get { return m_KEYFOLDER; }
            set { m_KEYFOLDER = value; }
        }

        public static string KEYCOMPANY
        {
            get { return m_KEYCOMPANY; }
            set { m_KEYCOMPANY = value; }
        }

        public static string KEYPROGRAM
        {
            get { return m_KEYPROGRAM; }
            set { m_KEYPROGRAM = value; }
        }


        #endregion


        #region " Program Specific Variables "
        // -- Program Variables ---------------------------------------------------------------

        public static bool TestDriveMode
        {
            get { return m_TestDrive; }
            set { m_TestDrive = value; }
        }

        public static bool DemoMode
        {
            get { return m_Demo; }
            set { m_Demo = value; }
        }

        public static bool HardStop
        {
            get { return m_HardStop; }
            set { m_HardStop = value; }
        }

        public static bool JustActivatedSuccessfully
        {
            get { return m_JustActivatedSuccessfully; }
            set { m_JustActivatedSuccessfully = value; }
        }

        public static string BrandingCode
        {
            get { return m_BrandingCode; }
            set { m_BrandingCode = value; }
        }


        public static bool AllowDemoMode
        {
            get { return m_AllowDemoMode; }
            set { m_AllowDemoMode = value; }
        }

        public static string AppIndex
        {
            get { return m_AppIndex; }
            set { m_AppIndex = value; }
        }

        public static string AppName
        {
            get { return m_AppName; }
            set { m_AppName = value; }
        }

        public static string AppAlias
        {
            get { return m_AppAlias; }
            set { m_AppAlias = value; }
        }

        public static string AppStartPath 
        {
            get { return m_AppStartPath; }
            set { m_AppStartPath = value; }
        }
        
        public static string AppLocalDataPath 
        {
            get { return m_AppLocalDataPath; }
            set { m_AppLocalDataPath = value; }
        }
        

        public static string VeilRegistryEntry
        {
            get { return m_VeilRegistryEntry; }
            set { m_VeilRegistryEntry = value; }
        }

        public static string VeilReleaseCode
        {
            get { return m_VeilReleaseCode; }
            set { m_VeilReleaseCode = value; }
        }

        public static string VeilMessage
        {
            get { return m_VeilMessage; }
            set { m_VeilMessage = value; }
        }

        public static DateTime LicenseExpireDate
        {
            get { return m_LicenseExpireDate; }
            set { m_LicenseExpireDate = value; }
        }

        public static string ProductKey
        {
            // Each read goes to the registry and creates the program key path if it is missing. It
            // returns "unregistered" when no ProductKey value is stored.
            get { return ReadRegistry("ProductKey","unregistered"); } // From Registry
        }

        public static string ProductVersion
        {
            get { return m_ProductVersion; }
            set { m_ProductVersion = value; }
        }

        public static string ProductSubVersion
        {
            get { return m_ProductSubVersion; }
            set { m_ProductSubVersion = value; }
        }

        public static DateTime ReleaseExpirationDate
        {
            get { return m_ReleaseExpirationDate; }
            set { m_ReleaseExpirationDate = value; }
        }

        public static string SerialNumber
        {
            get { return m_SerialNumber; }
            set { m_SerialNumber = value; }
        }
        /// <summary>
        /// will return the culture identifier for IxneFen programs Currency controls.  Values are as follows:
        /// 0 - use systems culture
        /// 1 - Force en-US (United States)
        /// 2 - Force en-CA (Canada)
        /// 3 - Force en-GB (Great Britain)
        /// 4 - Force es-MX (Mexico)
        /// </summary>
        public static int TargetCulture
        {
            get { return m_TargetCulture; }
            set { m_TargetCulture = value; }
        }

        private static int m_TargetCulture = 0;

        public static bool TrainingVoicePrompts
        {
            get { return m_TrainingVoicePrompts; }
            set { m_TrainingVoicePrompts = value; }
        }

        public static bool MOUDirectActivated
        {
            get { return m_MOUDirectActivated; }
            set { m_MOUDirectActivated = value; }
        }

        private static bool m_TrainingVoicePrompts = true;
        private static bool m_MOUDirectActivated = false;

        public static string CRDNumber
        {
            get { return m_CRDNumber; }
            set { m_CRDNumber = value; }
        }
        
        public static bool PEMToolTips
        {
            get { return m_PEMToolTips; }
            set { m_PEMToolTips = value; }
        }

        private static string m_CRDNumber = "";
        private static bool m_PEMToolTips = true;

        //Work on Drawing Tools
        public static string DTFontFamily
        {
            get { return m_DTFontFamily; }
            set { m_DTFontFamily = value; }
        }

        public static double DTFontSize
        {
            get { return m_DTFontSize; }
            set { m_DTFontSize = value; }
        }

        public static string DTFontWeight
        {
            get { return m_DTFontWeight; }
            set { m_DTFontWeight = value; }
        }

        public static string DTObjectColor
        {
            get { return m_DTObjectColor; }
            set { m_DTObjectColor = value; }
        }

        public static string DTTool
        {
            get { return m_DTTool; }
            set { m_DTTool = value; }
        }

        public static double DTLineWidth
        {
            get { return m_DTLineWidth; }
            set { m_DTLineWidth = value; }
        }

        public static double DTTop
        {
            get { return m_DTTop; }
            set { m_DTTop = value; }
        }

        public static double DTLeft
        {
            get { return m_DTLeft; }
            set { m_DTLeft = value; }
        }

        public static bool DTHorizontal
        {
            get { return m_DTHorizontal; }
            set { m_DTHorizontal = value; }
        }

        public static string GridTheme
        {
            get { return m_GridTheme; }
            set { m_GridTheme = value; }
        }

        private static string m_DTFontFamily = "Arial";
        private static double m_DTFontSize = 22;
        private static string m_DTFontWeight = "Bold";
        private static string m_DTObjectColor = "FFFFFF00";
        private static string m_DTTool = "PolyLine";    // Values are "":Freehand, "Text", "PolyLine", "PolyBand"
        private static double m_DTLineWidth = 10f;
        private static double m_DTTop = 0;
        private static double m_DTLeft = 0;
        private static bool m_DTHorizontal = true;      // Set ScreenDialog to Landscape - Default is true
        private static string m_GridTheme = "Aero";     //Set the Grid Theme for the Application

        /// <summary>
        /// The threshold TestForZero compares against; changing it changes which small amounts are
        /// treated as zero wherever that helper is used.
        /// </summary>
        public const decimal NearZero = 0.0049M;

        public enum SYNCPROVIDER
        {
            DROPBOX,
            GOOGLE,
            NONE,
            ONEDRIVE
        }

        public const string SYNCFILENAME = "lastsync.txt";

        private static SYNCPROVIDER m_SyncProvider = SYNCPROVIDER.NONE;
        public static SYNCPROVIDER SyncProvider
        {
            get { return m_SyncProvider; }
            set { m_SyncProvider = value; }
        }

        private static bool m_CCPAutoDownload = false;
        public static bool CCPAutoDownload
        {
            get { return m_CCPAutoDownload; }
            set { m_CCPAutoDownload = value; }
        }

        private static bool m_ShowClock = false;
        public static bool ShowClock
        {
            get { return m_ShowClock; }
            set { m_ShowClock = value; }
        }

        public static string TSLaunchpadWindowType = "Windowed";
        public static string TSLaunchpadDisplayName = "foo";
        public static int TSLaunchpadDisplayIndex = 1;
        public static bool TSLaunchpadNewWindow = false;
        public static bool TSLaunchpadShowFTM = true;

        #endregion

        #region " Session Logging "

        /// <summary>
        /// Holds entries not yet written to disk. GetSessionLog shows them after the file's
        /// contents, and SaveSessionLog empties the buffer once they are appended.
        /// </summary>
        private static string sessionLog = string.Empty;

        public static void LogSessionActivity(String activity)
        {
            // The tick difference divided by 10,000,000 gives whole seconds since 1/1/1970 in
            // local time, not milliseconds. For example, 100,000,000 ticks past that date gives
            // 10.
            Int64 ms = DateTime.Now.Ticks - new DateTime(1970, 1, 1).Ticks;
            ms /= 10000000;
            // Each entry is one line of the form seconds|activity ending in a newline. An activity
            // that contains a newline therefore spans more than one line in the log.
            sessionLog = sessionLog + ms.ToString() + "|" + activity + "\n";
        }

        public static string GetSessionLog()
        {
            try
            {
                // The log file name starts with a backslash, so the data path is expected without
                // a trailing separator.
                string fullPath = m_AppLocalDataPath + m_LogFileName;
                string oldlog = string.Empty;
                if (File.Exists(fullPath))
                {
                    StreamReader logText = File.OpenText(fullPath);
                    oldlog = logText.ReadToEnd();
                    logText.Close();
                }
                // Saved lines come first and unsaved ones after, which matches the order in which
                // they were logged.
                return oldlog + sessionLog;
            }
            catch (Exception)
            {
                // Any failure, such as an unreadable file, returns an empty string rather than
                // just the in-memory buffer.
                return string.Empty;
            }
        }

        private const string m_LogFileName = @"\support.log";

        /// <summary>
        /// Moves the in-memory buffer to the end of the file, so each line is saved once. Failures
        /// are swallowed and keep the buffer, so callers can't tell whether anything was written.
        /// </summary>
        public static void SaveSessionLog()
        {
            try
            {
                File.AppendAllText(m_AppLocalDataPath + m_LogFileName, sessionLog);
                sessionLog = string.Empty;
            }
            catch (Exception)
            {
                // don't do anything
            }
        }

        /// <summary>
        /// Deletes the saved log and empties the buffer. Given the log that was pushed, the lines
        /// logged after it was taken stay in the buffer.
        /// </summary>
        public static void ClearSessionLog(string pushedLog = null)
        {
            try
            {
                // The combined text is read before the file is deleted, so it can still be
                // compared with the pushed copy afterwards.
                string log = GetSessionLog();
                File.Delete(m_AppLocalDataPath + m_LogFileName);
                // For example, if the pushed log was "1|A\n" and the combined text is now
                // "1|A\n2|B\n", the buffer keeps "2|B\n". When no pushed log is given, or it no
                // longer prefixes the text, the buffer is emptied.
                sessionLog = pushedLog != null && log.StartsWith(pushedLog, StringComparison.Ordinal) ? log.Substring(pushedLog.Length) : string.Empty;
            }
            catch (Exception)
            {
                // don't do anything
            }
        }
        #endregion


        #region " Helpful Functions "
        // -- Helpful Functions ---------------------------------------------------------------

        public static int GetMaxCoverageFactor(int age)
        {
            //All calculations are based upon age of insured

            int maxFactor = 0;
            // The bands by age are: up to 30 gives 30, 31–40 gives 25, 41–50 gives 20, 51–60 gives
            // 15, 61–64 gives 10, and 65 or over gives 5. Zero or negative ages fall into the
            // first band.
            if (age < 31)
            {
                maxFactor = 30;
            }
            else if (age < 41)
            {
                maxFactor = 25;
            }
            else if (age < 51)
            {
                maxFactor = 20;
            }
            else if (age < 61)
            {
                maxFactor = 15;
            }
            else if (age < 65)
            {
                maxFactor = 10;
            }
            else
            {
                maxFactor = 5;
            }

            return maxFactor;
        }

        /// <summary>
        /// For example, age 45 and income 50,000 give a factor of 20 and a result of 1,000,000. An
        /// income of zero or less gives zero or a negative result.
        /// </summary>
        public static decimal CalculateMaxCoverageAttainable(int age, decimal income)
        {
            // All calculations are based upon age

            return income * GetMaxCoverageFactor(age);
        }

        public static decimal TestForZero(decimal input)
        {
            // Values strictly below half a cent either way become 0, so 0.0048 and -0.0048 give
            // 0, while 0.0049 and 0.005 are returned unchanged.
            if (System.Math.Abs(input) < NearZero)
            {
                return 0;
            }
            else
            {
                return input;
            }
        }

        /// <summary>
        /// Trims the name, then replaces each character that Path.GetInvalidFileNameChars reports
        /// with an underscore. On Windows, " a:b?.txt " becomes "a_b_.txt". Path separators are
        /// also replaced, so the result is a single name, not a path.
        /// </summary>
        public static string CleanFileName(string FileName)
        {
            FileName = FileName.Trim();

            foreach (char c in Path.GetInvalidFileNameChars())
            {
                FileName = FileName.Replace(c, '_');
            }

            return FileName;

        }

        /// <summary>
        /// The resource name is the requested name prefixed with "IxneFen.DialogResource.". Any
        /// load or lookup failure, including a missing assembly file, returns null instead of
        /// throwing.
        /// </summary>
        public static Stream GetResourceStream(string RequestedResource)
        {

            // The assembly path joins AppStartPath with a backslash-prefixed file name, so a start
            // path that already ends in a backslash gives a doubled separator.
            try
            {
                //Loader handles all the resource location logic transparently.
                return Assembly.LoadFrom(m_AppStartPath + m_ResAssemblyFile).GetManifestResourceStream("IxneFen.DialogResource." + RequestedResource);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Encoding.ASCII turns each non-ASCII character into '?', so the stream holds one byte per
        /// input character. It is rewound to position 0 so readers start at the beginning.
        /// </summary>
        public static MemoryStream convertStringToStream(string inputString)
        {
            MemoryStream outstream = new MemoryStream();
            Byte[] BA_Input = Encoding.ASCII.GetBytes(inputString);
            for (int i = 0; i <= BA_Input.Length - 1; i += 1)
            {
                outstream.WriteByte(BA_Input[i]);
            }
            outstream.Seek(0, SeekOrigin.Begin);
            return outstream;
        }

        /// <summary>
        /// Setting Position requires a seekable stream; a non-seekable one throws, which is caught
        /// and reported as false. A null stream, as GetResourceStream returns for a missing
        /// resource, also gives false. FileMode.Create overwrites any existing file.
        /// </summary>
        public static bool WriteStreamToFile(Stream inputStream, string fileName)
        {
            bool isSuccess = false;
            try
            {
                inputStream.Position = 0;
                // Create the file.
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                {
                    // Copies in 256-byte chunks until Read returns 0 at the end of the stream.
                    // Only the count actually read is written, so a short final chunk adds no
                    // padding.
                    Byte[] info = new Byte[256];
                    int readcnt = inputStream.Read(info, 0, 256);
                    while (readcnt > 0)
                    {
                        fs.Write(info, 0, readcnt);
                        readcnt = inputStream.Read(info, 0, 256);
                    }
                    // This method closes the caller's input stream, also on failure, so the stream
                    // can't be reused afterwards.
                    inputStream.Close();
                    fs.Close();
                    isSuccess = true;
                }
            }
            catch
            {
                // The null check matters because a missing resource reaches this method as null,
                // and the exception it causes lands here.
                isSuccess = false;
                if (inputStream != null)
                    inputStream.Close();
            }

            return isSuccess;
        }

        /// <summary>
        /// An empty subpath writes straight into the data folder; otherwise the subfolder is
        /// created first. The Boolean result of WriteStreamToFile is discarded, so callers can't
        /// tell whether the file was written.
        /// </summary>
        public static void WriteStreamToUserDirectory(Stream inputstream, string filename, string subpath)
        {
            try
            {
                if (!Directory.Exists(AppLocalDataPath))
                {
                    Directory.CreateDirectory(AppLocalDataPath);
                }
                string FilePath;
                if (subpath == "")
                {
                    FilePath = AppLocalDataPath + "\\" + filename;
                }
                else
                {
                    if (!Directory.Exists(AppLocalDataPath + "\\" + subpath))
                    {
                        Directory.CreateDirectory(AppLocalDataPath + "\\" + subpath);
                    }
                    FilePath = AppLocalDataPath + "\\" + subpath + "\\" + filename;
                }
                WriteStreamToFile(inputstream, FilePath);
            }
            catch
            {
                // do nothing in case of exception.
            }
        }

        /// <summary>
        /// Checks only the data folder itself, because an empty subpath skips the subfolder step.
        /// </summary>
        public static bool VerifyUserDirectoryExists()
        {
            return VerifyUserDirectoryExists("");
        }

        /// <summary>
        /// Returns true once the data folder and the optional subfolder exist, whether they were
        /// already there or just created. It returns false if creating either one throws.
        /// </summary>
        public static bool VerifyUserDirectoryExists(string subpath)
        {
            bool isSuccess = false;
            try
            {
                if (!Directory.Exists(m_AppLocalDataPath))
                {
                    Directory.CreateDirectory(m_AppLocalDataPath);
                }

                // Create Path to a Resource File
                if (!string.IsNullOrEmpty(subpath))
                {
                    if (!Directory.Exists(m_AppLocalDataPath + "\\" + subpath))
                    {
                        Directory.CreateDirectory(m_AppLocalDataPath + "\\" + subpath);
                    }
                }

                isSuccess = true;
            }
            catch
            {
                // do nothing in case of exception.
            }

            return isSuccess;

        }

        /// <summary>
        /// The file name is also the resource name, and GetResourceStream adds the dialog-resource
        /// prefix to it.
        /// </summary>
        public static void CopyResourceToUserDirectory(string filename, string subpath)
        {
            try
            {
                if (!Directory.Exists(m_AppLocalDataPath))
                {
                    Directory.CreateDirectory(m_AppLocalDataPath);
                }

                // Create Path to a Resource File
                string FilePath;
                if (subpath == "")
                {
                    FilePath = m_AppLocalDataPath + "\\" + filename;
                }
                else
                {
                    if (!Directory.Exists(m_AppLocalDataPath + "\\" + subpath))
                    {
                        Directory.CreateDirectory(m_AppLocalDataPath + "\\" + subpath);
                    }

                    FilePath = m_AppLocalDataPath + "\\" + subpath + "\\" + filename;
                }

                // Existing files are never overwritten, so a copy already in the user folder is
                // kept, including any edits made to it.
                if (File.Exists(FilePath) == false)
                {
                    WriteStreamToFile(GetResourceStream(filename), FilePath);
                }
            }
            catch
            {
                // do nothing in case of exception.
            }
        }

        /// <summary>
        /// Writes into the user's Documents folder and overwrites any file with the same name. The
        /// path is empty when the write fails or building it throws.
        /// </summary>
        public static string CopyResourceToUserMyDocumentsDirectory(string filename)
        {
            string FilePath = "";
            try
            {
                FilePath = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + "\\" + filename;
                if (!WriteStreamToFile(GetResourceStream(filename), FilePath))
                    FilePath = "";
            }
            catch
            {
                FilePath = "";
            }
            return FilePath;
        }

        /// <summary>
        /// Every clip is written to the same TrainingMedia.mp3, so each call replaces the previous
        /// one. The path is returned even when the resource is missing, because the write result is
        /// ignored; only an exception gives "".
        /// </summary>
        public static string CopyTrainingMediaMP3ToUserDirectory(string filename)
        {
            string FilePath = "";
            try
            {
                if (!Directory.Exists(m_AppLocalDataPath))
                {
                    Directory.CreateDirectory(m_AppLocalDataPath);
                }

                // Create Path to a Resource File
                FilePath = m_AppLocalDataPath + @"\TrainingMedia.mp3";
                WriteStreamToFile(GetResourceStream(@"Audio." + filename), FilePath);
            }
            catch
            {
                FilePath = "";
            }
            return FilePath;
        }

        public static void CopyGameShowMediaMP3ToUserDirectory()
        {
            string FilePath = "";
            // All seven names, the text files included, are looked up under the "Audio." resource
            // prefix and copied into the GameShow subfolder.
            string[] filenames = { "GSDing.mp3", "GSIntro.mp3", "GSFinal.mp3", "GSTimeout.mp3", "ChristmasAdultGame.txt", "ChristmasKidsGame.txt", "EmptyGame.txt" };
            try
            {
                if (!Directory.Exists(m_AppLocalDataPath))
                {
                    Directory.CreateDirectory(m_AppLocalDataPath);
                }

                //make sure the GameShow directory exists
                if (!Directory.Exists(m_AppLocalDataPath + "\\GameShow"))
                {
                    Directory.CreateDirectory(m_AppLocalDataPath + "\\GameShow");
                }

                for (int i = 0; i < filenames.Length; i++)
                {
                    // Create Path to a Resource File
                    FilePath = AppLocalDataPath + @"\GameShow\" + filenames[i];
                    if (!File.Exists(FilePath))
                    {
                        //Write each file but only if they do not exist
                        WriteStreamToFile(GetResourceStream(@"Audio." + filenames[i]), FilePath);
                    }
                }
            }
            catch
            {
                //just ignore it.
            }
        }

        /// <summary>
        /// Same as the three-argument form with an empty default value.
        /// </summary>
        public static string InputBox(string prompt, string title)
        {
            return InputBox(prompt, title, "");
        }

        /// <summary>
        /// ShowDialog blocks until the dialog closes. InputResponse is read before Dispose so the
        /// answer is taken while the form still exists.
        /// </summary>
        public static string InputBox(string prompt, string title, string defaultValue)
        {
            InputBoxDialog f = new InputBoxDialog();
            f.FormPrompt = prompt;
            f.FormCaption = title;
            f.DefaultValue = defaultValue;
            f.ShowDialog();
            //Pass back Input Response
            string resp = f.InputResponse;
            f.Dispose();
            return resp;
        }

        #endregion

        #region " Using the Registry "
        // -- Using the Registry ---------------------------------------------------------------
        /// <summary>
        /// Opens SOFTWARE\company\name, creating the path if needed, and closes the keys above it.
        /// </summary>
        private static RegistryKey CreateCompanySubKey(string name)
        {
            // The folder and company keys are disposed on return, but the returned key belongs to
            // the caller, who must close it. All callers here do so with Close or using.
            using (RegistryKey Folder_Key = m_BASEKEY.CreateSubKey(m_KEYFOLDER))
            using (RegistryKey Company_Key = Folder_Key.CreateSubKey(m_KEYCOMPANY))
                return Company_Key.CreateSubKey(name);
        }

        /// <summary>
        /// Removes a named value from the program key, not a subkey. The one-argument DeleteValue
        /// throws ArgumentException when that value does not exist, and the exception reaches the
        /// caller.
        /// </summary>
        public static void DeleteRegistryKey(string KeyValue)
        {
            using (RegistryKey Reg_Key = CreateCompanySubKey(m_KEYPROGRAM))
                Reg_Key.DeleteValue(KeyValue);
        }



        /// <summary>
        /// Opening goes through CreateCompanySubKey, so even a read creates the key path when it is
        /// absent. The stored value is converted with ToString, so a DWORD comes back as its
        /// decimal text.
        /// </summary>
        public static string ReadRegistry(string KeyValue, string DefaultValue)
        {
            RegistryKey Reg_Key = CreateCompanySubKey(m_KEYPROGRAM);
            string regValue = Reg_Key.GetValue(KeyValue, DefaultValue).ToString();
            Reg_Key.Close();
            return regValue;
        }

        /// <summary>
        /// Because KeyValue is a string, SetValue stores it as a string value and overwrites any
        /// earlier value of another type under the same name.
        /// </summary>
        public static void WriteRegistry(string KeyName, string KeyValue)
        {
            RegistryKey Reg_Key = CreateCompanySubKey(m_KEYPROGRAM);
            Reg_Key.SetValue(KeyName, KeyValue);
            Reg_Key.Close();
        }

        /// <summary>
        /// Returns the raw object, whose type depends on how it was written; an int passed to
        /// WritePreference is stored as a DWORD and comes back as an int. The default is returned
        /// as is when the name is missing.
        /// </summary>
        public static object ReadPreference(string KeyName, object DefaultValue)
        {
            RegistryKey Reg_Key = CreateCompanySubKey(m_KEYPREFERENCES);
            object PrefValue = Reg_Key.GetValue(KeyName, DefaultValue);
            Reg_Key.Close();
            return PrefValue;
        }

        /// <summary>
        /// SetValue picks the registry type from the object, storing an int as a DWORD and other
        /// values mostly as strings, so ReadPreference gets back the matching type.
        /// </summary>
        public static void WritePreference(string KeyName, object Value)
        {
            RegistryKey Reg_Key = CreateCompanySubKey(m_KEYPREFERENCES);
            Reg_Key.SetValue(KeyName, Value);
            Reg_Key.Close();
        }

        #endregion

        #region 'Encode/Decode'

        /// <summary>
        /// Writes two upper-case hex digits per byte, so { 0x0A, 0xFF } gives "0AFF" and an empty
        /// array gives "".
        /// </summary>
        public static string BytesToHex(byte[] bytes)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder(bytes.Length);
            for (int i = 0; i < bytes.Length; i++)
            {
                sb.Append(bytes[i].ToString("X2"));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Keeps only the digits 1 to 9 and the upper-case letters A to Z, in order. '0',
        /// lower-case letters and punctuation are dropped, so "ab-1C0d" gives "1C".
        /// </summary>
        public static string StripChars(string strIn)
        {
            char[] chars = strIn.ToCharArray();
            StringBuilder cleanedName = new StringBuilder();

            foreach (char chr in chars)
            {
                if ("123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ".IndexOf(chr) >= 0)
                {
                    cleanedName.Append(chr);
                }
            }

            return cleanedName.ToString();
        }
        #endregion

        #region 'Webform submitting bug report'

        /// <summary>
        /// The text sent is the message, a "&gt;&gt;&gt;TRACE&gt;&gt;&gt;" marker line and the
        /// stack trace, each on its own line. The form is shown modally and disposed once it
        /// closes.
        /// </summary>
        public static void SendBugReport(Exception ex)
        {
            frmSubmitError f = new frmSubmitError();
            f.BugTrace = "Error: " + ex.Message + System.Environment.NewLine + ">>>TRACE>>>" + System.Environment.NewLine + ex.StackTrace;
            f.ShowDialog();
            f.Dispose();
        }

        #endregion

        #region 'Encode/Decode Webform parameter'

        // Refer to RFC 1738 for information on URL encoding.
        public static string ObfuscateURLstring(string ClearText)
        {
            int ascii_value;
            string EncodedURLstring = "";

            int clearText_len = ClearText.Length;

            // An empty input skips the loop and returns an empty string.
            if (clearText_len > 0)
            {
                for (int i = 0; i < clearText_len; i++)
                {
                    // Each character's UTF-16 code is written as '%' plus hex with no padding, so
                    // "AB" gives "%41%42". A code below 16, such as a tab, gives one digit ("%9"),
                    // and codes above 255 give three or four.
                    ascii_value = ClearText[i];
                    //En Code
                    EncodedURLstring = EncodedURLstring + "%" + ascii_value.ToString("X");
                }
            }
            return EncodedURLstring;

        }

        public static void LaunchOnlineResource(string link)
        {
            // The "%pkey%" token is replaced with "pid=" and the encoded product key, which is
            // read from the registry on each call. For example, "...?%pkey%" with key "AB" becomes
            // "...?pid=%41%42".
            link = link.Replace("%pkey%", "pid=" + ObfuscateURLstring(ProductKey));
            // The empty check runs after the replacement, so an empty link is never passed to
            // Process.Start.
            if (!string.IsNullOrEmpty(link))
            {
                try
                {
                    // The link is handed to the shell, which opens it in the associated program
                    // such as the default browser. Any launch failure is ignored.
                    Process.Start(link);
                }
                catch
                {
                    // do nothing in case of exception.
                }
            }
        }

        #endregion
    }
}

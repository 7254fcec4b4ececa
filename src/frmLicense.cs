/*
 * Runs a licensing wizard inside a fixed dialog whose body is an embedded WebBrowser.
 * Showscreen(n) usually loads a local template page, fills its "maintext" and "versiontext"
 * elements with screen-specific markup, relabels the buttons and records the screen in Step.
 * ProcessClick then dispatches on Step and the pressed button, reads the page's inputs and picks
 * the next screen. Online steps inject a hidden form that posts the registration data to
 * SharedGlobals.WebInterfaceURL, and the server's reply page can set titles, captions and the next
 * Step. Navigations are normally followed by WaitForNavigation, which pumps messages until the
 * DocumentCompleted handler sets docCompleted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using IxneFen.Classes;

namespace IxneFen.Classes
{
    /// <summary>
    /// The form sets no DialogResult. Its outcome is left in SharedGlobals.DemoMode and
    /// SharedGlobals.JustActivatedSuccessfully and in whatever the Licensing calls write.
    /// </summary>
    public class frmLicense : Form
    {
        /// <summary>
        /// This is the current wizard step that ProcessClick switches on. It usually equals the
        /// last number passed to Showscreen, with some exceptions. Screen 5 sets 5, 25 or 15 by
        /// DesiredAction. Failed manual checks fall back to 6 or 26. Screen 9 parks the old value
        /// in cmd2.Tag. Reply pages in screens 10 and 11 can overwrite it through an element named
        /// Step.
        /// </summary>
        private int Step;
        /// <summary>
        /// Scratch buffer for the markup a screen writes into maintext; it is rebuilt on each
        /// screen, so it carries nothing between steps.
        /// </summary>
        private string html;
        /// <summary>
        /// Each of these holds either an empty string or "checked" and is spliced into the radio
        /// inputs of screen 1, so the choice in DesiredAction shows as preselected when that screen
        /// is redrawn.
        /// </summary>
        private string chkActivate = "";
        private string chkDeactivate = "";
        private string chkRenew = "";
        /// <summary>
        /// Chosen task: "Activate", "Deactivate" or "Renew". It is read from screen 1's radio group
        /// and steers the branch taken after screen 2 and the text and Step of screen 5; screen 30
        /// forces it back to "Activate".
        /// </summary>
        private string DesiredAction = "Activate";
        /// <summary>
        /// The registration fields are seeded from the registry in the constructor and shown as
        /// input values on screen 2. Non-empty inputs there overwrite them. They are posted as
        /// hidden fields on screens 4, 24 and 10 and written back to the registry only on the
        /// ProcessClick paths that call WriteRegistry.
        /// </summary>
        private string FirstName;
        private string LastName;
        private string _CompanyName;
        private string Street;
        private string City;
        private string State;
        private string Zip;
        private string Phone;
        private string Fax;
        private string Email;
        /// <summary>
        /// Seeded from the registry, then replaced by the out value of Licensing.ValidatePKey on
        /// screen 3. Screens 6 and 26 show its first 12 characters in groups of four and take its
        /// first character into MachineCode, so those screens need at least 12 characters here.
        /// </summary>
        private string ProductKey;
        /// <summary>
        /// Filled only through ValidatePKey's out parameter. Activation keys are checked against it
        /// on steps 4 and 6, and a successful online activation writes it, followed by the version,
        /// as the program key.
        /// </summary>
        private string SerialNumber;
        /// <summary>
        /// Hardware description read once at construction and posted unchanged as the HWInfo form
        /// field.
        /// </summary>
        private string HWInfo;
        /// <summary>
        /// Keys typed on the manual pages; screens 6 and 26 put the last value back into their
        /// input, so going Back and forward again keeps the entry.
        /// </summary>
        private string ActivationKey;
        private string DeactivationKey;
        /// <summary>
        /// Stays "unregistered" unless the registry holds a license key. In that case it holds the
        /// first 14 characters of what Licensing.ReadLicenseKey returns. It decides which choices
        /// screen 1 offers and is posted as OldKey with a deactivation request.
        /// </summary>
        private string clearKey = "unregistered";
        /// <summary>
        /// Built once from ProductVersion and ProductSubVersion and written into the versiontext
        /// element of each template screen; for example "5" and "1" give "Version 5.1".
        /// </summary>
        private string versionText = "";
        /// <summary>
        /// Code the user reports for manual activation or deactivation; screens 6 and 26 rebuild it
        /// each time and show its first 12 characters as two groups of six.
        /// </summary>
        private string MachineCode;
        /// <summary>
        /// Result of the last manual key check, set in ProcessClick steps 6 and 26 just before
        /// screens 7 and 27 read it to choose the success or failure page.
        /// </summary>
        private bool bManualKeyValid;
        /// <summary>
        /// Handshake flag: WaitForNavigation clears it and WB1_DocumentCompleted sets it. It starts
        /// true so nothing is pending before the first navigation.
        /// </summary>
        private bool docCompleted = true;

        private IContainer components;
        /// <summary>
        /// Hosts every screen; its DocumentCompleted event is the only thing in the form that ends
        /// a WaitForNavigation loop before its counter runs out.
        /// </summary>
        private WebBrowser WB1;
        /// <summary>
        /// The buttons map to actions by index, whatever captions the screens give them. cmd0
        /// always enters demo mode, cmd1 passes 1 (Back) to ProcessClick, and cmd2 passes 2 (Next
        /// or Finish).
        /// </summary>
        private Button cmd2;
        private Button cmd1;
        private Button cmd0;
        private Label label1;
        private Label label2;


        public frmLicense()
        {
            InitializeComponent();

            // The default "unregistered" means no license key is stored, and only then does
            // clearKey keep its default. Otherwise the stored key is decoded and cut to 14
            // characters. Substring throws ArgumentOutOfRangeException if the decoded text is
            // shorter.
            if (SharedGlobals.ReadRegistry("LicenseKey", "unregistered") != "unregistered")
            {
                clearKey = Licensing.ReadLicenseKey(SharedGlobals.ReadRegistry("LicenseKey", "unregistered")).Substring(0, 14);
            }

            versionText = "Version " + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion;
            FirstName = SharedGlobals.ReadRegistry("FirstName", "");
            LastName = SharedGlobals.ReadRegistry("LastName", "");
            _CompanyName = SharedGlobals.ReadRegistry("CompanyName", "");
            Street = SharedGlobals.ReadRegistry("Street", "");
            City = SharedGlobals.ReadRegistry("City", "");
            State = SharedGlobals.ReadRegistry("State", "");
            Zip = SharedGlobals.ReadRegistry("Zip", "");
            Email = SharedGlobals.ReadRegistry("Email", "");
            Phone = SharedGlobals.ReadRegistry("Phone", "");
            Fax = SharedGlobals.ReadRegistry("Fax", "");
            ProductKey = SharedGlobals.ReadRegistry("ProductKey", "");
            // The serial number and activation key start empty each time the wizard opens; only
            // ValidatePKey and the key pages fill them.
            SerialNumber = "";
            HWInfo = HardwareInfo.GetHWInfo();
            ActivationKey = "";
            // Step starts at 1, and the Load handler's Showscreen(1) sets it again.
            Step = 1;
        }

        /// <summary>
        /// Shared exit for Cancel and for a rejected online activation key: it marks the app as
        /// running in demo mode and closes the wizard.
        /// </summary>
        private void RunInDemoMode()
        {
            SharedGlobals.DemoMode = true;
            Close();
        }

        private void cmd0_Click(object sender, EventArgs e)
        {
            RunInDemoMode();
        }

        private void cmd1_Click(object sender, EventArgs e)
        {
            ProcessClick(1);
        }

        private void cmd2_Click(object sender, EventArgs e)
        {
            ProcessClick(2);
        }

        /// <summary>
        /// Screen 1 is drawn on Load, once the form and its browser control are being shown.
        /// </summary>
        private void frmLicense_Load(object sender, EventArgs e)
        {
            Showscreen(1);
        }

        /// <summary>
        /// Draws screen ScreenNumber. Most cases navigate to the template page, wait for the load,
        /// then set the window title, versiontext, maintext, button captions and Step. Screens 4,
        /// 24 and 10 skip the navigation and write into the page already loaded, so they rely on
        /// the current page having maintext and versiontext elements.
        /// </summary>
        private void Showscreen(int ScreenNumber)
        {
            switch (ScreenNumber)
            {
                case 1:
                    // Marks the radio matching DesiredAction so a return to screen 1 shows the
                    // earlier choice; any value other than "Deactivate" or "Renew" preselects
                    // Activate.
                    switch (DesiredAction) {
                        case "Deactivate":
                            chkDeactivate = "checked";
                            break;
                        case "Renew":
                            chkRenew = "checked";
                            break;
                        default:
                            chkActivate = "checked";
                            break;
                    }

                    // The res: URL loads the page from resources of a library in the startup
                    // folder. The wait must come before any Document.All access, because the old
                    // page stays current until loading completes.
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                    WaitForNavigation();
                    Text = "IxneFen Licensing Wizard";
                    // The HtmlElementCollection indexer returns null for a name the page lacks, so
                    // these writes need the template page with its versiontext and maintext
                    // elements.
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    // With no stored key only the activate-or-trial option is offered; with a key
                    // the user can refresh the license or remove it from this computer.
                    if (clearKey == "unregistered") {
                        WB1.Document.All["maintext"].InnerHtml = "<table width=\"100%\" border=0 cellspacing=0 cellpadding=5><tr><td align=\"left\" valign=\"top\"><strong>What would you like to do?</strong><br /><br /><p><label for=\"r1\"><input ID=\"r1\" type=\"radio\" name=\"DesiredAction\" value=\"Activate\" " + chkActivate + " />Activate this software or begin a 72 hour trial<br>&nbsp;&nbsp;&nbsp;&nbsp; on this computer.</label></p><p>&nbsp;</p><p>&nbsp;</p><p align='center'>Click [Next] to continue...</p></td></tr></table>";
                    }
                    else {
                        WB1.Document.All["maintext"].InnerHtml = "<table width='100%' border=0 cellspacing=0 cellpadding=5><tr><td align='left' valign='top'><strong>What would you like to do?</strong><br /><br /><p><label for='r1'><input ID='r1' type='radio' name='DesiredAction' value='Activate' " + chkActivate + " />Refresh my software license on this computer</label></p><p><label for='r3'><input ID='r3' type='radio' name='DesiredAction' value='Deactivate' " + chkDeactivate + " />Remove my software license from this computer<br />&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;(so it can be installed on a new computer)</label></p></td></tr></table>";
                    }

                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    // Back is hidden on the first screen, and ProcessClick step 1 also ignores
                    // button 1.
                    cmd1.Visible = false;
                    Step = ScreenNumber;
                    cmd2.Text = "&Next";
                    break;



                case 2:
                    // Registration form; its input names match the names ProcessClick step 2 reads
                    // back with Document.All.
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                    WaitForNavigation();
                    Text = "Registration Information";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    // Stored field values are spliced into the value attributes as they are, so
                    // screen 2 reopens filled with the last accepted or registry values.
                    html = "<p><strong>Please enter your registration information:</strong></p><table width=360 border=0 cellspacing=2 cellpadding=0><tr><td width=72><font style=\"font-size: 12px;\">F/L Name:</font></td><td><input type=text name=FirstName size=15 value=\"" + FirstName + "\"> <input type=text name=LastName size=22 value=\"" + LastName + "\"></td></tr><tr><td width=72><font style=\"font-size: 12px;\">Company:</font></td><td><input type=text name=CompanyName size=42 value=\"" + _CompanyName + "\"></td></tr><tr><td width=72><font style=\"font-size: 12px;\">Street:</font></td><td><input type=text name=Street size=42 value=\"" + Street + "\"></td></tr><tr><td width=72><font style=\"font-size: 12px;\">City, St Zip:</font></td><td><input type=text name=City size=22 value=\"" + City + "\">,<input type=text name=State size=2 maxlength=2 value=\"" + State + "\">&nbsp;<input type=text name=Zip size=8 value=\"" + Zip + "\"></td></tr><tr><td width=72><font style=\"font-size: 12px;\">Phone:</font></td><td><input type=text name=Phone size=16 value=\"" + Phone + "\">&nbsp;&nbsp;<font style=\"font-size: 12px;\">Fax:</font> <input type=text name=Fax size=16 value=\"" + Fax + "\"></td></tr><tr><td width=72><font style=\"font-size: 12px;\">Email:<font></td><td><input type=text name=Email size=42 value=\"" + Email + "\"></td></tr></table>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    cmd1.Visible = true;
                    Step = ScreenNumber;
                    cmd2.Text = "&Next";
                    break;

                case 3:
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                    WaitForNavigation();
                    Text = "Enter your Product Key...";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    // Besides the key input, this screen has two checkboxes that ProcessClick step
                    // 3 reads. NoSSL is copied into SharedGlobals.NoSSL, and NoInternetAccess
                    // sends the wizard straight to the offline screen 5.
                    html = "<center><strong>Please enter your Product Key:</strong><br><br><input style=\"{background-color: lightyellow; text-align: center}\" type=text name=ProductKey size=42 value=\"" + ProductKey + "\"><br><br><img src=ProductKey.gif height=60 width=218 border=0><br /><br /><b>The Product Key is either in the software case<br>or sent via email after purchase.</b><br>To continue in &quot;Trial&quot; mode click [Next]<br><br>(<input ID=\"NSSL\" type=checkbox name=NoSSL value=True><label for=\"NSSL\">Override SSL)</label>&nbsp;&nbsp;&nbsp;&nbsp;&nbsp;(<input ID=\"NI\" type=checkbox name=NoInternetAccess value=True><label for=\"NI\">No Internet Access)</label></center>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    Step = ScreenNumber;
                    cmd2.Text = "&Next";
                    // Several screens disable Next, so each screen that needs it sets Enabled
                    // explicitly rather than relying on the state left behind.
                    cmd2.Enabled = true;
                    break;

                case 23:
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                    WaitForNavigation();
                    Text = "Last Chance to Go Back...";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    // The confirmation before deactivation shows the stored ProductKey. Its
                    // NoInternetAccess box makes ProcessClick step 23 go to the offline screen 5
                    // instead of posting on screen 24.
                    html = "<strong><p>You are about to remove the <i>Circle of Wealth</i>&reg; Software license from this computer.</p></strong><p>If this process is successful, the assocation between this computer and its Product Key will be released so that the Product Key may be used to license a different computer.</p><p>The Product Key currently associated with this computer is: <strong>" + ProductKey + "</strong>. Please write it down in a safe place.</p><p align='center'>Click [Next] to proceed.</p><p><input ID=\"NI\" type=checkbox name=NoInternetAccess value=True><label for=\"NI\">(I don't have Internet access right now)</label></p>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    Step = ScreenNumber;
                    cmd2.Text = "&Next";
                    cmd2.Enabled = true;
                    break;

                // Online activation. A hidden form named PAForm carries every registration field,
                // AppIndex as PC, the product key, HWInfo and the version, and is submitted to
                // SharedGlobals.WebInterfaceURL. The reply replaces the page and its title becomes
                // the window title. An empty title is treated as no reply and leads to screen 5.
                case 4:
                    Text = "Contacting IxneFen Activation Server...";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    html = "<center><br><b>Communicating with Activation Server:</b><form action=\"" + SharedGlobals.WebInterfaceURL + "\" method=post name=PAForm><input type=hidden name=FirstName value=\"" + FirstName + "\"><input type=hidden name=LastName value=\"" + LastName + "\"><input type=hidden name=CompanyName value=\"" + _CompanyName + "\"><input type=hidden name=Street value=\"" + Street + "\"><input type=hidden name=City value=\"" + City + "\"><input type=hidden name=State value=\"" + State + "\"><input type=hidden name=Zip value=\"" + Zip + "\"><input type=hidden name=Phone value=\"" + Phone + "\"><input type=hidden name=Fax value=\"" + Fax + "\"><input type=hidden name=Email value=\"" + Email + "\"><input type=hidden name=PC value=\"" + SharedGlobals.AppIndex + "\"><input type=hidden name=ProductKey value=\"" + ProductKey + "\"><input type=hidden name=HWInfo value=\"" + HWInfo + "\"><input type=hidden name=SWRevLevel value=\"" + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion + "\"></form><br><img src=PleaseWait.gif height=60 width=272 border=0></center>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    Step = ScreenNumber;
                    // Next stays disabled while the post is in flight and is re-enabled only once
                    // a titled reply page has loaded.
                    cmd2.Enabled = false;
                    cmd2.Text = "&Finish";
                    // Submitting starts a navigation; WaitForNavigation then pumps messages until
                    // DocumentCompleted fires for the reply or the wait counter runs out.
                    WB1.Document.All["PAForm"].InvokeMember("submit");
                    WaitForNavigation();
                    Text = WB1.Document.Title;
                    if (string.IsNullOrEmpty(Text)) {
                        Showscreen(5);
                        break;
                    }
                    cmd2.Enabled = true;
                    break;

                case 24:
                    // The key, taken from the registry or from screen 3, is upper-cased and passed
                    // through StripChars before it is posted.
                    ProductKey = SharedGlobals.StripChars(ProductKey.ToUpper());
                    Text = "Contacting IxneFen Activation Server...";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    // Same post as screen 4 plus clearKey as OldKey and a DeactivateRequest field,
                    // which mark this request as a deactivation.
                    html = "<center><br><b>Communicating with Activation Server:</b><form action=\"" + SharedGlobals.WebInterfaceURL + "\" method=post name=PAForm><input type=hidden name=FirstName value=\"" + FirstName + "\"><input type=hidden name=LastName value=\"" + LastName + "\"><input type=hidden name=CompanyName value=\"" + _CompanyName + "\"><input type=hidden name=Street value=\"" + Street + "\"><input type=hidden name=City value=\"" + City + "\"><input type=hidden name=State value=\"" + State + "\"><input type=hidden name=Zip value=\"" + Zip + "\"><input type=hidden name=Phone value=\"" + Phone + "\"><input type=hidden name=Fax value=\"" + Fax + "\"><input type=hidden name=Email value=\"" + Email + "\"><input type=hidden name=PC value=\"" + SharedGlobals.AppIndex + "\"><input type=hidden name=ProductKey value=\"" + ProductKey + "\"><input type=hidden name=HWInfo value=\"" + HWInfo + "\"><input type=hidden name=SWRevLevel value=\"" + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion + "\"><input type=hidden name=OldKey value=\"" + clearKey + "\"><input type=hidden name=DeactivateRequest value=\"MoveMePlease\"></form><br><img src=PleaseWait.gif height=60 width=272 border=0></center>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    Step = ScreenNumber;
                    cmd2.Enabled = false;
                    cmd2.Text = "&Finish";
                    WB1.Document.All["PAForm"].InvokeMember("submit");
                    WaitForNavigation();
                    Text = WB1.Document.Title;
                    if (string.IsNullOrEmpty(Text)) {
                        Showscreen(5);
                        break;
                    }

                    cmd2.Enabled = true;
                    // The local license is removed only when the reply page's title is exactly
                    // this text; any other titled reply leaves it in place.
                    if (Text == "Product Deactivation Successful") {
                        Licensing.DeactivateLicense();
                    }
                    break;

                // Offline fallback. It is reached when a post gets no titled reply, when the
                // browser reports it cannot find the server, or when the user ticks no Internet
                // access. Activate keeps Step 5 so Next leads to manual activation. Deactivate
                // sets 25 so Next leads to manual deactivation. Anything else sets 15, where
                // Finish closes.
                case 5:
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                    WaitForNavigation();
                    Text = "Could Not Connect to the Licensing Server";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    if (DesiredAction == "Activate") {
                        html = "<center><b>IxneFen Licensing Server Unavailable.</b></center><br>Either your computer is not currently connected to the Internet, or web requests are being blocked by firewall software.<br><br><b>To immediately activate using the Internet:</b> Please click [Back], connect your computer to the Internet, then try again.<br><br><b>To activate offline:</b> Click [Next] for your codes to send to IxneFen. <b>Offline activation may take 1 business day</b> for a response.";
                        WB1.Document.All["maintext"].InnerHtml = html;
                        // The template's title is replaced too, so code that later reads
                        // Document.Title sees this screen's name.
                        WB1.Document.Title = "Could Not Connect to the Licensing Server";
                        cmd0.Text = "&Cancel";
                        cmd1.Text = "&Back";
                        Step = 5;
                        cmd2.Enabled = true;
                        cmd2.Text = "&Next";
                    }
                    else if (DesiredAction == "Deactivate") {
                        html = "<center><b>IxneFen Licensing Server Unavailable.</b></center><br>Either your computer is not currently connected to the Internet, or web requests are being blocked by firewall software.<br><br><b>To immediately deactivate using the Internet:</b> Please click [Back], connect your computer to the Internet, then try again.<br><br><b>To deactivate offline:</b> Click [Next] for your codes to send to IxneFen.<b>Offline deactivation may take 1 business day</b> for a response.";
                        WB1.Document.All["maintext"].InnerHtml = html;
                        WB1.Document.Title = "Could Not Connect to the Licensing Server";
                        cmd0.Text = "&Cancel";
                        cmd1.Text = "&Back";
                        Step = 25;
                        cmd2.Enabled = true;
                        cmd2.Text = "&Next";
                    }
                    else {
                        html = "<center><b>IxneFen Licensing Server Unavailable.</b></center><br>Either your computer is not currently connected to the Internet, or web requests are being blocked by firewall software.<br><br>You can click [Back], connect your computer to the Internet, then try again.<br><br>Or, click [Finish] to exit the wizard and call customer support at 555-555-0100 Option 2 to renew over the phone.";
                        WB1.Document.All["maintext"].InnerHtml = html;
                        WB1.Document.Title = "Could Not Connect to the Licensing Server";
                        cmd0.Text = "&Cancel";
                        cmd1.Text = "&Back";
                        Step = 15;
                        cmd2.Enabled = true;
                        cmd2.Text = "&Finish";
                    }

                    break;
                case 6:
                    Cursor = Cursors.WaitCursor;
                    // MachineCode is the hardware fingerprint followed by three characters: the
                    // last of ProductVersion, the first of ProductKey and the first of
                    // ProductSubVersion. For example, version "12", a key starting "A" and
                    // sub-version "3" append "2A3". The wait cursor covers the fingerprint call.
                    MachineCode = HardwareInfo.GetFingerPrint() + SharedGlobals.ProductVersion.Substring(SharedGlobals.ProductVersion.Length - 1, 1) + ProductKey.Substring(0, 1) + SharedGlobals.ProductSubVersion.Substring(0, 1);
                    Cursor = Cursors.Default;
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                    WaitForNavigation();
                    Text = "Manual Activation Information";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    // The key and MachineCode must each have at least 12 characters, or Substring
                    // throws. A key "ABCD1234EFGH" shows as ABCD-1234-EFGH.
                    html = "<center><b>Please fax, email, or call IxneFen<br> with the following Information:</b><br><br><font size='+1'>PKey: " + ProductKey.Substring(0, 4) + "-" + ProductKey.Substring(4, 4) + "-" + ProductKey.Substring(8, 4) + "<br>MCode: " + MachineCode.Substring(0, 6) + "-" + MachineCode.Substring(6, 6) + "</font><br><br><b>Once received, enter your Activation Key below.</b><br><input type=text style=\"{background-color: lightyellow; text-align: center}\" name=ActivationKey size=46 value=\"" + ActivationKey + "\"><br><br><b>Click [Next] to continue.<b></center>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    Step = 6;
                    cmd2.Enabled = true;
                    cmd2.Text = "&Next";
                    break;
                case 26:
                    Cursor = Cursors.WaitCursor;
                    MachineCode = HardwareInfo.GetFingerPrint() + SharedGlobals.ProductVersion.Substring(SharedGlobals.ProductVersion.Length - 1, 1) + ProductKey.Substring(0, 1) + SharedGlobals.ProductSubVersion.Substring(0, 1);
                    Cursor = Cursors.Default;
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                    WaitForNavigation();
                    Text = "Manual Dectivation Information";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    // Mirror of screen 6 for deactivation with the same codes; the typed text goes
                    // into an input named DeactivationKey, which ProcessClick step 26 reads.
                    html = "<center><b>Please fax, email, or call IxneFen<br> with the following Information:</b><br><br><font size='+1'>PKey: " + ProductKey.Substring(0, 4) + "-" + ProductKey.Substring(4, 4) + "-" + ProductKey.Substring(8, 4) + "<br>MCode: " + MachineCode.Substring(0, 6) + "-" + MachineCode.Substring(6, 6) + "</font><br>(Be sure to mention you need a <b>De</b>activation Key.)<br><br><b>Once received, enter your Dectivation Key below.</b><br><input type=text style=\"{background-color: lightyellow; text-align: center}\" name=DeactivationKey size=46 value=\"" + DeactivationKey + "\"><br><br><b>Click [Next] to continue.<b></center>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    Step = 26;
                    cmd2.Enabled = true;
                    cmd2.Text = "&Next";
                    break;

                // Result page for manual activation, chosen by bManualKeyValid as set in
                // ProcessClick step 6.
                case 7:
                    if (bManualKeyValid) {
                        WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                        WaitForNavigation();
                        Text = "Product Activation Successful";
                        WB1.Document.All["versiontext"].InnerHtml = versionText;
                        html = "<br><center><b>Thank You " + FirstName + "</b><br><br><b>Your Product/Activation Key Pair has been accepted.</b><br><br><br><br><br><br> Please click [<b>Finish</b>] to finalize the registration process<br>and begin using the software.</center>";
                        WB1.Document.All["maintext"].InnerHtml = html;
                        cmd0.Text = "&Cancel";
                        cmd1.Text = "&Back";
                        Step = 7;
                        cmd2.Enabled = true;
                        cmd2.Text = "&Finish";
                    }
                    else {
                        WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                        WaitForNavigation();
                        Text = "Product Activation Failure";
                        WB1.Document.All["versiontext"].InnerHtml = versionText;
                        html = "<br><center><b>Manual Activation Failure</b></center><br><br>We're sorry, but your Product/Activation Key pair is not valid for this computer. Please click [<b>Back</b>] to verify you entered the correct key.<br><br><center>If you need assistance, please contact IxneFen<br> at (555) 555-0100 or via email support@licensing.example.</center>";
                        WB1.Document.All["maintext"].InnerHtml = html;
                        cmd0.Text = "&Cancel";
                        cmd1.Text = "&Back";
                        // On failure Step goes back to 6 rather than 7, so Back takes step 6's
                        // path to screen 5. Next is disabled because this page has no
                        // ActivationKey input for step 6 to read.
                        Step = 6;
                        cmd2.Enabled = false;
                        cmd2.Text = "&Finish";
                    }

                    break;
                case 27:
                    if (bManualKeyValid) {
                        WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                        WaitForNavigation();
                        Text = "Product Deactivation Successful";
                        WB1.Document.All["versiontext"].InnerHtml = versionText;
                        html = "<br><b>Thank You " + FirstName + "</b><br><br><b>Your Deactivation Key has been accepted. And your Product Key is no longer associated with this computer. (So it may be reused on a different PC.)<br><br><br><br><br> Please click [<b>Finish</b>] to Exit the Licensing Wizard.<br>";
                        WB1.Document.All["maintext"].InnerHtml = html;
                        cmd0.Text = "&Cancel";
                        cmd1.Text = "&Back";
                        Step = 27;
                        cmd2.Enabled = true;
                        cmd2.Text = "&Finish";
                    }
                    else {
                        WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                        WaitForNavigation();
                        Text = "Product Deactivation Failure";
                        WB1.Document.All["versiontext"].InnerHtml = versionText;
                        html = "<br><center><b>Manual Deactivation Failure</b></center><br><br>We're sorry, but your Deactivation Key is not valid for this computer. Please click [<b>Back</b>] to verify you entered the correct key.<br><br><center>If you need assistance, please contact IxneFen<br> at (555) 555-0100 or via email support@licensing.example.</center>";
                        WB1.Document.All["maintext"].InnerHtml = html;
                        cmd0.Text = "&Cancel";
                        cmd1.Text = "&Back";
                        // As on screen 7, a failed deactivation key returns Step to 26 with Next
                        // disabled, so Back from here goes to screen 23.
                        Step = 26;
                        cmd2.Enabled = false;
                        cmd2.Text = "&Finish";
                    }

                    break;
                // Terms page. The current Step is parked in cmd2.Tag before Step becomes 9.
                // ProcessClick step 9 restores it on Back or Next and redraws that screen from the
                // stored fields, so edits on the page left behind that were not yet accepted are
                // not kept.
                case 9:
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/softwarelicense.htm");
                    WaitForNavigation();
                    Text = WB1.Document.Title;
                    cmd2.Tag = Step;
                    Step = ScreenNumber;
                    break;

                // Renewal request: posts the registration data with a RenewalRequest field and
                // Step 10. When a titled reply loads, the buttons get default captions first. Then
                // any element named cmd0Caption, cmd1Caption, cmd2Caption or Step in the reply
                // overrides them, so the reply page sets the labels and the next step.
                case 10:
                    Text = "Contacting IxneFen Activation Server...";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    html = "<center><br><b>Communicating with Activation Server:</b><form action=\"" + SharedGlobals.WebInterfaceURL + "\" method=post name=PAForm><input type=hidden name=FirstName value=\"" + FirstName + "\"><input type=hidden name=LastName value=\"" + LastName + "\"><input type=hidden name=CompanyName value=\"" + _CompanyName + "\"><input type=hidden name=Street value=\"" + Street + "\"><input type=hidden name=City value=\"" + City + "\"><input type=hidden name=State value=\"" + State + "\"><input type=hidden name=Zip value=\"" + Zip + "\"><input type=hidden name=Phone value=\"" + Phone + "\"><input type=hidden name=Fax value=\"" + Fax + "\"><input type=hidden name=Email value=\"" + Email + "\"><input type=hidden name=PC value=\"" + SharedGlobals.AppIndex + "\"><input type=hidden name=ProductKey value=\"" + ProductKey + "\"><input type=hidden name=HWInfo value=\"" + HWInfo + "\"><input type=hidden name=SWRevLevel value=\"" + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion + "\"><input type=hidden name=RenewalRequest value=\"RenewMySubscription\"><input type=hidden name=Step value=\"10\"></form><br><img src=PleaseWait.gif height=60 width=272 border=0></center>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    Step = ScreenNumber;
                    cmd2.Enabled = false;
                    cmd2.Text = "&Next";
                    WB1.Document.All["PAForm"].InvokeMember("submit");
                    WaitForNavigation();
                    Text = WB1.Document.Title;
                    if (!string.IsNullOrEmpty(Text)) {
                        Text = WB1.Document.Title;
                        WB1.Document.All["versiontext"].InnerHtml = versionText;
                        cmd0.Text = "&Cancel";
                        cmd1.Text = "&Back";
                        cmd2.Text = "&Next";
                        // Matching elements are looked for anywhere in the reply by name, and a
                        // later element with the same name overrides an earlier one.
                        foreach (HtmlElement x in WB1.Document.All) {
                            switch (x.Name) {
                                case "cmd0Caption":
                                    cmd0.Text = x.GetAttribute("value");
                                    break;
                                case "cmd1Caption":
                                    cmd1.Text = x.GetAttribute("value");
                                    break;
                                case "cmd2Caption":
                                    cmd2.Text = x.GetAttribute("value");
                                    break;
                                case "Step":
                                    // Convert.ToInt32 throws FormatException when the page's Step
                                    // value is not a whole number.
                                    Step = Convert.ToInt32(x.GetAttribute("value"));
                                    break;
                            }
                        }
                        cmd2.Enabled = true;
                        break;
                    }
                    break;
                // Continues a server-driven exchange. It waits for the page that an earlier submit
                // started, then takes that page's title. Hidden elements can set the captions,
                // whether Back and Next are enabled, and Step.
                case 11:
                    WaitForNavigation();
                    Text = WB1.Document.Title;
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    cmd2.Text = "&Next";
                    foreach (HtmlElement x in WB1.Document.All) {
                        switch (x.Name) {
                            case "cmd0Caption":
                                cmd0.Text = x.GetAttribute("value");
                                continue;
                            case "cmd1Caption":
                                cmd1.Text = x.GetAttribute("value");
                                break;
                            case "cmd2Caption":
                                cmd2.Text = x.GetAttribute("value");
                                break;
                            case "cmd1Enabled":
                                // Only the exact text "True" enables the button; any other value,
                                // including an empty one, disables it.
                                if (x.GetAttribute("value") == "True")
                                {
                                    cmd1.Enabled = true;
                                }
                                else
                                {
                                    cmd1.Enabled = false;
                                }
                                break;
                            case "cmd2Enabled":
                                if (x.GetAttribute("value") == "True")
                                {
                                    cmd2.Enabled = true;
                                }
                                else
                                {
                                    cmd2.Enabled = false;
                                }
                                break;
                            case "Step":
                                Step = Convert.ToInt32(x.GetAttribute("value"));
                                break;
                        }
                    }
                    break;
                // Renewal page with an external order link. Next from here switches DesiredAction
                // to Activate, so the license refresh runs through screens 2, 3 and 4.
                case 30:
                    WB1.Navigate("res://" + Application.StartupPath + "\\mtorb.dll/LicenseScreen1.html");
                    WaitForNavigation();
                    Text = "Online Subscription Renewal";
                    WB1.Document.All["versiontext"].InnerHtml = versionText;
                    html =
                        "<p><br><center><b><a href=\"https://www.renewals.example/instantrenewal\" target=\"_blank\">CLICK HERE to renew your subscription</a></b></center></p>" +
                        "<p>The link above will open a web browser and navigate to our online order form. Please be sure " +
                        "the email address on your order matches the email address on file with IxneFen. Otherwise, " +
                        "the fulfillment of your order will be delayed.</p>" +
                        "<p>After you place your subscription order, click [Next] to refresh your software " +
                        "license on this computer.</p>";
                    WB1.Document.All["maintext"].InnerHtml = html;
                    cmd0.Text = "&Cancel";
                    cmd1.Text = "&Back";
                    Step = ScreenNumber;
                    cmd2.Text = "&Next";
                    cmd2.Enabled = true;
                    break;
                // Any other number only copies the page title into the window title and leaves
                // Step unchanged.
                default:
                    Text = WB1.Document.Title;
                    break;
            }
        }

        /// <summary>
        /// Handles Back (Button 1) and Next or Finish (Button 2) for the screen recorded in Step,
        /// reading inputs from the current page before moving on. A Step with no case here, such as
        /// a value set by a reply page, makes both buttons do nothing.
        /// </summary>
        private void ProcessClick(int Button)
        {
            switch (Step) {
                case 1:
                    // Back is hidden on this screen. Next reads whichever DesiredAction radio is
                    // checked and keeps the previous value if none is.
                    if (Button != 1)
                    {
                        foreach (HtmlElement x in WB1.Document.All.GetElementsByName("DesiredAction"))
                        {
                            if (Convert.ToBoolean(x.GetAttribute("checked")))
                            {
                                DesiredAction = x.GetAttribute("value");
                            }
                        }

                        if (DesiredAction == "Renew")
                        {
                            Showscreen(30);
                        }
                        else
                        {
                            Showscreen(2);
                        }
                    }

                    break;

                case 2:
                    if (Button == 1)
                    {
                        Showscreen(1);
                    }
                    else
                    {
                        // Each required field that is empty sets MissingText and keeps the stored
                        // value, and each filled field replaces it. Company and fax are optional
                        // and only overwrite when non-empty, so clearing them on the page keeps
                        // the old text.
                        var MissingText = "";
                        if (WB1.Document.All["FirstName"].GetAttribute("value") == "")
                        {
                            MissingText = " First Name ";
                        }
                        else
                        {
                            FirstName = WB1.Document.All["FirstName"].GetAttribute("value");
                        }

                        if (WB1.Document.All["LastName"].GetAttribute("value") == "")
                        {
                            MissingText = " Last Name ";
                        }
                        else
                        {
                            LastName = WB1.Document.All["LastName"].GetAttribute("value");
                        }

                        if (WB1.Document.All["CompanyName"].GetAttribute("value") != "")
                        {
                            _CompanyName = WB1.Document.All["CompanyName"].GetAttribute("value");
                        }

                        if (WB1.Document.All["Street"].GetAttribute("value") == "")
                        {
                            MissingText = " Street Address ";
                        }
                        else
                        {
                            Street = WB1.Document.All["Street"].GetAttribute("value");
                        }

                        if (WB1.Document.All["City"].GetAttribute("value") == "")
                        {
                            MissingText = " City ";
                        }
                        else
                        {
                            City = WB1.Document.All["City"].GetAttribute("value");
                        }

                        if (WB1.Document.All["State"].GetAttribute("value") == "")
                        {
                            MissingText = " State ";
                        }
                        else
                        {
                            State = WB1.Document.All["State"].GetAttribute("value");
                        }

                        if (WB1.Document.All["Zip"].GetAttribute("value") == "")
                        {
                            MissingText = " Zip Code ";
                        }
                        else
                        {
                            Zip = WB1.Document.All["Zip"].GetAttribute("value");
                        }

                        if (WB1.Document.All["Phone"].GetAttribute("value") == "")
                        {
                            MissingText = " Phone Number ";
                        }
                        else
                        {
                            Phone = WB1.Document.All["Phone"].GetAttribute("value");
                        }

                        if (WB1.Document.All["Fax"].GetAttribute("value") != "")
                        {
                            Fax = WB1.Document.All["Fax"].GetAttribute("value");
                        }

                        if (WB1.Document.All["Email"].GetAttribute("value") == "")
                        {
                            MissingText = " Email Address ";
                        }
                        else
                        {
                            Email = WB1.Document.All["Email"].GetAttribute("value");
                        }

                        // Activation saves these fields to the registry on screen 3's accepted
                        // paths. The renewal branch saves them here before posting on screen 10.
                        // The deactivation branch does not write them in this method.
                        if (MissingText == "")
                        {
                            if (DesiredAction == "Activate")
                            {
                                Showscreen(3);
                            }
                            else if (DesiredAction == "Deactivate")
                            {
                                Showscreen(23);
                            }
                            else {
                                SharedGlobals.WriteRegistry("FirstName", FirstName);
                                SharedGlobals.WriteRegistry("LastName", LastName);
                                SharedGlobals.WriteRegistry("CompanyName", _CompanyName);
                                SharedGlobals.WriteRegistry("Street", Street);
                                SharedGlobals.WriteRegistry("City", City);
                                SharedGlobals.WriteRegistry("State", State);
                                SharedGlobals.WriteRegistry("Zip", Zip);
                                SharedGlobals.WriteRegistry("Email", Email);
                                SharedGlobals.WriteRegistry("Phone", Phone);
                                SharedGlobals.WriteRegistry("Fax", Fax);
                                Showscreen(10);
                            }
                        }
                        else
                        {
                            MissingText.Replace("  ", ", ");
                            // A missing required field keeps the wizard on screen 2 behind a
                            // warning dialog.
                            MessageBox.Show(this, "All Information Is Required. Please supply your" + MissingText, "Missing Information", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        }
                    }

                    break;

                case 3:
                    if (Button == 1)
                    {
                        Showscreen(2);
                    }
                    else if (Licensing.ValidatePKey(WB1.Document.All["ProductKey"].GetAttribute("value"), out ProductKey, out SerialNumber))
                    {
                        // A valid key overwrites ProductKey and SerialNumber through the out
                        // parameters. The registry receives the raw text typed into the input, not
                        // the value ValidatePKey returned.
                        SharedGlobals.WriteRegistry("FirstName", FirstName);
                        SharedGlobals.WriteRegistry("LastName", LastName);
                        SharedGlobals.WriteRegistry("CompanyName", _CompanyName);
                        SharedGlobals.WriteRegistry("Street", Street);
                        SharedGlobals.WriteRegistry("City", City);
                        SharedGlobals.WriteRegistry("State", State);
                        SharedGlobals.WriteRegistry("Zip", Zip);
                        SharedGlobals.WriteRegistry("Email", Email);
                        SharedGlobals.WriteRegistry("Phone", Phone);
                        SharedGlobals.WriteRegistry("Fax", Fax);
                        SharedGlobals.WriteRegistry("ProductKey", WB1.Document.All["ProductKey"].GetAttribute("value"));
                        // The checkbox state is copied into SharedGlobals.NoSSL on each accepted
                        // key, true or false.
                        if (Convert.ToBoolean(WB1.Document.All["NoSSL"].GetAttribute("checked")))
                        {
                            SharedGlobals.NoSSL = true;
                        }
                        else
                        {
                            SharedGlobals.NoSSL = false;
                        }

                        // No Internet access skips the post and goes to the offline screen;
                        // otherwise screen 4 posts to the server.
                        if (Convert.ToBoolean(WB1.Document.All["NoInternetAccess"].GetAttribute("checked")))
                        {
                            Showscreen(5);
                        }
                        else
                        {
                            Showscreen(4);
                        }
                    }
                    else {
                        // ValidatePKey has already written its out value into ProductKey. So the
                        // trial branch runs only when validation failed and left ProductKey equal
                        // to "REQUESTRIAL". It then saves the registration fields and posts
                        // through screen 4 like an ordinary activation.
                        if (ProductKey == "REQUESTRIAL")
                        {
                            // Begin Free Trial Request
                            SharedGlobals.WriteRegistry("FirstName", FirstName);
                            SharedGlobals.WriteRegistry("LastName", LastName);
                            SharedGlobals.WriteRegistry("CompanyName", _CompanyName);
                            SharedGlobals.WriteRegistry("Street", Street);
                            SharedGlobals.WriteRegistry("City", City);
                            SharedGlobals.WriteRegistry("State", State);
                            SharedGlobals.WriteRegistry("Zip", Zip);
                            SharedGlobals.WriteRegistry("Email", Email);
                            SharedGlobals.WriteRegistry("Phone", Phone);
                            SharedGlobals.WriteRegistry("Fax", Fax);
                            Showscreen(4);
                        }
                        else
                        {
                            MessageBox.Show(this, "The Product Key you entered is invalid.  Please check your entry for errors." + Environment.NewLine + Environment.NewLine + "If you are trying to activate during your trial period, please make sure the Product Key is 'blank'." + Environment.NewLine + Environment.NewLine + "If you need activation assistance, please contact IxneFen at (555) 555-0100.", "Invalid Product Key", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }

                    break;

                case 23:
                    if (Button == 1)
                    {
                        Showscreen(2);
                    }
                    else if (Convert.ToBoolean(WB1.Document.All["NoInternetAccess"].GetAttribute("checked")))
                    {
                        Showscreen(5);
                    }
                    else
                    {
                        Showscreen(24);
                    }

                    break;

                case 4:
                    if (Button == 1)
                    {
                        Showscreen(3);
                    }
                    else {
                        // Next reads an ActivationKey input that the reply page must contain. A
                        // key valid for SerialNumber writes the program key as SerialNumber plus
                        // the version and closes with DemoMode off; serial "S123" with version 5.1
                        // gives "S1235.1". Any other result ends in demo mode.
                        ActivationKey = WB1.Document.All["ActivationKey"].GetAttribute("value");
                        if (Licensing.ValidateActivationKey(ActivationKey, SerialNumber) == "Valid")
                        {
                            // Write Key File Here
                            Licensing.WriteProgramKey(SerialNumber + SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion);
                            SharedGlobals.JustActivatedSuccessfully = true;
                            SharedGlobals.DemoMode = false;
                            Close();
                        }
                        else
                        {
                            RunInDemoMode();
                        }
                    }

                    break;
                case 24:
                    if (Button == 1)
                    {
                        Showscreen(23);
                    }
                    else
                    {
                        // After the deactivation post, Finish only closes; the local license was
                        // already removed on screen 24 if the reply confirmed it.
                        Close();
                    }

                    break;

                // From the offline activation screen, Back returns to the product key screen and
                // Next goes to manual activation.
                case 5:
                    if (Button == 1)
                    {
                        Showscreen(3);
                    }
                    else
                    {
                        Showscreen(6);
                    }

                    break;

                // Step 25 is the deactivation form of the offline screen; Back returns to the
                // confirmation screen 23 and Next opens manual deactivation.
                case 25:
                    if (Button == 1)
                    {
                        Showscreen(23);
                    }
                    else
                    {
                        Showscreen(26);
                    }

                    break;

                case 6:
                    if (Button == 1)
                    {
                        Showscreen(5);
                    }
                    else
                    {
                        // The typed key is upper-cased and passed through StripChars before it is
                        // checked against SerialNumber.
                        ActivationKey = WB1.Document.All["ActivationKey"].GetAttribute("value");
                        ActivationKey = SharedGlobals.StripChars(ActivationKey.ToUpper());
                        if (Licensing.ValidateActivationKey(ActivationKey, SerialNumber) == "Valid")
                        {
                            bManualKeyValid = true;
                        }
                        else
                        {
                            bManualKeyValid = false;
                        }

                        Showscreen(7);
                    }
                    break;
                case 26:
                    if (Button == 1)
                    {
                        Showscreen(23);
                    }
                    else
                    {
                        DeactivationKey = WB1.Document.All["DeactivationKey"].GetAttribute("value");
                        DeactivationKey = SharedGlobals.StripChars(DeactivationKey.ToUpper());
                        // A valid deactivation key removes the local license here, before the
                        // result page is shown, so going Back from screen 27 does not bring it
                        // back.
                        if (Licensing.ValidateDeactivationKey(DeactivationKey) == "Valid")
                        {
                            Licensing.DeactivateLicense();
                            bManualKeyValid = true;
                        }
                        else
                        {
                            bManualKeyValid = false;
                        }

                        Showscreen(27);
                    }
                    break;

                // Finish after a manual activation clears DemoMode and closes; Back returns to the
                // offline screen 5.
                case 7:
                    if (Button == 1)
                    {
                        Showscreen(5);
                    }
                    else
                    {
                        SharedGlobals.DemoMode = false;
                        Close();
                    }

                    break;
                case 27:
                    if (Button == 1)
                    {
                        Showscreen(26);
                    }
                    else
                    {
                        Close();
                    }

                    break;

                // Restores the step parked in cmd2.Tag by screen 9; both Back and Next return to
                // it.
                case 9:
                    Step = Convert.ToInt32(cmd2.Tag);
                    Showscreen(Step);
                    break;

                // Back restarts at screen 1. Next resubmits the reply page's PAForm and redraws
                // the screen numbered by Step, which the reply may have changed. With Step still
                // at 10, this writes a fresh renewal form into the current page and posts again.
                case 10:
                    if (Button == 1)
                    {
                        Step = 1;
                        Showscreen(Step);
                    }
                    else
                    {
                        WB1.Document.All["PAForm"].InvokeMember("submit");
                        Showscreen(Step);
                    }

                    break;

                case 11:
                    if (Button == 1) {
                        WB1.GoBack();
                        WaitForNavigation();
                        // Back walks the browser history and drops to screen 2 if the page reached
                        // has no forms. Next submits the page's PAForm and lets Showscreen(Step)
                        // wait for and read the reply.
                        if (WB1.Document.Forms.Count == 0) {
                            Step = 2;
                            Showscreen(Step);
                        }
                    }
                    else {
                        WB1.Document.All["PAForm"].InvokeMember("submit");
                        Showscreen(Step);
                    }

                    break;

                // No Showscreen case sets Step to 12, so it can only come from a reply page's Step
                // element. Next revalidates the stored ProductKey, which refreshes ProductKey and
                // SerialNumber, then reposts through screen 4. Back does nothing.
                case 12:
                    if (Button == 2) {
                        Licensing.ValidatePKey(ProductKey, out ProductKey, out SerialNumber);
                        Showscreen(4);
                    }
                    break;

                // Step 15 is set by the offline screen for a renewal. Back goes back in the
                // browser history without changing Step, and Finish closes.
                case 15:
                    if (Button == 1) {
                        WB1.GoBack();
                    }
                    else {
                        Close();
                    }
                    break;

                // Back from the renewal link page returns to screen 1. Next treats the task as an
                // activation so the refreshed license is requested through the normal screens.
                case 30:
                    if (Button == 1)
                    {
                        Showscreen(1);
                    }
                    else
                    {
                        DesiredAction = "Activate";
                        Showscreen(2);
                    }
                    break;
            }
        }

        /// <summary>
        /// The underlined terms label opens the license text as screen 9.
        /// </summary>
        private void label2_Click(object sender, EventArgs e)
        {
            Showscreen(9);
        }

        /// <summary>
        /// Blocks the caller until the next DocumentCompleted. It clears docCompleted and pumps the
        /// message loop with Application.DoEvents so the browser can load and raise its event. It
        /// stops when the flag comes back true or after 10,000,000 passes. It must be called after
        /// a navigation starts, and it gives no sign of whether the load finished or the counter
        /// ran out.
        /// </summary>
        private void WaitForNavigation()
        {
            docCompleted = false;
            var ctr = 0;
            do {
                Application.DoEvents();
                ctr += 1;
            } while (!docCompleted && ctr < 10000000);
        }

        /// <summary>
        /// Ends any pending wait and reacts to the browser's own error pages by title. A
        /// server-not-found page switches to the offline screen 5, and a cannot-display page is
        /// backed out of. Other pages are left to the code that waited for them.
        /// </summary>
        private void WB1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            docCompleted = true;
            if (WB1.Document.Title == "Cannot find server") {
                HandleNavigationError();
            }
            else if (WB1.Document.Title == "Internet Explorer cannot display the webpage") {
                WB1.GoBack();
            }
        }

        /// <summary>
        /// Step is set to 5 first, but Showscreen(5) then sets the final Step from DesiredAction:
        /// 5, 25 or 15.
        /// </summary>
        private void HandleNavigationError()
        {
            Step = 5;
            Showscreen(5);
        }

        /// <summary>
        /// Disposes the designer container; the child controls are disposed by the base Form
        /// through its Controls collection.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the browser, three buttons and two labels. The browser has drops and its context
        /// menu disabled and script errors suppressed. The method wires the DocumentCompleted
        /// handler that WaitForNavigation depends on, the three button handlers and the Load
        /// handler that shows screen 1. The dialog is fixed-size and kept on top.
        /// </summary>
        private void InitializeComponent()
        {
            WB1 = new WebBrowser();
            cmd2 = new Button();
            cmd1 = new Button();
            cmd0 = new Button();
            label1 = new Label();
            label2 = new Label();
            SuspendLayout();
            //
            // WB1
            //
            WB1.AllowWebBrowserDrop = false;
            WB1.IsWebBrowserContextMenuEnabled = false;
            WB1.Location = new Point(0, 0);
            WB1.MinimumSize = new Size(20, 20);
            WB1.Name = "WB1";
            WB1.ScriptErrorsSuppressed = true;
            WB1.Size = new Size(625, 360);
            WB1.TabIndex = 0;
            WB1.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(WB1_DocumentCompleted);
            //
            // cmd2
            //
            cmd2.Location = new Point(470, 366);
            cmd2.Name = "cmd2";
            cmd2.Size = new Size(75, 23);
            cmd2.TabIndex = 1;
            cmd2.Text = "2";
            cmd2.UseVisualStyleBackColor = true;
            cmd2.Click += new EventHandler(cmd2_Click);
            //
            // cmd1
            //
            cmd1.Location = new Point(365, 366);
            cmd1.Name = "cmd1";
            cmd1.Size = new Size(75, 23);
            cmd1.TabIndex = 2;
            cmd1.Text = "1";
            cmd1.UseVisualStyleBackColor = true;
            cmd1.Click += new EventHandler(cmd1_Click);
            //
            // cmd0
            //
            cmd0.Location = new Point(12, 366);
            cmd0.Name = "cmd0";
            cmd0.Size = new Size(75, 23);
            cmd0.TabIndex = 3;
            cmd0.Text = "0";
            cmd0.UseVisualStyleBackColor = true;
            cmd0.Click += new EventHandler(cmd0_Click);
            //
            // label1
            //
            label1.AutoSize = true;
            label1.Location = new Point(132, 371);
            label1.Name = "label1";
            label1.Size = new Size(133, 13);
            label1.TabIndex = 4;
            label1.Text = "By continuing you agree to";
            //
            // label2
            //
            label2.AutoSize = true;
            label2.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Underline, GraphicsUnit.Point, 0);
            label2.ForeColor = Color.Blue;
            label2.Location = new Point(266, 371);
            label2.Name = "label2";
            label2.Size = new Size(50, 13);
            label2.TabIndex = 5;
            label2.Text = "the terms";
            label2.Click += new EventHandler(label2_Click);
            //
            // frmLicense
            //
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(559, 395);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(cmd0);
            Controls.Add(cmd1);
            Controls.Add(cmd2);
            Controls.Add(WB1);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmLicense";
            SizeGripStyle = SizeGripStyle.Hide;
            TopMost = true;
            Load += new EventHandler(frmLicense_Load);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

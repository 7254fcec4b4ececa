/*
 * The caller fills BugTrace before showing the form; Send reads AppName, ProductVersion,
 * ProductSubVersion and WebBugReportingURL from SharedGlobals at click time, so these must be set
 * by then.
 */
using System;
using System.Collections.Specialized;
using System.Drawing;
using System.Net;
using System.Windows.Forms;

namespace IxneFen.Classes
{
    /// <summary>
    /// Shows an error trace and, when the user clicks Send, posts it with the program's name and
    /// version to SharedGlobals.WebBugReportingURL. Close leaves without sending.
    /// </summary>
    public class frmSubmitError : Form
    {
        private Label label1;
        private TextBox txtTrace;
        private Button btnSend;
        private Button btnClose;

        public frmSubmitError()
        {
            InitializeComponent();
        }

        public string BugTrace
        {
            get { return txtTrace.Text; }
            set { txtTrace.Text = value; }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            NameValueCollection report = new NameValueCollection();
            report.Add("AppName", SharedGlobals.AppName);
            // Joins version and subversion with a dot, so ProductVersion "1" and ProductSubVersion
            // "0" give "1.0".
            report.Add("Version", SharedGlobals.ProductVersion + "." + SharedGlobals.ProductSubVersion);
            report.Add("BugTrace", BugTrace);
            // A failed post, such as a bad URL or no network, is shown as a warning instead of
            // being thrown, and the form closes below either way.
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.UploadValues(SharedGlobals.WebBugReportingURL, "POST", report);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "The report could not be sent." + Environment.NewLine + Environment.NewLine + ex.Message, "Bug Report Not Sent", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Close();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            label1 = new Label();
            txtTrace = new TextBox();
            btnSend = new Button();
            btnClose = new Button();
            SuspendLayout();
            //
            // label1
            //
            label1.Location = new Point(12, 9);
            label1.Name = "label1";
            label1.Size = new Size(460, 30);
            label1.TabIndex = 0;
            label1.Text = "An error occurred. Please click [Send] so that IxneFen support receives the details below.";
            //
            // txtTrace
            //
            txtTrace.Location = new Point(12, 42);
            txtTrace.Multiline = true;
            txtTrace.Name = "txtTrace";
            txtTrace.ReadOnly = true;
            txtTrace.ScrollBars = ScrollBars.Both;
            txtTrace.Size = new Size(460, 220);
            txtTrace.TabIndex = 1;
            //
            // btnSend
            //
            btnSend.Location = new Point(316, 270);
            btnSend.Name = "btnSend";
            btnSend.Size = new Size(75, 23);
            btnSend.TabIndex = 2;
            btnSend.Text = "&Send";
            btnSend.Click += new EventHandler(btnSend_Click);
            //
            // btnClose
            //
            btnClose.Location = new Point(397, 270);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(75, 23);
            btnClose.TabIndex = 3;
            btnClose.Text = "&Close";
            btnClose.Click += new EventHandler(btnClose_Click);
            //
            // frmSubmitError
            //
            AcceptButton = btnSend;
            CancelButton = btnClose;
            ClientSize = new Size(484, 305);
            Controls.Add(label1);
            Controls.Add(txtTrace);
            Controls.Add(btnSend);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "frmSubmitError";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Send Bug Report";
            TopMost = true;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

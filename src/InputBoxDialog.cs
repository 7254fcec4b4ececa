/*
 * Asks for one line of text in a fixed-size dialog: the caller sets FormPrompt, FormCaption and
 * DefaultValue before showing it, and reads InputResponse once it has closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace IxneFen.Classes
{
    /// <summary>
    /// A prompt with one text box. InputResponse holds the typed text after OK, and stays empty
    /// when the dialog is cancelled or closed.
    /// </summary>
    public class InputBoxDialog : Form
    {
        /// <summary>
        /// Starts as an empty string, not null, and btnOK_Click is the only code that overwrites
        /// it.
        /// </summary>
        private string inputResponse = "";

        private Label lblPrompt;
        private TextBox txtInput;
        private Button btnOK;
        private Button btnCancel;

        public InputBoxDialog()
        {
            InitializeComponent();
        }

        public string FormPrompt
        {
            get { return lblPrompt.Text; }
            set { lblPrompt.Text = value; }
        }

        public string FormCaption
        {
            get { return Text; }
            set { Text = value; }
        }

        /// <summary>
        /// Reads and writes the text box directly, so it has to be set before the dialog is shown;
        /// after OK it reads the same text as InputResponse.
        /// </summary>
        public string DefaultValue
        {
            get { return txtInput.Text; }
            set { txtInput.Text = value; }
        }

        public string InputResponse
        {
            get { return inputResponse; }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            inputResponse = txtInput.Text;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void InitializeComponent()
        {
            lblPrompt = new Label();
            txtInput = new TextBox();
            btnOK = new Button();
            btnCancel = new Button();
            SuspendLayout();
            //
            // lblPrompt
            //
            lblPrompt.Location = new Point(12, 9);
            lblPrompt.Name = "lblPrompt";
            lblPrompt.Size = new Size(360, 60);
            lblPrompt.TabIndex = 0;
            //
            // txtInput
            //
            txtInput.Location = new Point(12, 75);
            txtInput.Name = "txtInput";
            txtInput.Size = new Size(360, 20);
            txtInput.TabIndex = 1;
            //
            // btnOK
            //
            btnOK.Location = new Point(216, 105);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(75, 23);
            btnOK.TabIndex = 2;
            btnOK.Text = "&OK";
            btnOK.Click += new EventHandler(btnOK_Click);
            //
            // btnCancel
            //
            btnCancel.Location = new Point(297, 105);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "&Cancel";
            btnCancel.Click += new EventHandler(btnCancel_Click);
            //
            // InputBoxDialog
            //
            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(384, 140);
            Controls.Add(lblPrompt);
            Controls.Add(txtInput);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "InputBoxDialog";
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

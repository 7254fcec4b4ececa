using System.ComponentModel;
using System.Windows.Forms;

namespace IxneFen.Classes
{
    public partial class frmDiagnostics : global::System.Windows.Forms.Form
    {
        private bool toolsActive;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components;
        private Button btnTestLicensing;
        private ComboBox cbModule;
        private Label label1;
        private Label label2;
        private TextBox txtPW;
        private TextBox txtResults;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmDiagnostics));
            this.btnTestLicensing = new System.Windows.Forms.Button();
            this.cbModule = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.txtPW = new System.Windows.Forms.TextBox();
            this.txtResults = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnTestLicensing
            // 
            this.btnTestLicensing.Enabled = false;
            this.btnTestLicensing.Location = new System.Drawing.Point(187, 18);
            this.btnTestLicensing.Name = "btnTestLicensing";
            this.btnTestLicensing.Size = new System.Drawing.Size(97, 23);
            this.btnTestLicensing.TabIndex = 0;
            this.btnTestLicensing.Text = "Test License";
            this.btnTestLicensing.UseVisualStyleBackColor = true;
            this.btnTestLicensing.Click += new System.EventHandler(this.btnTestLicensing_Click);
            // 
            // cbModule
            // 
            this.cbModule.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbModule.FormattingEnabled = true;
            this.cbModule.Items.AddRange(new object[] {
            "Circle Talk",
            "Mortgage Master",
            "Spending Game",
            "ToolBox",
            "Tax Master",
            "College Planning",
            "Spanish CT",
            "Mortgage Net Worth",
            "RRON",
            "Qualified Plans",
            "10 Min Lesson on LI",
            "VTC Training",
            "Private Reserve",
            "Beta Access",
            "COW Launcher",
            "License Wizard"});
            this.cbModule.Location = new System.Drawing.Point(60, 19);
            this.cbModule.Name = "cbModule";
            this.cbModule.Size = new System.Drawing.Size(121, 21);
            this.cbModule.TabIndex = 1;
            this.cbModule.SelectedIndexChanged += new System.EventHandler(this.cbModule_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(42, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Module";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 58);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(37, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Result";
            // 
            // txtPW
            // 
            this.txtPW.Location = new System.Drawing.Point(299, 19);
            this.txtPW.Name = "txtPW";
            this.txtPW.PasswordChar = '*';
            this.txtPW.Size = new System.Drawing.Size(65, 20);
            this.txtPW.TabIndex = 4;
            this.txtPW.TextChanged += new System.EventHandler(this.txtPW_TextChanged);
            // 
            // txtResults
            // 
            this.txtResults.Location = new System.Drawing.Point(12, 74);
            this.txtResults.Multiline = true;
            this.txtResults.Name = "txtResults";
            this.txtResults.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtResults.Size = new System.Drawing.Size(361, 234);
            this.txtResults.TabIndex = 5;
            // 
            // frmDiagnostics
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(385, 320);
            this.Controls.Add(this.txtResults);
            this.Controls.Add(this.txtPW);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbModule);
            this.Controls.Add(this.btnTestLicensing);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmDiagnostics";
            this.Text = "Diagnostics";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}

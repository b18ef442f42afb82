/*
 * Shows the owner name that a registration code has to match, parses the entered code as a whole
 * number and hands it to LicenseMgr.ValidateSerial, then reports whether LicenseMgr.IsRegistered
 * now holds. OK closes the form after either report, while a non-numeric entry leaves it open;
 * Cancel closes it without calling LicenseMgr.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvvaFen
{
    /// <summary>
    /// Registration screen: shows the owner name that a code must match and stores the code
    /// entered with LicenseMgr.ValidateSerial.
    /// </summary>
    public class RegisterForm : System.Windows.Forms.Form
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // components stays null unless a container was created for it, so the check keeps
            // disposal from throwing.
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
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.labelOwnerName = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBoxCode = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuItem1);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // menuItem1
            // 
            this.menuItem1.Text = "OK";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "Cancel";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(84, 18);
            this.label1.Text = "Owner Name:";
            // 
            // labelOwnerName
            // 
            this.labelOwnerName.Location = new System.Drawing.Point(90, 11);
            this.labelOwnerName.Name = "labelOwnerName";
            this.labelOwnerName.Size = new System.Drawing.Size(150, 18);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(0, 42);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(84, 18);
            this.label2.Text = "Code:";
            // 
            // textBoxCode
            // 
            this.textBoxCode.Location = new System.Drawing.Point(90, 40);
            this.textBoxCode.Name = "textBoxCode";
            this.textBoxCode.Size = new System.Drawing.Size(147, 21);
            this.textBoxCode.TabIndex = 0;
            // 
            // RegisterForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.textBoxCode);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.labelOwnerName);
            this.Controls.Add(this.label1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "RegisterForm";
            this.Text = "Register";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label labelOwnerName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBoxCode;

        public RegisterForm()
        {
            InitializeComponent();

            // Set after InitializeComponent because the label exists only from then on; the tests
            // expect this to be the name of the user running the program.
            labelOwnerName.Text = LicenseMgr.GetOwnerName();
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            // Nothing is stored unless the field holds a number.
            int serial;
            // Trim lets " 12345 " through; an empty field, letters, or a number past int's range
            // fails here and the dialog stays open for another try.
            if (!int.TryParse(textBoxCode.Text.Trim(), out serial))
            {
                MessageBox.Show("Please enter the registration code as a number.", "EvvaFen");
                return;
            }

            // Success is read back through IsRegistered rather than from this call, and the tests
            // show that a code which does not match is still stored.
            LicenseMgr.ValidateSerial(serial);
            if (LicenseMgr.IsRegistered())
            {
                MessageBox.Show("EvvaFen is registered. Thank you!", "EvvaFen");
            }
            else
            {
                MessageBox.Show("The code does not match the owner name. EvvaFen is not registered.", "EvvaFen");
            }
            Close();
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}

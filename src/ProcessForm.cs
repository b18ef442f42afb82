/*
 * Shows a summary window with the time since MainForm's m_TimeStart and its total m_TimeStudy,
 * both cut to whole minutes, plus a progress bar for the study time. All values are read once in
 * the constructor, so the window does not update while it is open. OK and Cancel both just close
 * it.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace EvvaFen
{
    public class ProcessForm : System.Windows.Forms.Form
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
            this.linkLabel1 = new System.Windows.Forms.LinkLabel();
            this.label1 = new System.Windows.Forms.Label();
            this.labelTimeElapsed = new System.Windows.Forms.Label();
            this.labelStudyTime = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.progressBarStudyTime = new System.Windows.Forms.ProgressBar();
            this.label3 = new System.Windows.Forms.Label();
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
            // linkLabel1
            // 
            this.linkLabel1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Italic | System.Drawing.FontStyle.Underline);
            this.linkLabel1.Location = new System.Drawing.Point(42, 32);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new System.Drawing.Size(156, 20);
            this.linkLabel1.TabIndex = 7;
            this.linkLabel1.Text = "www.vendor-site.example";
            this.linkLabel1.Click += new System.EventHandler(this.linkLabel1_Click);
            // 
            // label1
            // 
            this.label1.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.label1.Location = new System.Drawing.Point(42, 11);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(175, 18);
            this.label1.Text = "EvvaFen V2.0";
            // 
            // labelTimeElapsed
            //             
            this.labelTimeElapsed.Location = new System.Drawing.Point(90, 79);
            this.labelTimeElapsed.Name = "labelTimeElapsed";
            this.labelTimeElapsed.Size = new System.Drawing.Size(150, 18);
            // 
            // labelStudyTime
            // 
            this.labelStudyTime.Location = new System.Drawing.Point(127, 110);
            this.labelStudyTime.Name = "labelStudyTime";
            this.labelStudyTime.Size = new System.Drawing.Size(113, 18);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(0, 79);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(84, 18);
            this.label6.Text = "Elapsed Time:";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(0, 110);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(121, 18);
            this.label5.Text = "Total Learning Time:";
            // 
            // progressBarStudyTime
            // 
            this.progressBarStudyTime.Location = new System.Drawing.Point(0, 131);
            this.progressBarStudyTime.Name = "progressBarStudyTime";
            this.progressBarStudyTime.Size = new System.Drawing.Size(240, 20);
            // 
            // label3
            // 
            this.label3.BackColor = System.Drawing.Color.FromArgb(0, 192, 0);
            this.label3.Location = new System.Drawing.Point(0, 63);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(240, 2);
            // 
            // ProcessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.progressBarStudyTime);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.labelStudyTime);
            this.Controls.Add(this.labelTimeElapsed);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.linkLabel1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "ProcessForm";
            this.Text = "EvvaFen";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.LinkLabel linkLabel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label labelTimeElapsed;
        private System.Windows.Forms.Label labelStudyTime;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.ProgressBar progressBarStudyTime;
        private System.Windows.Forms.Label label3;
                        
        MainForm m_MainForm;

        public ProcessForm(System.Windows.Forms.Form mainForm)
        {
            InitializeComponent();

            // The argument must be a MainForm; any other form makes this cast throw.
            m_MainForm = (MainForm)mainForm;
            TimeSpan timeSpan = DateTime.Now - m_MainForm.m_TimeStart;
            // Seconds and smaller units are dropped, so an elapsed time of 1:23:45 shows as
            // 01:23:00.
            timeSpan = new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, 0);
            labelTimeElapsed.Text = timeSpan.ToString();
            timeSpan = m_MainForm.m_TimeStudy;
            timeSpan = new TimeSpan(timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, 0);
            labelStudyTime.Text = timeSpan.ToString();

            // The study time has already been cut to whole minutes here. Each band rescales hours
            // to a different factor: 0.5 h gives 50, 2.5 h gives 25, 42 h gives 42, 350 h gives
            // 35, and 1000 h or more gives 1.
            double totalHours = timeSpan.TotalHours;
            if (totalHours < 1)
            {
                progressBarStudyTime.Value = Convert.ToInt32(totalHours * 100);
            }
            else if (totalHours < 10)
            {
                progressBarStudyTime.Value = Convert.ToInt32(totalHours * 10);
            }
            else if (totalHours < 100)
            {
                progressBarStudyTime.Value = Convert.ToInt32(totalHours);
            }
            else if (totalHours < 1000)
            {
                progressBarStudyTime.Value = Convert.ToInt32(totalHours / 10);
            }
            else
            {
                progressBarStudyTime.Value = 1;
            }
        }

        private void linkLabel1_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.vendor-site.example","");
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {
            Close();            
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {

        } 
    }
}

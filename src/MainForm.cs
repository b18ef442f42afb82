/*
 * Runs the single window of a WinForms audio player that drives a Windows Media Player object
 * through AudioPlayer, built for repeated listening between two bookmarks, A and B. Button
 * handlers change playback, volume or bookmark state. A 300 ms play timer then adds to the study
 * time, redraws the trackbar and, when both bookmarks lie inside the media with A before B, jumps
 * back to A once the position passes B. A 100 ms mouse timer turns a held seek or volume button
 * into repeated steps after one second. MainForm_Load reads the last media path, study time and
 * bookmark A from User\User.xml beside the executable, and closing the form writes them back; most
 * button actions first pass CheckRegistration.
 */
namespace EvvaFen
{
	using System;
	using System.IO;
	using System.Xml;
	using System.Drawing;
	using System.Threading;
	using System.ComponentModel;
	using System.Windows.Forms;
    	using System.Reflection;

	/// <summary>
	/// Holds the controls plus playback state shared across handlers: the bookmarks, the seek step
	/// and the flags telling MouseTimer_Tick which held button to repeat.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.MainMenu				mainMenu1;
		private System.Windows.Forms.MenuItem				Open;
		private System.Windows.Forms.Label					labelTitle;
		private System.Windows.Forms.TrackBar				trackBarPlay;

		private System.Windows.Forms.Label					labelPosition;
		private System.Windows.Forms.MenuItem				menuItemMenu;
		private ImageButton									picboxBookmarkA;
		private ImageButton									picboxBookmarkB;
		private ImageButton									picboxBackwardBookmarkA;
		private ImageButton									picboxForwardBookmarkA;
		private ImageButton									picboxForwardBookmarkB;
		private ImageButton									picboxBackwardBookmarkB;
		private ImageButton									picboxDeleteBookmarkA;
		private ImageButton									picboxDeleteBookmarkB;
		private ImageButton									picboxPlay;
		private ImageButton									picboxBackward;
		private ImageButton									picboxForward;
		private ImageButton									picboxPause;
		private ImageButton									picboxSoundPlus;
		private ImageButton									picboxSoundMinus;
		private System.Windows.Forms.PictureBox				picboxTrackbar;
        /// <summary>
        ///  标题区  标题  播放进度时间
        /// 播放进度条
        /// 音量      加 减
        /// A书签    A书签   B书签
        /// 后退  删除A  删除B  快进     
        /// 放A   后退A   快进A  放B   后退B  快进B
        /// 后退  播放/暂停  快进
        /// </summary>
		private System.Windows.Forms.Label					labelVolume;
		private System.Windows.Forms.MenuItem				menuItemProgress;
	   private System.Windows.Forms.MenuItem menuItemRegister;
	   private System.Windows.Forms.MenuItem menuItemExit;
       public System.DateTime m_TimeStart;//开始计时
       public TimeSpan m_TimeStudy;//学习时间，在PlayTimer_Tick中累积，加载用户数据时初始化
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Created with a reference to this form; many handlers here read and drive its m_Player
		/// directly.
		/// </summary>
		private AudioPlayer									m_audioPlayer;					// audio player manager
		private System.Windows.Forms.Timer					m_PlayTimer;					// timer to refresh play position
		private System.Windows.Forms.Timer					m_MouseTimer;					// timer for seeking or adjusting volume
		/// <summary>
		/// Counts 100 ms mouse-timer ticks since the current press; every MouseDown and MouseUp
		/// resets it to 0.
		/// </summary>
		private int											m_MouseTimerElapse;				// total time elapsed for seeking or volume adjust

		/// <summary>
		/// Set from user data or the browse dialog; empty means none chosen, which makes the Play
		/// button open the browser instead.
		/// </summary>
		private string										m_CurFilePath = string.Empty;	// current audio file
		/// <summary>
		/// Filled in MainForm_Load; button images come from its Res subfolder and user data from
		/// User\User.xml under it.
		/// </summary>
		private string										m_CurDir = string.Empty;		// data directory
		private bool										m_bBackward;					// is MouseDwon on backward button
		private bool										m_bForward;						// is MouseDwon on forward button
		private bool										m_bVolumePlus;					// is MouseDwon on volumn plus button
		private bool										m_bVolumeMinus;					// is MouseDwon on volumn minus button
		/// <summary>
		/// Positions are in seconds and -1 means unset. Only A is saved to and loaded from the user
		/// file, so B starts unset on each run.
		/// </summary>
		private double										m_bookMarkA = -1;				// book mark A
		private double										m_bookMarkB = -1;				// book mark B
		/// <summary>
		/// Bookmarks scaled to the 0..1000 trackbar range as last computed by
		/// UpdateTrackBarPosition, -1 when hidden; comparing against these lets the marker strip
		/// repaint only when a position changes.
		/// </summary>
		private int											m_bookMarkATrackPos = -1;		// book mark A position once drawn
		private int											m_bookMarkBTrackPos = -1;		// book mark B position once drawn
		/// <summary>
		/// UpdateTrackBarPosition sets it to the media duration divided by 120, kept within 1 to 30
		/// seconds.
		/// </summary>
		private double										m_SeekSpeed = 1;				// speed for searching, will be adjusted corresponding to total time of media
		/// <summary>
		/// Set while code writes trackBarPlay.Value, so trackBarPlay_ValueChanged does not treat
		/// that write as a user drag and seek the player.
		/// </summary>
		private bool										m_bUpdatingTrackbar = false;	// Indicate current updating trackbar

		/// <summary>
		/// Both timers start disabled; UpdatePlayState turns the play timer on and off, and the
		/// MouseDown handlers turn the mouse timer on.
		/// </summary>
		public MainForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			// 注意: 此类中的代码会被请勿修改的设计器修改。
			//
			InitializeComponent();

			// initialize data
			m_audioPlayer = new AudioPlayer(this);

			m_PlayTimer = new System.Windows.Forms.Timer();
			m_PlayTimer.Enabled = false;
            		m_PlayTimer.Interval = 300;//定时周期300ms
			m_PlayTimer.Tick += new EventHandler(this.PlayTimer_Tick);

			m_MouseTimer = new System.Windows.Forms.Timer();
			m_MouseTimer.Enabled = false;
			m_MouseTimer.Interval = 100;
			m_MouseTimer.Tick += new EventHandler(this.MouseTimer_Tick);

            // Set once at construction; m_TimeStudy, not this, is what grows and gets saved.
            m_TimeStart = DateTime.Now;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.Open = new System.Windows.Forms.MenuItem();
			this.menuItemMenu = new System.Windows.Forms.MenuItem();
			this.menuItemProgress = new System.Windows.Forms.MenuItem();
			this.menuItemRegister = new System.Windows.Forms.MenuItem();
			this.labelTitle = new System.Windows.Forms.Label();
			this.trackBarPlay = new System.Windows.Forms.TrackBar();
			this.labelPosition = new System.Windows.Forms.Label();
			this.picboxTrackbar = new System.Windows.Forms.PictureBox();
			this.labelVolume = new System.Windows.Forms.Label();
			this.picboxSoundMinus = new ImageButton();
			this.picboxSoundPlus = new ImageButton();
			this.picboxForward = new ImageButton();
			this.picboxBackward = new ImageButton();
			this.picboxDeleteBookmarkB = new ImageButton();
			this.picboxDeleteBookmarkA = new ImageButton();
			this.picboxForwardBookmarkB = new ImageButton();
			this.picboxBackwardBookmarkB = new ImageButton();
			this.picboxForwardBookmarkA = new ImageButton();
			this.picboxBackwardBookmarkA = new ImageButton();
			this.picboxBookmarkB = new ImageButton();
			this.picboxBookmarkA = new ImageButton();
			this.picboxPlay = new ImageButton();
			this.picboxPause = new ImageButton();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.Open);
			this.mainMenu1.MenuItems.Add(this.menuItemMenu);
			// 
			// Open
			// 
			this.Open.Text = "Open";
			this.Open.Click += new System.EventHandler(this.Open_Click);
			// 
			// menuItemMenu
			// 
			this.menuItemMenu.MenuItems.Add(this.menuItemProgress);
            this.menuItemMenu.MenuItems.Add(this.menuItemRegister);
            this.menuItemMenu.MenuItems.Add(this.menuItemExit);
			this.menuItemMenu.Text = "Menu";
			// 
			// menuItemProgress
			// 
			this.menuItemProgress.Text = "Progress";
			this.menuItemProgress.Click += new System.EventHandler(this.menuItemProgress_Click);
			// 
			// menuItemRegister
			// 
			this.menuItemRegister.Text = "Register";
			this.menuItemRegister.Click += new System.EventHandler(this.menuItemRegister_Click);
			// 
			// labelTitle
			// 
			this.labelTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelTitle.Location = new System.Drawing.Point(0, 0);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(160, 20);
			this.labelTitle.Text = "No Media Opened";
			// 
			// trackBarPlay
			// 
			this.trackBarPlay.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.trackBarPlay.AutoSize = false;
			this.trackBarPlay.LargeChange = 50;
			this.trackBarPlay.Location = new System.Drawing.Point(0, 20);
			this.trackBarPlay.Maximum = 1000;
            this.trackBarPlay.Name = "trackBarPlay";
            this.trackBarPlay.Size = new System.Drawing.Size(240, 20);
			this.trackBarPlay.SmallChange = 10;
			this.trackBarPlay.TabIndex = 1;
			this.trackBarPlay.TickFrequency = 10;
			this.trackBarPlay.TickStyle = System.Windows.Forms.TickStyle.None;
			this.trackBarPlay.ValueChanged += new System.EventHandler(this.trackBarPlay_ValueChanged);
			// 
			// labelPosition
			// 
			this.labelPosition.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.labelPosition.Location = new System.Drawing.Point(160, 0);
			this.labelPosition.Name = "labelPosition";
			this.labelPosition.Size = new System.Drawing.Size(80, 20);
			this.labelPosition.Text = "00:00";
			this.labelPosition.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// picboxTrackbar
			// 
            this.picboxTrackbar.Location = new System.Drawing.Point(0, 40);
			this.picboxTrackbar.Name = "picboxTrackbar";
			this.picboxTrackbar.Size = new System.Drawing.Size(240, 14);
			this.picboxTrackbar.Paint += new System.Windows.Forms.PaintEventHandler(this.picboxTrackbar_Paint);
			// 
			// labelVolume
			// 
			this.labelVolume.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.labelVolume.Location = new System.Drawing.Point(108, 96);
			this.labelVolume.Name = "labelVolume";
			this.labelVolume.Size = new System.Drawing.Size(24, 24);
			// 
			// picboxSoundMinus
			// 
			this.picboxSoundMinus.Location = new System.Drawing.Point(108, 138);
			this.picboxSoundMinus.Name = "picboxSoundMinus";
			this.picboxSoundMinus.Size = new System.Drawing.Size(24, 24);
			this.picboxSoundMinus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxSoundMinus.TabIndex = 1;
			this.picboxSoundMinus.Click += new System.EventHandler(this.picboxSoundMinus_Click);
			this.picboxSoundMinus.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picboxSoundMinus_MouseDown);
			this.picboxSoundMinus.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picboxSoundMinus_MouseUp);
			// 
			// picboxSoundPlus
			// 
			this.picboxSoundPlus.Location = new System.Drawing.Point(108, 54);
			this.picboxSoundPlus.Name = "picboxSoundPlus";
			this.picboxSoundPlus.Size = new System.Drawing.Size(24, 24);
			this.picboxSoundPlus.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxSoundPlus.TabIndex = 2;
			this.picboxSoundPlus.Click += new System.EventHandler(this.picboxSoundPlus_Click);
			this.picboxSoundPlus.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picboxSoundPlus_MouseDown);
			this.picboxSoundPlus.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picboxSoundPlus_MouseUp);
			// 
			// picboxForward
			// 
			this.picboxForward.Location = new System.Drawing.Point(176, 204);
			this.picboxForward.Name = "picboxForward";
			this.picboxForward.Size = new System.Drawing.Size(64, 64);
			this.picboxForward.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxForward.TabIndex = 3;
			this.picboxForward.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picboxForward_MouseUp);
			this.picboxForward.Click += new System.EventHandler(this.picboxForward_Click);
			this.picboxForward.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picboxForward_MouseDown);
			// 
			// picboxBackward
			// 
			this.picboxBackward.Location = new System.Drawing.Point(0, 204);
			this.picboxBackward.Name = "picboxBackward";
			this.picboxBackward.Size = new System.Drawing.Size(64, 64);
			this.picboxBackward.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxBackward.TabIndex = 4;
			this.picboxBackward.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picboxBackward_MouseUp);
			this.picboxBackward.Click += new System.EventHandler(this.picboxBackward_Click);
			this.picboxBackward.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picboxBackward_MouseDown);
			// 
			// picboxDeleteBookmarkB
			// 
			this.picboxDeleteBookmarkB.Location = new System.Drawing.Point(170, 166);
			this.picboxDeleteBookmarkB.Name = "picboxDeleteBookmarkB";
			this.picboxDeleteBookmarkB.Size = new System.Drawing.Size(32, 32);
			this.picboxDeleteBookmarkB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxDeleteBookmarkB.TabIndex = 5;
			this.picboxDeleteBookmarkB.Click += new System.EventHandler(this.picboxDeleteBookmarkB_Click);
			// 
			// picboxDeleteBookmarkA
			// 
			this.picboxDeleteBookmarkA.Location = new System.Drawing.Point(38, 166);
			this.picboxDeleteBookmarkA.Name = "picboxDeleteBookmarkA";
			this.picboxDeleteBookmarkA.Size = new System.Drawing.Size(32, 32);
			this.picboxDeleteBookmarkA.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxDeleteBookmarkA.TabIndex = 6;
			this.picboxDeleteBookmarkA.Click += new System.EventHandler(this.picboxDeleteBookmarkA_Click);
			// 
			// picboxForwardBookmarkB
			// 
			this.picboxForwardBookmarkB.Location = new System.Drawing.Point(208, 166);
			this.picboxForwardBookmarkB.Name = "picboxForwardBookmarkB";
			this.picboxForwardBookmarkB.Size = new System.Drawing.Size(32, 32);
			this.picboxForwardBookmarkB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxForwardBookmarkB.TabIndex = 7;
			this.picboxForwardBookmarkB.Click += new System.EventHandler(this.picboxForwardBookmarkB_Click);
			// 
			// picboxBackwardBookmarkB
			// 
			this.picboxBackwardBookmarkB.Location = new System.Drawing.Point(132, 166);
			this.picboxBackwardBookmarkB.Name = "picboxBackwardBookmarkB";
			this.picboxBackwardBookmarkB.Size = new System.Drawing.Size(32, 32);
			this.picboxBackwardBookmarkB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxBackwardBookmarkB.TabIndex = 8;
			this.picboxBackwardBookmarkB.Click += new System.EventHandler(this.picboxBackwardBookmarkB_Click);
			// 
			// picboxForwardBookmarkA
			// 
			this.picboxForwardBookmarkA.Location = new System.Drawing.Point(76, 166);
			this.picboxForwardBookmarkA.Name = "picboxForwardBookmarkA";
			this.picboxForwardBookmarkA.Size = new System.Drawing.Size(32, 32);
			this.picboxForwardBookmarkA.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxForwardBookmarkA.TabIndex = 9;
			this.picboxForwardBookmarkA.Click += new System.EventHandler(this.picboxForwardBookmarkA_Click);
			// 
			// picboxBackwardBookmarkA
			// 
			this.picboxBackwardBookmarkA.Location = new System.Drawing.Point(0, 166);
			this.picboxBackwardBookmarkA.Name = "picboxBackwardBookmarkA";
			this.picboxBackwardBookmarkA.Size = new System.Drawing.Size(32, 32);
			this.picboxBackwardBookmarkA.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxBackwardBookmarkA.TabIndex = 10;
			this.picboxBackwardBookmarkA.Click += new System.EventHandler(this.picboxBackwardBookmarkA_Click);
			// 
			// picboxBookmarkB
			// 
			this.picboxBookmarkB.Location = new System.Drawing.Point(132, 54);
			this.picboxBookmarkB.Name = "picboxBookmarkB";
			this.picboxBookmarkB.Size = new System.Drawing.Size(108, 108);
			this.picboxBookmarkB.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxBookmarkB.TabIndex = 11;
			this.picboxBookmarkB.Click += new System.EventHandler(this.picboxBookmarkB_Click);
			// 
			// picboxBookmarkA
			// 
			this.picboxBookmarkA.Location = new System.Drawing.Point(0, 54);
			this.picboxBookmarkA.Name = "picboxBookmarkA";
			this.picboxBookmarkA.Size = new System.Drawing.Size(108, 108);
			this.picboxBookmarkA.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxBookmarkA.TabIndex = 12;
			this.picboxBookmarkA.Click += new System.EventHandler(this.picboxBookmarkA_Click);
			// 
			// picboxPlay
			// 
			this.picboxPlay.Location = new System.Drawing.Point(88, 204);
			this.picboxPlay.Name = "picboxPlay";
			this.picboxPlay.Size = new System.Drawing.Size(64, 64);
			this.picboxPlay.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxPlay.TabIndex = 15;
			this.picboxPlay.Click += new System.EventHandler(this.picboxPlay_Click);
			// 
			// picboxPause
			// 
			this.picboxPause.Location = new System.Drawing.Point(88, 204);
			this.picboxPause.Name = "picboxPause";
			this.picboxPause.Size = new System.Drawing.Size(64, 64);
			this.picboxPause.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picboxPause.TabIndex = 16;
			this.picboxPause.Visible = false;
			this.picboxPause.Click += new System.EventHandler(this.picboxPause_Click);
            // 
            // menuItemExit
            // 
            this.menuItemExit.Text = "Exit";
            this.menuItemExit.Click += new System.EventHandler(this.menuItemExit_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.labelVolume);
            this.Controls.Add(this.picboxSoundMinus);
            this.Controls.Add(this.picboxSoundPlus);
            this.Controls.Add(this.picboxForward);
            this.Controls.Add(this.picboxBackward);
            this.Controls.Add(this.picboxDeleteBookmarkB);
            this.Controls.Add(this.picboxDeleteBookmarkA);
            this.Controls.Add(this.picboxForwardBookmarkB);
            this.Controls.Add(this.picboxBackwardBookmarkB);
            this.Controls.Add(this.picboxForwardBookmarkA);
            this.Controls.Add(this.picboxBackwardBookmarkA);
            this.Controls.Add(this.picboxBookmarkB);
            this.Controls.Add(this.picboxBookmarkA);
            this.Controls.Add(this.labelPosition);
            this.Controls.Add(this.labelTitle);
            this.Controls.Add(this.picboxPlay);
            this.Controls.Add(this.picboxPause);
            this.Controls.Add(this.trackBarPlay);
            this.Controls.Add(this.picboxTrackbar);
            this.KeyPreview = true;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = true;
            this.Name = "MainForm";
            this.Text = "EvvaFen";
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainForm_KeyDown);
            this.ResumeLayout(false);
		}
		#endregion

        /// 加载用户数据
		/// <summary>
		/// Load all user data
		/// </summary>
		public bool LoadUserData(string xmlPath)
		{
			// With no user file the form falls back to no media and zero study time; bookmark A
			// keeps its field value, which is -1 at startup.
			if(!File.Exists(xmlPath))
			{
				this.m_CurFilePath = "";
				this.labelTitle.Text = "No Media Opened";
                this.m_TimeStudy = new TimeSpan(0, 0, 0, 0);     
				return false;
			}

			// FileShare.ReadWrite lets the file open even while another handle has it open for
			// writing; the stream is closed right after parsing.
			FileStream fs = new FileStream(xmlPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			XmlDocument xmlDoc = new XmlDocument();
			// With no resolver set, external DTDs and entities referenced by the file are not
			// fetched.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(fs);
			fs.Close();
			// The root must carry LastMedia, StudyTime and Bookmark, the same three attributes
			// SaveUserData writes.
			this.m_CurFilePath = xmlDoc.DocumentElement.Attributes["LastMedia"].Value;
            this.labelTitle.Text = Path.GetFileName(this.m_CurFilePath);
            string s = xmlDoc.DocumentElement.Attributes["StudyTime"].Value;//保存的学习时间
            // An empty StudyTime resets to zero; otherwise TimeSpan.Parse reads back the text
            // TimeSpan.ToString wrote, e.g. 01:02:03.3000000.
            if(s.Length>0)
			{
				 this.m_TimeStudy = TimeSpan.Parse(s);
			}
            else
            {
                this.m_TimeStudy = new TimeSpan(0, 0, 0, 0);     
            }
            string szMark = xmlDoc.DocumentElement.Attributes["Bookmark"].Value;
            // Bookmark holds the seconds of bookmark A as text; an empty value means unset, and a
            // saved -1 loads back as -1 as well.
            if(szMark.Length>0)
            {
                m_bookMarkA =Convert.ToDouble(szMark);
            }
            else
            {
                m_bookMarkA = -1;
            }

			return true;
		}

		/// <summary>
		/// Save all user data
		/// </summary>
		public bool SaveUserData(string xmlPath)
		{
			// A fresh document is built each time, so the file is fully replaced by an XML
			// declaration and one UserData root whose three attributes hold all saved state.
			XmlDocument xmlDoc = new XmlDocument();

			XmlNode xmlNode = xmlDoc.CreateNode(XmlNodeType.XmlDeclaration, "", "");
			xmlDoc.AppendChild(xmlNode);
			XmlElement xmlNodeRoot = xmlDoc.CreateElement("", "UserData", "");
			XmlAttribute xmlNodeAttr = xmlDoc.CreateAttribute("LastMedia");
			xmlNodeAttr.Value = this.m_CurFilePath;
			xmlNodeRoot.Attributes.Append(xmlNodeAttr);
            xmlNodeAttr = xmlDoc.CreateAttribute("StudyTime");//学习时间
            xmlNodeAttr.Value = m_TimeStudy.ToString();
            xmlNodeRoot.Attributes.Append(xmlNodeAttr);
            xmlNodeAttr = xmlDoc.CreateAttribute("Bookmark");
            xmlNodeAttr.Value = m_bookMarkA.ToString();
            xmlNodeRoot.Attributes.Append(xmlNodeAttr);
            xmlDoc.AppendChild(xmlNodeRoot);
            
			// A save failure, such as a missing User folder, is shown in a message box and returns
			// false instead of throwing.
			try
			{
				xmlDoc.Save(xmlPath);
			}
			catch(Exception err)
			{
				MessageBox.Show("Failed to save user file " + xmlPath + " error:" + err.Message, "EvvaFen");
				return false;
			}

			return true;
		}

		/// <summary>
		/// The program folder is resolved first because the images, the user data and the later
		/// save in MainForm_Closing all build their paths from m_CurDir.
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
            //运行启动目录
            m_CurDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location); 
			// load all button images
			try
			{
                // All images load inside one try block, so the first missing or unreadable file
                // skips the rest; the form still opens with those buttons blank.
                picboxBookmarkA.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "bookmarkA.gif"));
                picboxBookmarkB.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "bookmarkB.gif"));
                picboxBackwardBookmarkA.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "backwardA.gif"));
                picboxForwardBookmarkA.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "forwardA.gif"));
                picboxForwardBookmarkB.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "forwardB.gif"));
                picboxBackwardBookmarkB.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "backwardB.gif"));
                picboxDeleteBookmarkA.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "DeleteA.gif"));
                picboxDeleteBookmarkB.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "DeleteB.gif"));
                picboxPlay.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "play.gif"));
                picboxBackward.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "rewind.gif"));
                picboxForward.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "fastforward.gif"));
                picboxPause.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "stop.gif"));
                picboxSoundPlus.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "sound_plus.gif"));
                picboxSoundMinus.Image = new Bitmap(System.IO.Path.Combine(m_CurDir, "Res", "sound_minus.gif"));
			}
			catch(Exception err)
			{
				MessageBox.Show("Failed to load images for buttons! err:" + err.ToString(), "EvvaFen");
			}

			// Shows the player's starting volume; VolumeAdjust keeps this label in step
			// afterwards.
			this.labelVolume.Text = this.m_audioPlayer.m_Player.settings.volume.ToString();
			this.LoadUserData(System.IO.Path.Combine(m_CurDir, "User\\User.xml"));
		}

        /// <summary>
        /// Returns true for a registered copy. Otherwise it returns false, blocking the caller's
        /// action, once GetEvaluateDays is below 1. While days remain it draws r in 0..29, shows
        /// the register window when r &lt; 30 - days, and still returns true. Example: with 20 days
        /// left the window opens for r in 0..9, a one-in-three chance; with 30 or more days it
        /// never opens.
        /// </summary>
        private bool CheckRegistration()
		{
			bool bRet = LicenseMgr.IsRegistered();
			if(bRet == false)
			{
				int iDays = LicenseMgr.GetEvaluateDays();
				if(iDays < 1)
				{
					return false;
				}
				Random r = new Random();
				int i = r.Next(30);
				if(i < (30- iDays))
				{
					// invalidate and pop up register window
					RegisterForm frmReg = new RegisterForm();
					frmReg.Show();
				}				
			}
			return true;
		}        
		/// <summary>
		/// Stops active playback, then writes user data to the path MainForm_Load read from, so a
		/// later start resumes the same media, study time and bookmark A.
		/// </summary>
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if(m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsPlaying)
			{
				m_audioPlayer.Stop();
			}			
			this.SaveUserData(System.IO.Path.Combine(m_CurDir, "User\\User.xml"));
        }
		/// <summary>
		/// Runs only while UpdatePlayState keeps the play timer enabled during playback, so study
		/// time grows by one 300 ms interval per tick spent playing.
		/// </summary>
		public void PlayTimer_Tick(object sender, EventArgs eArgs)
		{
		    //更新播放-时间
            TimeSpan ts = new TimeSpan(0,0,0,0,m_PlayTimer.Interval);//间隔时间
            m_TimeStudy+=ts;
			this.UpdateTrackBarPosition();
            
			// The A-B loop needs both bookmarks above zero, both inside the media and A before B;
			// any failed check leaves playback alone. A bookmark at exactly 0 s does not qualify.
			if(m_bookMarkA <= 0)
			{
				return;
			}
			if(m_bookMarkB <= 0)
			{
				return;
			}
			if(m_bookMarkA >= m_audioPlayer.m_Player.currentMedia.duration)
			{
				return;
			}
			if(m_bookMarkB >= m_audioPlayer.m_Player.currentMedia.duration)
			{
				return;
			}
			if(m_bookMarkB <= m_bookMarkA)
			{
				return;
			}
			// Example: with A = 12.0 and B = 20.0, a tick that reads 20.1 s jumps back to 12.0.
			// Because ticks come 300 ms apart, playback can run up to about that far past B before
			// the jump.
			if(m_audioPlayer.m_Player.controls.currentPosition >= m_bookMarkB)
			{
				m_audioPlayer.m_Player.controls.currentPosition = m_bookMarkA;
			}
		}

		/// <summary>
		/// Nothing happens for the first 9 ticks (900 ms). From tick 10 on, each tick acts for
		/// whichever flag the last MouseDown set, and volume moves by 5 per 100 ms.
		/// </summary>
		public void MouseTimer_Tick(object sender, EventArgs eArgs)
		{
			this.m_MouseTimerElapse++;
            
			if( (this.m_MouseTimerElapse * this.m_MouseTimer.Interval) < 1000 )
			{
				return;
			}
			// The seek step is (elapse % 10) times m_SeekSpeed, so it cycles through 0 to 9 steps:
			// with m_SeekSpeed 5, tick 13 moves 15 s and tick 20 moves 0.
			if(this.m_bBackward == true)
			{
				// pressed backward button for seconds
				m_audioPlayer.RewindFastForward(-(m_MouseTimerElapse % 10) * this.m_SeekSpeed);
			}
			else if(this.m_bForward == true)
			{
				// pressed forward button for seconds
				m_audioPlayer.RewindFastForward((m_MouseTimerElapse % 10) * this.m_SeekSpeed);
			}
			else if(this.m_bVolumePlus == true)
			{
				// pressed voulme plus button for seconds
				this.VolumeAdjust(5);
			}
			else if(this.m_bVolumeMinus == true)
			{
				// pressed voulme minus button for seconds
				this.VolumeAdjust(-5);
			}
		}

		/// <summary>
		/// Swaps the Play and Pause images, which share one spot, and starts or stops the play
		/// timer with playback. On stop it refreshes the trackbar once, since no further ticks will
		/// do it.
		/// </summary>
		public void UpdatePlayState(bool bPlaying)
		{
            this.m_PlayTimer.Enabled = bPlaying;
            if(bPlaying)
            {
                this.picboxPlay.Visible = false;
                this.picboxPause.Visible = true;
            }
            else
            {
                this.picboxPlay.Visible = true;
                this.picboxPause.Visible = false;
                this.UpdateTrackBarPosition();
            }
		}

        /// <summary>
        /// Maps player state onto the trackbar, the time label and the cached bookmark marker
        /// positions. Any exception while reading the player is swallowed, leaving the display as
        /// it was.
        /// </summary>
        public void UpdateTrackBarPosition()
        {
            try
            {
                // When stopped, the bar resets to 0 and the label to 00:00, with the guard flag
                // set so the reset does not seek.
                if (this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsStopped)
                {
                    m_bUpdatingTrackbar = true;
                    this.trackBarPlay.Value = 0;
                    m_bUpdatingTrackbar = false;

                    this.labelPosition.Text = "00:00";
                }
                else
                {
                    int iCurSecMilli = Convert.ToInt32(this.m_audioPlayer.m_Player.controls.currentPosition * 1000);
                    int iDurSecMilli = Convert.ToInt32(this.m_audioPlayer.m_Player.currentMedia.duration * 1000);
                    // A zero duration skips every update below, which also keeps the divisions
                    // below from dividing by zero.
                    if (iDurSecMilli > 0)
                    {
                        // Example: a 600 s file gives 5 s per seek step, a 60 s file gives 0.5,
                        // raised to 1, and a two-hour file gives 60, capped at 30.
                        m_SeekSpeed = this.m_audioPlayer.m_Player.currentMedia.duration / 120;
                        if (m_SeekSpeed < 1)
                        {
                            m_SeekSpeed = 1;
                        }
                        else if (m_SeekSpeed > 30)
                        {
                            m_SeekSpeed = 30;
                        }
                        m_bUpdatingTrackbar = true;
                        // Scales the position to the 0..1000 trackbar range, using milliseconds so
                        // short files keep resolution. Example: 30 s into a 120 s file gives
                        // 30000*1000/120000 = 250. The multiply runs in long, so positions past
                        // about 2147 seconds do not overflow.
                        this.trackBarPlay.Value = (int)((long)iCurSecMilli * this.trackBarPlay.Maximum / iDurSecMilli);
                        m_bUpdatingTrackbar = false;

                        this.labelPosition.Text = this.m_audioPlayer.m_Player.controls.currentPositionString;

                        int iDrawABookmarkPos = -1;
                        int iDrawBBookmarkPos = -1;
                        // A bookmark outside 0..duration keeps the default -1, which hides its
                        // marker.
                        if (m_bookMarkA >= 0 && m_bookMarkA <= this.m_audioPlayer.m_Player.currentMedia.duration)
                        {
                            iCurSecMilli = Convert.ToInt32(m_bookMarkA * 1000);
                            iDrawABookmarkPos = (int)((long)iCurSecMilli * this.trackBarPlay.Maximum / iDurSecMilli);
                        }
                        if (m_bookMarkB >= 0 && m_bookMarkB <= this.m_audioPlayer.m_Player.currentMedia.duration)
                        {
                            iCurSecMilli = Convert.ToInt32(m_bookMarkB * 1000);
                            iDrawBBookmarkPos = (int)((long)iCurSecMilli * this.trackBarPlay.Maximum / iDurSecMilli);
                        }
                        bool bRedraw = false;
                        // The strip is invalidated only when a marker moved, so it is not
                        // repainted on every 300 ms tick.
                        if (iDrawABookmarkPos != m_bookMarkATrackPos)
                        {
                            m_bookMarkATrackPos = iDrawABookmarkPos;
                            bRedraw = true;
                        }
                        if (iDrawBBookmarkPos != m_bookMarkBTrackPos)
                        {
                            m_bookMarkBTrackPos = iDrawBBookmarkPos;
                            bRedraw = true;
                        }
                        if (bRedraw == true)
                        {
                            this.picboxTrackbar.Invalidate();
                        }
                    }
                }
            }
            catch (Exception err)
            {
            }
        }

		/// <summary>
		/// Seeks when the user moves the trackbar. Example: value 250 on a 200 s media seeks to
		/// 200*250/1000 = 50 s. A stopped player or zero duration leaves the position alone, and
		/// player errors are swallowed.
		/// </summary>
		private void trackBarPlay_ValueChanged(object sender, System.EventArgs e)
		{
			if(this.m_bUpdatingTrackbar)
			{
				return;
			}

			try
			{
				if(this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsStopped)
				{
					return;
				}

				double iTotalPlayTime = this.m_audioPlayer.m_Player.currentMedia.duration;
				if(iTotalPlayTime > 0)
				{
					this.m_audioPlayer.m_Player.controls.currentPosition = iTotalPlayTime * this.trackBarPlay.Value / this.trackBarPlay.Maximum;
				}
			}
			catch(Exception err)
			{
			}
		}

		/// <summary>
		/// show message sample for the returned value of BrowseFileForm
		/// </summary>
		private void BrowseFileForm_NotifyParent(object sender, System.EventArgs e)
		{
			// Takes the chosen path from sender.ToString(); an empty or nonexistent path is
			// ignored, otherwise it becomes the current file and starts playing.
			try
			{
				string szFile = sender.ToString();
				if(szFile != String.Empty && File.Exists(szFile) == true)
				{
					this.m_CurFilePath = szFile;
                    this.labelTitle.Text = System.IO.Path.GetFileName(szFile);
					this.m_audioPlayer.Play(szFile);
				}

			}
			catch(Exception err)
			{
				MessageBox.Show("Failed to load file! err:" + err.ToString(), "Browse File");
			}
		}

		/// <summary>
		/// Show is modeless, so this returns at once and the chosen file arrives later through
		/// NotifyParent.
		/// </summary>
		private void Open_Click(object sender, EventArgs e)
		{
			BrowseFileForm newDialog = new BrowseFileForm(this.m_CurFilePath);
			newDialog.NotifyParent += new EventHandler(this.BrowseFileForm_NotifyParent);
			newDialog.Show();
		}

		private void menuItemProgress_Click(object sender, System.EventArgs e)
		{
			ProcessForm newDialog = new ProcessForm(this);
			newDialog.Show();
		}

		private void menuItemRegister_Click(object sender, EventArgs e)
		{
			RegisterForm newDialog = new RegisterForm();
			newDialog.Show();
		}

		/// <summary>
		/// Closing the form first runs MainForm_Closing and its save; Application.Exit then ends
		/// the application.
		/// </summary>
		private void menuItemExit_Click(object sender, System.EventArgs e)
		{
			this.Close();
            System.Windows.Forms.Application.Exit();
		}

		/// <summary>
		/// The first press stores the current position as A and later presses jump back to it. The
		/// press is ignored when stopped, with no media, or when the current file path no longer
		/// exists.
		/// </summary>
		private void picboxBookmarkA_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			if(this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsStopped)
			{
				return;
			}
			if(this.m_audioPlayer.m_Player.currentMedia == null)
			{
				return;
			}			
			if(File.Exists(this.m_CurFilePath) == false)
			{
				return;
			}

			if(this.m_bookMarkA < 0)
			{
				this.m_bookMarkA = this.m_audioPlayer.m_Player.controls.currentPosition;
			}
			else
			{
				this.m_audioPlayer.m_Player.controls.currentPosition = this.m_bookMarkA;
			}
			// Refreshes at once so the A marker appears without waiting for the next play tick.
			this.UpdateTrackBarPosition();
		}

		/// <summary>
		/// Works like bookmark A, except that jumping to an existing B also pauses playback.
		/// </summary>
		private void picboxBookmarkB_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}
			if(this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsStopped)
			{
				return;
			}
			if(this.m_audioPlayer.m_Player.currentMedia == null)
			{
				return;
			}			
			if(File.Exists(this.m_CurFilePath) == false)
			{
				return;
			}

			if(this.m_bookMarkB < 0)
			{
				this.m_bookMarkB = this.m_audioPlayer.m_Player.controls.currentPosition;
			}
			else
			{
				this.m_audioPlayer.m_Player.controls.currentPosition = this.m_bookMarkB;
				// auto pause when jump to bookmarkB
				this.m_audioPlayer.TogglePause(true); 
			}
			this.UpdateTrackBarPosition();
		}

		/// <summary>
		/// Setting -1 marks A unset, and the refresh turns its track position to -1 and repaints
		/// the strip without the marker. While stopped the refresh skips markers, and the paint
		/// handler draws none anyway.
		/// </summary>
		private void picboxDeleteBookmarkA_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}
			m_bookMarkA = -1;
			this.UpdateTrackBarPosition();
		}

		private void picboxDeleteBookmarkB_Click(object sender, System.EventArgs e)
		{			
			if(CheckRegistration()==false)
			{
				return;
			}			
			m_bookMarkB = -1;
			this.UpdateTrackBarPosition();
		}

		/// <summary>
		/// Moves bookmark A one second earlier, clamped to 0..duration, only when A is set and
		/// inside the media. Example: A = 0.4 becomes -0.6 and is clamped to 0. The marker moves on
		/// the next UpdateTrackBarPosition call.
		/// </summary>
		private void picboxBackwardBookmarkA_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			if(this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsStopped)
			{
				return;
			}
			if(this.m_bookMarkA < 0)
			{
				return;
			}
			if(this.m_audioPlayer.m_Player.currentMedia == null)
			{
				return;
			}			
			if(this.m_bookMarkA > this.m_audioPlayer.m_Player.currentMedia.duration)
			{
				return;
			}
			if(File.Exists(this.m_CurFilePath) == false)
			{
				return;
			}

			this.m_bookMarkA--;
			if(this.m_bookMarkA < 0)
			{
				this.m_bookMarkA = 0;
			}
			if(this.m_bookMarkA > this.m_audioPlayer.m_Player.currentMedia.duration)
			{
				this.m_bookMarkA = this.m_audioPlayer.m_Player.currentMedia.duration;
			}
		}

		/// <summary>
		/// Moves A one second later; for example, A = duration - 0.5 becomes duration + 0.5 and is
		/// clamped to duration.
		/// </summary>
		private void picboxForwardBookmarkA_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			if(this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsStopped)
			{
				return;
			}
			if(this.m_bookMarkA < 0)
			{
				return;
			}
			if(this.m_audioPlayer.m_Player.currentMedia == null)
			{
				return;
			}			
			if(this.m_bookMarkA > this.m_audioPlayer.m_Player.currentMedia.duration)
			{
				return;
			}
			if(File.Exists(this.m_CurFilePath) == false)
			{
				return;
			}

			this.m_bookMarkA++;
			if(this.m_bookMarkA < 0)
			{
				this.m_bookMarkA = 0;
			}
			if(this.m_bookMarkA > this.m_audioPlayer.m_Player.currentMedia.duration)
			{
				this.m_bookMarkA = this.m_audioPlayer.m_Player.currentMedia.duration;
			}
		}

		/// <summary>
		/// Moves bookmark B earlier by m_SeekSpeed seconds rather than one, so on a 600 s media
		/// each press shifts B by 5 s; the result is clamped to 0..duration.
		/// </summary>
		private void picboxBackwardBookmarkB_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			if(this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsStopped)
			{
				return;
			}
			if(this.m_bookMarkB < 0)
			{
				return;
			}
			if(this.m_audioPlayer.m_Player.currentMedia == null)
			{
				return;
			}			
			if(this.m_bookMarkB > this.m_audioPlayer.m_Player.currentMedia.duration)
			{
				return;
			}
			if(File.Exists(this.m_CurFilePath) == false)
			{
				return;
			}

			this.m_bookMarkB -= this.m_SeekSpeed;
			if(this.m_bookMarkB < 0)
			{
				this.m_bookMarkB = 0;
			}
			if(this.m_bookMarkB > this.m_audioPlayer.m_Player.currentMedia.duration)
			{
				this.m_bookMarkB = this.m_audioPlayer.m_Player.currentMedia.duration;
			}
		}

		/// <summary>
		/// Moves B later by m_SeekSpeed seconds, clamped to the media duration.
		/// </summary>
		private void picboxForwardBookmarkB_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			if(this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsStopped)
			{
				return;
			}
			if(this.m_bookMarkB < 0)
			{
				return;
			}
			if(this.m_audioPlayer.m_Player.currentMedia == null)
			{
				return;
			}			
			if(this.m_bookMarkB > this.m_audioPlayer.m_Player.currentMedia.duration)
			{
				return;
			}
			if(File.Exists(this.m_CurFilePath) == false)
			{
				return;
			}

			this.m_bookMarkB += this.m_SeekSpeed;
			if(this.m_bookMarkB < 0)
			{
				this.m_bookMarkB = 0;
			}
			if(this.m_bookMarkB > this.m_audioPlayer.m_Player.currentMedia.duration)
			{
				this.m_bookMarkB = this.m_audioPlayer.m_Player.currentMedia.duration;
			}
		}

		/// <summary>
		/// Resumes a paused player. Otherwise it plays m_CurFilePath, reports a missing file, or
		/// opens the browser when no path is stored.
		/// </summary>
		private void picboxPlay_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			if(this.m_audioPlayer.m_Player.playState == WMPLib.WMPPlayState.wmppsPaused)
			{
				// continue to play
				this.m_audioPlayer.TogglePause(false);
				return;
			}

			// play a new media
			try
			{
				if(this.m_CurFilePath != String.Empty)
				{
					if(File.Exists(this.m_CurFilePath))
					{
                        this.labelTitle.Text = System.IO.Path.GetFileName(this.m_CurFilePath);
						this.m_audioPlayer.Play(this.m_CurFilePath);
					}
					else
					{
						MessageBox.Show("File not exist! path:" + this.m_CurFilePath, "EvvaFen");
					}
				}
				else
				{
					BrowseFileForm newDialog = new BrowseFileForm(this.m_CurFilePath);
					newDialog.NotifyParent += new EventHandler(this.BrowseFileForm_NotifyParent);
					newDialog.Show();
				}
			}
			catch(Exception err)
			{
				MessageBox.Show("Failed to load file! err:" + err.ToString(), "EvvaFen");
			}
		}

		/// <summary>
		/// Passes true to TogglePause; picboxPlay_Click makes the same call with false to resume.
		/// </summary>
		private void picboxPause_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			this.m_audioPlayer.TogglePause(true);
		}

		/// <summary>
		/// A single click seeks one m_SeekSpeed step; holding the button also lets MouseTimer_Tick
		/// run longer seeks.
		/// </summary>
		private void picboxBackward_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			this.m_audioPlayer.RewindFastForward(-this.m_SeekSpeed);
		}

		private void picboxForward_Click(object sender, System.EventArgs e)
		{
			if(CheckRegistration()==false)
			{
				return;
			}			
			this.m_audioPlayer.RewindFastForward(this.m_SeekSpeed);
		}

		/// <summary>
		/// Each MouseDown clears the other three flags so only one repeat action is live, then
		/// restarts the count at 0.
		/// </summary>
		private void picboxBackward_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_bForward = false;
			this.m_bVolumePlus = false;
			this.m_bVolumeMinus = false;
			this.m_bBackward = true;
			this.m_MouseTimer.Enabled = true;
			this.m_MouseTimerElapse = 0;
		}

		/// <summary>
		/// Every MouseUp clears all four flags and stops the timer, ending any repeat no matter
		/// which button started it.
		/// </summary>
		private void picboxBackward_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_bForward = false;
			this.m_bVolumePlus = false;
			this.m_bVolumeMinus = false;
			this.m_bBackward = false;
			this.m_MouseTimer.Enabled = false;
			this.m_MouseTimerElapse = 0;
		}

		private void picboxForward_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_bBackward = false;
			this.m_bVolumePlus = false;
			this.m_bVolumeMinus = false;
			this.m_bForward = true;
			this.m_MouseTimer.Enabled = true;
			this.m_MouseTimerElapse = 0;
		}

		private void picboxForward_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_bBackward = false;
			this.m_bVolumePlus = false;
			this.m_bVolumeMinus = false;
			this.m_bForward = false;
			this.m_MouseTimer.Enabled = false;
			this.m_MouseTimerElapse = 0;
		}

		private void picboxSoundPlus_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_bBackward = false;
			this.m_bForward = false;
			this.m_bVolumeMinus = false;
			this.m_bVolumePlus = true;
			this.m_MouseTimer.Enabled = true;
			this.m_MouseTimerElapse = 0;
		}

		private void picboxSoundPlus_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_bBackward = false;
			this.m_bForward = false;
			this.m_bVolumeMinus = false;
			this.m_bVolumePlus = false;
			this.m_MouseTimer.Enabled = false;
			this.m_MouseTimerElapse = 0;
		}

		private void picboxSoundMinus_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_bBackward = false;
			this.m_bForward = false;
			this.m_bVolumePlus = false;
			this.m_bVolumeMinus = true;
			this.m_MouseTimer.Enabled = true;
			this.m_MouseTimerElapse = 0;
		}

		private void picboxSoundMinus_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.m_bBackward = false;
			this.m_bForward = false;
			this.m_bVolumePlus = false;
			this.m_bVolumeMinus = false;
			this.m_MouseTimer.Enabled = false;
			this.m_MouseTimerElapse = 0;
		}

		/// <summary>
		/// Clamps the new volume to 0..100 before assigning it; for example, 98 + 5 gives 100. The
		/// label is then read back from the player.
		/// </summary>
		private void VolumeAdjust(int delta)
		{
			try
			{
				int lastVolume = this.m_audioPlayer.m_Player.settings.volume;
				int newVolume = lastVolume + delta;
				
				if(newVolume > 100)
				{
					newVolume = 100;
				}
				else if(newVolume < 0)
				{
					newVolume = 0;
				}
				this.m_audioPlayer.m_Player.settings.volume = newVolume;
				this.labelVolume.Text = this.m_audioPlayer.m_Player.settings.volume.ToString();
			}
			catch(Exception err)
			{
				MessageBox.Show("Failed to acess volume! err:" + err.ToString(), "VolumeAdjust");
			}
		}

		/// <summary>
		/// A single click raises volume by 3; the minus button's click lowers it by 1.
		/// </summary>
		private void picboxSoundPlus_Click(object sender, System.EventArgs e)
		{
			this.VolumeAdjust(3);
		}

		private void picboxSoundMinus_Click(object sender, System.EventArgs e)
		{
			this.VolumeAdjust(-1);
		}

		/// <summary>
		/// Draws the letters A and B above the trackbar at the cached marker positions. Nothing is
		/// drawn when there is no media, the file is missing, or playback is stopped.
		/// </summary>
		private void picboxTrackbar_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				if(this.m_audioPlayer.m_Player.currentMedia == null)
				{
					return;
				}

				if(File.Exists(this.m_CurFilePath) == false)
				{
					return;
				}

				if(this.m_audioPlayer.m_Player.playState != WMPLib.WMPPlayState.wmppsStopped)
				{
					Font drawFont = new Font("Arial", 8, FontStyle.Regular);
					Brush drawBrush = new SolidBrush(Color.BlueViolet);

					Rectangle rcDraw = this.picboxTrackbar.ClientRectangle;
					int iLeftMargin = 10;
					if(m_bookMarkATrackPos >= 0 && m_bookMarkATrackPos <= this.trackBarPlay.Maximum)
					{
						// Maps 0..1000 onto the strip inset by 10 px on each side: width 240
						// leaves 220, so position 250 lands at x = 10 + 220*250/1000 = 65.
						rcDraw.X = iLeftMargin + ( (rcDraw.Width - iLeftMargin * 2 ) * this.m_bookMarkATrackPos / this.trackBarPlay.Maximum);
						e.Graphics.DrawString("A", drawFont, drawBrush, rcDraw);
					}
					if(m_bookMarkBTrackPos >= 0 && m_bookMarkBTrackPos <= this.trackBarPlay.Maximum)
					{
						rcDraw.X = iLeftMargin + ( (rcDraw.Width - iLeftMargin * 2 ) * this.m_bookMarkBTrackPos / this.trackBarPlay.Maximum);
						e.Graphics.DrawString("B", drawFont, drawBrush, rcDraw);
					}
					drawFont.Dispose();
					drawBrush.Dispose();
				}
			}
			catch(Exception err)
			{
			}
		}

		/// <summary>
		/// KeyPreview routes every key here before the focused control; this handler takes no
		/// action.
		/// </summary>
		private void MainForm_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		}
	}
}

/*
 * Lets the user pick a media file from a folder tree rooted at "\", and raises NotifyParent with
 * the chosen path when OK is pressed. On opening, the path passed to the constructor is already
 * expanded and selected. Load splits that path into names, and DisplayChildNodes descends through
 * the matching folders, filling only the levels on the path. Every other folder gets an empty-text
 * seed child so it shows an expander, and BeforeExpand replaces the seed with the real listing on
 * demand. Files are listed in batches of s_maxFiles, with a "more files" node that loads the next
 * batch when expanded. Node kinds are told apart only by their ImageIndex.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Collections;

using System.Drawing;

namespace EvvaFen
{
    public class BrowseFileForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// These values index imageList1 in the order its images are added in InitializeComponent.
        /// BeforeExpand uses them to tell folders, files and the "more files" node apart, so the
        /// image order and these constants must change together.
        /// </summary>
        private const int s_iconOpen = 0;
        private const int s_iconClose = 1;
        private const int s_iconFile = 2;
        private const int s_moreFile = 3;
        /// <summary>
        /// Number of media files shown per batch under one folder before a "more files" node is
        /// added.
        /// </summary>
        private const int s_maxFiles = 50;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseFileForm));
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.imageList1 = new System.Windows.Forms.ImageList();
            this.textBoxPath = new System.Windows.Forms.TextBox();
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
            // treeView1            
            // 
            this.treeView1.ImageIndex = 0;
            this.treeView1.ImageList = this.imageList1;
            this.treeView1.Location = new System.Drawing.Point(3, 3);
            this.treeView1.Name = "treeView1";
            this.treeView1.SelectedImageIndex = 0;
            this.treeView1.Size = new System.Drawing.Size(234, 202);
            this.treeView1.TabIndex = 0;
            this.treeView1.BeforeExpand += new System.Windows.Forms.TreeViewCancelEventHandler(this.treeView1_BeforeExpand);
            this.treeView1.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.treeView1_AfterSelect);
            // 
            // imageList1
            // 
            // Open Folder
            this.imageList1.Images.Clear();
            this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource")));   
            // Closed Folder
            this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource1")));   
            // File
            this.imageList1.Images.Add((System.Drawing.Image)(resources.GetObject("resource2")));
            // More File
            this.imageList1.Images.Add((System.Drawing.Icon)(resources.GetObject("resource3")));   
            // 
            // textBoxPath
            // 
            this.textBoxPath.Location = new System.Drawing.Point(3, 211);
            this.textBoxPath.Name = "textBoxPath";
            this.textBoxPath.ReadOnly = true;
            this.textBoxPath.Size = new System.Drawing.Size(234, 21);
            this.textBoxPath.TabIndex = 1;
            // 
            // BrowseFileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.textBoxPath);
            this.Controls.Add(this.treeView1);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "BrowseFileForm";
            this.Text = "BrowseFileForm";
            this.Load += new System.EventHandler(this.BrowseFileForm_Load);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.TreeView treeView1;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.TextBox textBoxPath;

        /// <summary>
        /// Raised by OK, with the selected path as the sender argument and EventArgs.Empty as the
        /// arguments.
        /// </summary>
        public event EventHandler NotifyParent;

        /// <summary>
        /// Starts as the constructor path and follows every selection made after loading; this is
        /// the value sent through NotifyParent.
        /// </summary>
        private string m_pathName;
        /// <summary>
        /// True while Load builds the tree, so BeforeExpand and AfterSelect ignore the events fired
        /// by adding and selecting nodes.
        /// </summary>
        private bool m_bLoading = true;
        public BrowseFileForm(string path)
        {
            InitializeComponent();
                        
            m_pathName = path;
            textBoxPath.Text = m_pathName;
        }
           
        /// <summary>
        /// Removes the first character when the string starts with a backslash and is longer
        /// than one, so "\\Storage" (the root's "\" and the separator) becomes the absolute
        /// "\Storage". The root's own "\" passes unchanged.
        /// </summary>
        public string stripExtraSlash(string str)
        {
            string retString = string.Empty;
            if ((str.Length > 1) && str.StartsWith("\\"))
            {
                retString = str.Substring(1, str.Length - 1);
            }
            else
            {
                retString = str;
            }

            return retString;
        }

        /// <summary>
        /// Adds the non-system, non-hidden folders and media files of parentNode's directory as its
        /// children, and returns the node to select, or null. dirNames holds the path names still
        /// to match and is shared with every recursive call, shrinking by one name per level. The
        /// deepest match is returned: a file whose name is the last one left, otherwise the last
        /// folder found. maxFiles is the listed-file count after which a "more files" node ends the
        /// listing. Errors reading folders are shown in a message box, and the files are still
        /// listed.
        /// </summary>
        private TreeNode DisplayChildNodes(TreeNode parentNode, ArrayList dirNames,
            int minFiles, int maxFiles, bool bClearChild)
        {
            TreeNode retNode = null;

            if (bClearChild)
            {
                parentNode.Nodes.Clear();
            }

            DirectoryInfo dir = new DirectoryInfo(stripExtraSlash(parentNode.FullPath));
            try
            {
                // Parse the directory information
                foreach (DirectoryInfo d in dir.GetDirectories())
                {
                    // A later batch of files is added after the folders that the first one listed.
                    if (minFiles > 0)
                    {
                        break;
                    }

                    bool bSystem = (d.Attributes & FileAttributes.System) == FileAttributes.System;
                    if (bSystem)
                    {                        
                        continue;
                    }

                    bool bHidden = (d.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
                    if (bHidden)
                    {                        
                        continue;
                    }
                   
                    // Create TreeView node for this directory
                    TreeNode node = new TreeNode();
                    node.Text = d.Name;
                    node.ImageIndex = s_iconClose;
                    node.SelectedImageIndex = s_iconOpen;

                    // Add this TreeView node to parent node
                    parentNode.Nodes.Add(node);

                    // Check if we need to expand it
                    if ((dirNames != null) && (dirNames.Count > 0)
                        && String.Compare((string)dirNames[0], d.Name, true) == 0)
                    {
                        // The matched name is removed before recursing, so the child level
                        // compares against the next name. If nothing deeper matches, this folder
                        // becomes the node to select.
                        dirNames.RemoveAt(0);
                        TreeNode tn = DisplayChildNodes(node, dirNames, 0, maxFiles, false);
                        if (tn != null)
                            retNode = tn;
                        else
                            retNode = node;
                    }
                    else
                    {
                        // Expand one level at the time to improve performance,
                        // Add a seed node so that we can expand it again
                        node.Nodes.Add("");
                    }
                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Browse File");
            }

            // Parse the file information
            try
            {
                int iNumFiles = 0;
                foreach (FileInfo f in dir.GetFiles())
                {
                    bool bSystem = (f.Attributes & FileAttributes.System) == FileAttributes.System;
                    if (bSystem)
                    {
                        continue;
                    }

                    bool bHidden = (f.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden;
                    if (bHidden)
                    {
                        continue;
                    }

                    // Only these extensions are listed, and the comparison is case-sensitive, so a
                    // file ending in ".MP3" is skipped.
                    if (f.Extension != ".mp3" &&
                        f.Extension != ".wma" &&
						f.Extension != ".asf" &&
						f.Extension != ".avi" &&
                        f.Extension != ".wav")
                    {
                        continue;
                    }

                    // iNumFiles counts only media files that passed the filters above, so minFiles
                    // and maxFiles are measured in listed files. With minFiles 50 and maxFiles
                    // 100, files 1 to 50 are skipped, 51 to 100 are added, and the 101st adds the
                    // "more files" node and stops.
                    ++iNumFiles;
                    if (iNumFiles <= minFiles)
                    {
                        continue;
                    }

                    if (iNumFiles > maxFiles)
                    {
                        TreeNode moreFiles = new TreeNode();
                        moreFiles.Text = String.Format("{0} more files", dir.GetFiles().Length - maxFiles);
                        moreFiles.ImageIndex = s_moreFile;
                        moreFiles.SelectedImageIndex = s_moreFile;
                        parentNode.Nodes.Add(moreFiles);
                        // The seed child gives this node an expander, so expanding it reaches the
                        // s_moreFile branch of BeforeExpand.
                        moreFiles.Nodes.Add("");
                        break;
                    }


                    // Create TreeView node for this file and add it to parent node
                    TreeNode node = new TreeNode();
                    node.Text = f.Name;
                    node.ImageIndex = s_iconFile;
                    node.SelectedImageIndex = s_iconFile;
                    parentNode.Nodes.Add(node);

                    // Check if it is the last element of dirNames List, meaning that
                    // this is the fiilename we were looking for. Return the node so it can be selected
                    if (dirNames != null && dirNames.Count == 1 &&
                        String.Compare((string)dirNames[0], f.Name, true) == 0)
                    {
                        retNode = node;
                    }


                }
            }
            catch (Exception exc)
            {
                MessageBox.Show(exc.Message, "Browse File");
            }
            return retNode;
        }

        private void BrowseFileForm_Load(object sender, EventArgs e)
        {
            m_bLoading = true;

            treeView1.BeginUpdate();

            // Add the root and display child nodes
            TreeNode root = new TreeNode();
            root.ImageIndex = s_iconClose;
            root.SelectedImageIndex = s_iconOpen;            
            root.Text = "\\";

            treeView1.Nodes.Add(root);

            // split dir name
            ArrayList dirNames = new ArrayList();
            // Both separators are accepted and empty parts are dropped, so "\Storage\Music\" and
            // "/Storage/Music" both give the names Storage and Music. An empty path lists only the
            // root's first level.
            if (m_pathName != "")
            {
                char[] separator = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
                string[] splitted = m_pathName.Split(separator);
                for (int i = 0; i < splitted.Length; ++i)
                {
                    if (splitted[i] != "")
                    {
                        dirNames.Add(splitted[i]);
                    }
                }
            }
                        
            TreeNode tn = DisplayChildNodes(root, dirNames, 0, s_maxFiles, false);
            // Selecting here while m_bLoading is true skips AfterSelect, so m_pathName keeps the
            // constructor path. A node with empty text is a seed and is never selected.
            if (tn != null && tn.Text != "")
            {
                treeView1.SelectedNode = tn;
            }

            treeView1.EndUpdate();

            m_bLoading = false;
        }

        /// <summary>
        /// Fills a folder's children the first time it is expanded, or appends the next batch when
        /// the "more files" node is expanded. File nodes and folders that are already filled are
        /// left as they are.
        /// </summary>
        private void treeView1_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            if (m_bLoading)
            {
                return;
            }

            if (e == null || e.Node == null)
            {
                return;
            }

            // Only directories can be expanded
            if (e.Node.ImageIndex == s_iconFile)
            {
                return;
            }

            // Check if this the 'more files' node
            if (e.Node.ImageIndex == s_moreFile)
            {
                try
                {
                    // The parent is read before Remove, because a removed node is no longer
                    // attached to it.
                    TreeNode parentNode = e.Node.Parent;
                    // The placeholder is removed first, and only the file nodes are counted as
                    // minFiles, so the next batch starts after the files already listed.
                    e.Node.Remove();
                    int iListedFiles = 0;
                    foreach (TreeNode node in parentNode.Nodes)
                    {
                        if (node.ImageIndex == s_iconFile)
                        {
                            iListedFiles++;
                        }
                    }
                    // Passing the listed count as minFiles skips every folder and the files
                    // already shown. For example, with 50 listed, this call adds files 51 to 100.
                    DisplayChildNodes(parentNode, null, iListedFiles, iListedFiles + s_maxFiles, false);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, "Browse File");
                }

                return;
            }

            // Replace the seed node with the real child nodes
            if (e.Node.Nodes.Count == 1 && e.Node.Nodes[0].Text == "")
            {
                try
                {
                    
                    e.Node.Nodes.Clear();
                    DisplayChildNodes(e.Node, null, 0, s_maxFiles, true);
                }
                catch (Exception exc)
                {
                    MessageBox.Show(exc.Message, "Browse File");
                }
                // The folder icons are set again only when the listing produced at least one
                // child.
                if (e.Node.GetNodeCount(false) > 0)
                {
                    e.Node.ImageIndex = s_iconClose;
                    e.Node.SelectedImageIndex = s_iconOpen;
                }
            }
        }

        private void treeView1_AfterSelect(object sender, TreeViewEventArgs e)
        {
            if (m_bLoading)
            {
                return;
            }

            // Both folders and files can be selected, so the path sent on OK may name either.
            m_pathName = stripExtraSlash(treeView1.SelectedNode.FullPath);
            textBoxPath.Text = m_pathName;
        }

        private void menuItem1_Click(object sender, EventArgs e)
        {            
            // Listeners are notified before the form closes, while the form and its path still
            // exist.
            OnNotifyParent();
            Close();
        }

        protected void OnNotifyParent()
        {
            if (NotifyParent != null)
            {
                NotifyParent(m_pathName, EventArgs.Empty);
            }
        }
                        
        private void menuItem2_Click(object sender, EventArgs e)
        {
            // Cancel closes without raising NotifyParent, so the parent never receives a path.
            Close();
        }
    }
}

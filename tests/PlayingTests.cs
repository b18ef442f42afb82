using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using WMPLib;
using Xunit;

namespace EvvaFen.Tests
{
    public class PlayingTests : IDisposable
    {
        readonly MainForm form = Ui.OpenMainForm();

        public void Dispose()
        {
            Ui.CloseAll();
        }

        WindowsMediaPlayer Player
        {
            // Read afresh on each use, so it reflects whatever player the form's AudioPlayer holds
            // at that moment.
            get { return Ui.Get<AudioPlayer>(form, "m_audioPlayer").m_Player; }
        }

        /// <summary>Remembers a file of the given length, plays it with the play button, then pauses it at position.</summary>
        void PausedAt(int seconds, double position)
        {
            Ui.Set(form, "m_CurFilePath", Ui.MakeWav(Path.Combine(Ui.Media, seconds + "s.wav"), seconds));
            Ui.Call(form, "picboxPlay_Click");
            Ui.Call(form, "picboxPause_Click");
            Player.controls.currentPosition = position;
            form.UpdateTrackBarPosition();
        }

        static TreeNode Child(TreeNode parent, string text)
        {
            return parent.Nodes.Cast<TreeNode>().Single(n => n.Text == text);
        }

        [Fact]
        public void BrowserListsEachFileOnceLoadsMoreFilesSelectsTheRememberedOneOkPlaysAndCancelHandsNothing()
        {
            string folder = Path.Combine(Ui.Media, "browse");
            for (int i = 1; i <= 55; i++)
            {
                Ui.MakeWav(Path.Combine(folder, "f" + i + ".wav"), 1);
            }
            string remembered = Ui.MakeWav(Path.Combine(folder, "sub", "a.wav"), 1);
            Ui.Set(form, "m_CurFilePath", remembered);

            Assert.Empty(Ui.Messages(() => Ui.Call(form, "Open_Click")));
            BrowseFileForm browser = Application.OpenForms.OfType<BrowseFileForm>().Single();
            TreeView tree = Ui.Get<TreeView>(browser, "treeView1");
            TreeNode node = tree.Nodes[0];
            // The tree's first node is the file system root; the folder path's non-empty segments
            // then name one child per level down to the test folder.
            foreach (string name in folder.Split('/').Where(s => s != ""))
            {
                node = Child(node, name);
            }
            // The remembered file is preselected on opening, so its sub folder had to be expanded
            // to reach it.
            Assert.Same(Child(Child(node, "sub"), "a.wav"), tree.SelectedNode);

            // The 55 files are not all listed at first: a trailing entry stands for the 5 not yet
            // shown, and expanding it must add them without repeats.
            TreeNode more = Child(node, "5 more files");
            more.Expand();
            string[] listed = node.Nodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
            // 55 files plus the sub folder give 56, so the placeholder entry itself is gone after
            // expanding.
            Assert.Equal(56, listed.Length);
            Assert.Equal(listed.Length, listed.Distinct().Count());

            string chosen = node.Nodes[1].Text;
            tree.SelectedNode = node.Nodes[1];
            // OK must put the chosen name in the title, start playing, store an existing path and
            // close the browser.
            Ui.Call(browser, "menuItem1_Click");

            Assert.Equal(chosen, Ui.Get<Label>(form, "labelTitle").Text);
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
            Assert.True(File.Exists(Ui.Get<string>(form, "m_CurFilePath")));
            Assert.Empty(Application.OpenForms.OfType<BrowseFileForm>());

            Ui.Call(form, "Open_Click");
            browser = Application.OpenForms.OfType<BrowseFileForm>().Single();
            tree = Ui.Get<TreeView>(browser, "treeView1");
            Assert.Equal(chosen, tree.SelectedNode.Text);
            // A different entry is selected and Cancel pressed; the title must still show the
            // earlier choice.
            tree.SelectedNode = tree.SelectedNode.Parent.Nodes[2];
            Ui.Call(browser, "menuItem2_Click");
            Assert.Equal(chosen, Ui.Get<Label>(form, "labelTitle").Text);
            Assert.Empty(Application.OpenForms.OfType<BrowseFileForm>());
        }

        [Fact]
        public void PlayPausesResumesAndTheEndBringsThePlayButtonBack()
        {
            Ui.Set(form, "m_CurFilePath", Ui.MakeWav(Path.Combine(Ui.Media, "1s.wav"), 1));

            Ui.Call(form, "picboxPlay_Click");
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
            Assert.True(Ui.Get<ImageButton>(form, "picboxPause").Visible);
            Assert.False(Ui.Get<ImageButton>(form, "picboxPlay").Visible);

            Ui.Call(form, "picboxPause_Click");
            double paused = Player.controls.currentPosition;
            Assert.Equal(WMPPlayState.wmppsPaused, Player.playState);
            Assert.True(Ui.Get<ImageButton>(form, "picboxPlay").Visible);

            Ui.Call(form, "picboxPlay_Click");
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
            Assert.True(Player.controls.currentPosition >= paused);

            Thread.Sleep(1100);
            form.PlayTimer_Tick(null, EventArgs.Empty);
            Assert.Equal(WMPPlayState.wmppsStopped, Player.playState);
            Assert.True(Ui.Get<ImageButton>(form, "picboxPlay").Visible);
            Assert.False(Ui.Get<ImageButton>(form, "picboxPause").Visible);
            Assert.False(Ui.Get<System.Windows.Forms.Timer>(form, "m_PlayTimer").Enabled);
            Assert.Equal("00:00", Ui.Get<Label>(form, "labelPosition").Text);
        }

        [Fact]
        public void AMissingOrUnreadableFileGivesItsMessage()
        {
            // A missing path and a file that is not a sound each produce exactly one message with
            // their own opening words.
            Ui.Set(form, "m_CurFilePath", Path.Combine(Ui.Media, "gone.wav"));
            Assert.StartsWith("File not exist!", Ui.Messages(() => Ui.Call(form, "picboxPlay_Click")).Single());

            string bad = Path.Combine(Ui.Media, "bad.wav");
            File.WriteAllText(bad, "not a sound");
            Ui.Set(form, "m_CurFilePath", bad);
            Assert.StartsWith("Failed to load file!", Ui.Messages(() => Ui.Call(form, "picboxPlay_Click")).Single());
            Assert.Null(Player.currentMedia);
        }

        [Fact]
        public void TheTrackbarFollowsThePositionAndDraggingItSeeks()
        {
            PausedAt(10, 2);
            // Both directions use 1000 steps per file here: 2 of 10 seconds gives 200, and moving
            // to 750 seeks to 7.5 seconds.
            Assert.Equal(200, Ui.Get<TrackBar>(form, "trackBarPlay").Value);
            Assert.Equal("00:02", Ui.Get<Label>(form, "labelPosition").Text);

            Ui.Get<TrackBar>(form, "trackBarPlay").Value = 750;
            Assert.Equal(7.5, Player.controls.currentPosition, 3);

            Player.controls.stop();
            PausedAt(2400, 2200);
            Ui.Call(form, "picboxBookmarkA_Click");
            // 2200 of 2400 seconds is 916.67 steps, kept as 916, so the fraction is cut off rather
            // than rounded; 2200 seconds shows as 36:40.
            Assert.Equal(916, Ui.Get<TrackBar>(form, "trackBarPlay").Value);
            Assert.Equal("36:40", Ui.Get<Label>(form, "labelPosition").Text);
            Assert.Equal(916, Ui.Get<int>(form, "m_bookMarkATrackPos"));
        }

        [Fact]
        public void BackwardAndForwardMoveByTheSeekStepAndKeepMovingWhenHeld()
        {
            PausedAt(240, 100);
            // Each tap moves by 2 seconds: 100 goes to 102, then two backward taps bring it to 98.
            Ui.Call(form, "picboxForward_Click");
            Assert.Equal(102, Player.controls.currentPosition, 3);
            Ui.Call(form, "picboxBackward_Click");
            Ui.Call(form, "picboxBackward_Click");
            Assert.Equal(98, Player.controls.currentPosition, 3);

            // Holding starts from 98; the release is followed by one more tick, which must not
            // move the position further.
            Ui.Call(form, "picboxForward_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            for (int i = 0; i < 12; i++)
            {
                form.MouseTimer_Tick(null, EventArgs.Empty);
            }
            Ui.Call(form, "picboxForward_MouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            form.MouseTimer_Tick(null, EventArgs.Empty);
            // Held past a second, the 11th and 12th ticks move 1 and 2 steps.
            Assert.Equal(104, Player.controls.currentPosition, 3);

            // Steps are clamped to the file: 1 goes back to 0, and 239 forward to the 240-second
            // end.
            Player.controls.currentPosition = 1;
            Ui.Call(form, "picboxBackward_Click");
            Assert.Equal(0, Player.controls.currentPosition, 3);
            Player.controls.currentPosition = 239;
            Ui.Call(form, "picboxForward_Click");
            Assert.Equal(240, Player.controls.currentPosition, 3);
        }

        [Fact]
        public void VolumeTapsAndHoldsChangeTheFigureWithinItsRange()
        {
            Label figure = Ui.Get<Label>(form, "labelVolume");
            // Starting from 50, a plus tap shows 53 and a minus tap then 52.
            Ui.Call(form, "picboxSoundPlus_Click");
            Assert.Equal("53", figure.Text);
            Ui.Call(form, "picboxSoundMinus_Click");
            Assert.Equal("52", figure.Text);

            // Eleven ticks while minus is held take the figure from 52 to 42.
            Ui.Call(form, "picboxSoundMinus_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            for (int i = 0; i < 11; i++)
            {
                form.MouseTimer_Tick(null, EventArgs.Empty);
            }
            Assert.Equal("42", figure.Text);

            // Near either end a tap stops at the limit: 99 plus gives 100, and 0 minus stays 0.
            Player.settings.volume = 99;
            Ui.Call(form, "picboxSoundPlus_Click");
            Assert.Equal("100", figure.Text);
            Player.settings.volume = 0;
            Ui.Call(form, "picboxSoundMinus_Click");
            Assert.Equal("0", figure.Text);
        }

        [Fact]
        public void BookmarksSetJumpMoveClearAndRepeatFromAToB()
        {
            PausedAt(10, 2);
            // A is set at 2 seconds and B at 6; pressing A again, now that it is set, jumps back
            // to 2.
            Ui.Call(form, "picboxBookmarkA_Click");
            Player.controls.currentPosition = 6;
            Ui.Call(form, "picboxBookmarkB_Click");
            Ui.Call(form, "picboxBookmarkA_Click");
            Assert.Equal(2, Player.controls.currentPosition, 3);

            // These buttons nudge the marks by a second each, A forward to 3 and B back to 5.
            Ui.Call(form, "picboxForwardBookmarkA_Click");
            Ui.Call(form, "picboxBackwardBookmarkB_Click");
            Assert.Equal(3, Ui.Get<double>(form, "m_bookMarkA"), 3);
            Assert.Equal(5, Ui.Get<double>(form, "m_bookMarkB"), 3);

            // Playing past B at 5.1, one tick must send the position back to A, so it lands
            // between 3 and 3.5; the stored steps are 300 and 500 out of 1000.
            Ui.Call(form, "picboxPlay_Click");
            Player.controls.currentPosition = 5.1;
            form.PlayTimer_Tick(null, EventArgs.Empty);
            Assert.InRange(Player.controls.currentPosition, 3, 3.5);
            Assert.Equal(300, Ui.Get<int>(form, "m_bookMarkATrackPos"));
            Assert.Equal(500, Ui.Get<int>(form, "m_bookMarkBTrackPos"));
            // The strip that the letters are drawn on lies under the trackbar, not behind it.
            Assert.True(Ui.Get<TrackBar>(form, "trackBarPlay").Bottom <= Ui.Get<PictureBox>(form, "picboxTrackbar").Top);
            // A repaint of part of the strip, as when a menu closes over it, draws the letters at
            // their places on the whole strip.
            PictureBox strip = Ui.Get<PictureBox>(form, "picboxTrackbar");
            using (var shot = new Bitmap(strip.Width, strip.Height))
            using (Graphics g = Graphics.FromImage(shot))
            {
                // Only the left half is passed as the area to repaint; A sits at 30 percent of the
                // width inside a 10 pixel margin on each side, so the first drawn column must fall
                // between that spot and the half-way line.
                Ui.Call(form, "picboxTrackbar_Paint", new PaintEventArgs(g, new Rectangle(0, 0, strip.Width / 2, strip.Height)));
                int left = Enumerable.Range(0, strip.Width).First(x => Enumerable.Range(0, strip.Height).Any(y => shot.GetPixel(x, y).A > 0));
                Assert.InRange(left, 10 + (strip.Width - 20) * 3 / 10, strip.Width / 2);
            }

            Ui.Call(form, "picboxBookmarkB_Click");
            Assert.Equal(5, Player.controls.currentPosition, 3);
            Assert.Equal(WMPPlayState.wmppsPaused, Player.playState);

            // Clearing sets both the time and the trackbar step of a mark to -1.
            Ui.Call(form, "picboxDeleteBookmarkA_Click");
            Ui.Call(form, "picboxDeleteBookmarkB_Click");
            Assert.Equal(-1, Ui.Get<double>(form, "m_bookMarkA"));
            Assert.Equal(-1, Ui.Get<int>(form, "m_bookMarkBTrackPos"));
        }
    }
}

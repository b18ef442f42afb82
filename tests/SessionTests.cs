/*
 * Checks what the main window keeps about a study session: time added while playing, the progress
 * screen built from it, and how closing saves it to the user file that the next start reads back.
 * Each test opens a fresh main window; only the restore test keeps the user file between windows.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WMPLib;
using Xunit;

namespace EvvaFen.Tests
{
    public class SessionTests : IDisposable
    {
        public void Dispose()
        {
            Ui.CloseAll();
        }

        [Fact]
        public void EachTickOfPlayingAddsItsIntervalToTheStudyTime()
        {
            MainForm form = Ui.OpenMainForm();
            Ui.Set(form, "m_CurFilePath", Ui.MakeWav(Path.Combine(Ui.Media, "10s.wav"), 10));
            Ui.Call(form, "picboxPlay_Click");
            Assert.True(Ui.Get<Timer>(form, "m_PlayTimer").Enabled);

            // Two ticks while playing must add 600 milliseconds, 300 for each tick.
            form.PlayTimer_Tick(null, EventArgs.Empty);
            form.PlayTimer_Tick(null, EventArgs.Empty);

            Assert.Equal(TimeSpan.FromMilliseconds(600), form.m_TimeStudy);
        }

        [Fact]
        public void ProgressShowsWholeMinutesAndTheBarPerDecadeOfHours()
        {
            MainForm form = Ui.OpenMainForm();
            // 65.5 minutes shows as 01:05:00 and 2:30:40 as 02:30:00, so seconds are dropped from
            // both figures; 2.5 study hours give a bar of 25.
            form.m_TimeStart = DateTime.Now.AddMinutes(-65.5);
            form.m_TimeStudy = new TimeSpan(2, 30, 40);

            Ui.Call(form, "menuItemProgress_Click");
            ProcessForm progress = Application.OpenForms.OfType<ProcessForm>().Single();

            Assert.Equal("01:05:00", Ui.Get<Label>(progress, "labelTimeElapsed").Text);
            Assert.Equal("02:30:00", Ui.Get<Label>(progress, "labelStudyTime").Text);
            Assert.Equal(25, Ui.Get<ProgressBar>(progress, "progressBarStudyTime").Value);
            Ui.Call(progress, "menuItem1_Click");
            Assert.Empty(Application.OpenForms.OfType<ProcessForm>());

            // Each pair is hours studied and the bar value expected: 0.5 to 50, 45 to 45, 450 to
            // 45 and 1200 to 1.
            foreach (var hours in new[] { Tuple.Create(0.5, 50), Tuple.Create(45.0, 45), Tuple.Create(450.0, 45), Tuple.Create(1200.0, 1) })
            {
                form.m_TimeStudy = TimeSpan.FromHours(hours.Item1);
                Assert.Equal(hours.Item2, Ui.Get<ProgressBar>(new ProcessForm(form), "progressBarStudyTime").Value);
            }
        }

        [Fact]
        public void ClosingStopsAndSavesTheSessionAndTheNextStartRestoresIt()
        {
            MainForm form = Ui.OpenMainForm();
            Assert.Equal(TimeSpan.Zero, form.m_TimeStudy);
            string file = Ui.MakeWav(Path.Combine(Ui.Media, "10s.wav"), 10);
            Ui.Set(form, "m_CurFilePath", file);
            Ui.Call(form, "picboxPlay_Click");
            Ui.Get<AudioPlayer>(form, "m_audioPlayer").m_Player.controls.currentPosition = 2.5;
            Ui.Call(form, "picboxBookmarkA_Click");
            form.m_TimeStudy = new TimeSpan(1, 2, 3);

            // Closing must stop playback and write the file, bookmark A and study time, which a
            // new window started with the user file kept must restore.
            form.Close();

            Assert.Equal(WMPPlayState.wmppsStopped, Ui.Get<AudioPlayer>(form, "m_audioPlayer").m_Player.playState);
            MainForm next = Ui.OpenMainForm(keepUserFile: true);
            Assert.Equal("10s.wav", Ui.Get<Label>(next, "labelTitle").Text);
            Assert.Equal(file, Ui.Get<string>(next, "m_CurFilePath"));
            Assert.Equal(new TimeSpan(1, 2, 3), next.m_TimeStudy);
            Assert.Equal(2.5, Ui.Get<double>(next, "m_bookMarkA"), 1);
        }

        [Fact]
        public void AUserFileThatCannotBeWrittenGivesItsMessage()
        {
            MainForm form = Ui.OpenMainForm();
            string userFile = Ui.Exe("User/User.xml");
            // A directory where User.xml should be makes the save fail, and it is removed
            // afterwards so later tests can write the file.
            Directory.CreateDirectory(userFile);
            try
            {
                Assert.StartsWith("Failed to save user file", Ui.Messages(() => form.Close()).Single());
            }
            finally
            {
                Directory.Delete(userFile);
            }
        }
    }
}

/*
 * Checks how the main window first appears and how its registration screen treats entered codes,
 * opening a fresh window for each test and disposing every open form afterwards.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace EvvaFen.Tests
{
    public class StartTests : IDisposable
    {
        public void Dispose()
        {
            Ui.CloseAll();
        }

        [Fact]
        public void MainWindowOpensWithNoMediaItsVolumeAndItsButtons()
        {
            var messages = new List<string>();
            MainForm form = Ui.OpenMainForm(messages);

            // Any messages shown while opening are joined into the failure text so they can be
            // read.
            Assert.True(messages.Count == 0, string.Join("\n", messages));
            Assert.Equal("No Media Opened", Ui.Get<Label>(form, "labelTitle").Text);
            Assert.Equal("00:00", Ui.Get<Label>(form, "labelPosition").Text);
            Assert.Equal("50", Ui.Get<Label>(form, "labelVolume").Text);
            List<ImageButton> buttons = form.Controls.OfType<ImageButton>().ToList();
            // Each of the 14 image buttons must have an image.
            Assert.Equal(14, buttons.Count);
            Assert.All(buttons, b => Assert.NotNull(b.Image));

            // A button drawn again after a resize fills its new size.
            ImageButton play = Ui.Get<ImageButton>(form, "picboxPlay");
            // After growing to 80 by 80, the top-left and bottom-right pixels must match, which
            // the test takes as the image covering the new size.
            play.Size = new Size(80, 80);
            using (var shot = new Bitmap(80, 80))
            {
                play.DrawToBitmap(shot, new Rectangle(0, 0, 80, 80));
                Assert.Equal(shot.GetPixel(0, 0), shot.GetPixel(79, 79));
            }
        }

        [Fact]
        public void RegisterScreenStoresACodeThatDoesNotMatchAndRefusesAnEmptyOne()
        {
            MainForm form = Ui.OpenMainForm();
            Ui.Call(form, "menuItemRegister_Click");
            RegisterForm register = Application.OpenForms.OfType<RegisterForm>().Single();
            Assert.Equal(Environment.UserName, Ui.Get<Label>(register, "labelOwnerName").Text);

            // An empty field gives one message and leaves the Code that Ui.OpenMainForm stored as
            // 0.
            Assert.Single(Ui.Messages(() => Ui.Call(register, "menuItem1_Click")));
            Assert.Equal("0", Ui.Stored("Code"));

            Ui.Get<TextBox>(register, "textBoxCode").Text = "12345";
            // A number that does not match the owner name is still stored, the program stays
            // unregistered, and the screen closes.
            string answer = Ui.Messages(() => Ui.Call(register, "menuItem1_Click")).Single();

            Assert.Contains("not registered", answer);
            Assert.Equal("12345", Ui.Stored("Code"));
            Assert.False(LicenseMgr.IsRegistered());
            Assert.DoesNotContain(register, Application.OpenForms.OfType<RegisterForm>());
        }
    }
}

/*
 * Checks the trial and registration rules kept under the Ui.Key registry key: a first run stores a
 * start date, a trial outside its range disables the buttons, days left count from the stored
 * start, an unreadable code resets to zero, and stored values survive EncodeString then
 * DecodeString.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace EvvaFen.Tests
{
    public class LicenseTests : IDisposable
    {
        public void Dispose()
        {
            Ui.CloseAll();
        }

        /// <summary>
        /// Bookmark A is set to 5 seconds and its delete button pressed; the field dropping below
        /// zero shows the handler acted, so false means the trial blocked it.
        /// </summary>
        static bool DeleteAWorks(MainForm form)
        {
            Ui.Set(form, "m_bookMarkA", 5.0);
            Ui.Call(form, "picboxDeleteBookmarkA_Click");
            return Ui.Get<double>(form, "m_bookMarkA") < 0;
        }

        [Fact]
        public void OnTheFirstRunTheTrialStartsAndTheButtonsWork()
        {
            MainForm form = Ui.OpenMainForm();
            // With Date gone, the next button press must write a fresh start date, which is
            // checked below to lie within the last minute.
            Registry.CurrentUser.OpenSubKey("EvvaFen", true).DeleteValue("Date");

            Assert.True(DeleteAWorks(form));

            DateTime stored = Convert.ToDateTime(Ui.Stored("Date"));
            Assert.InRange(stored, DateTime.Now.AddMinutes(-1), DateTime.Now);
            Assert.Empty(System.Windows.Forms.Application.OpenForms.Cast<System.Windows.Forms.Form>().OfType<RegisterForm>());
        }

        /// <summary>
        /// 31 days ago is past the trial and -2 puts its start two days ahead; both must leave
        /// bookmark A unchanged.
        /// </summary>
        [Theory]
        [InlineData(31)]
        [InlineData(-2)]
        public void AnExpiredOrFutureTrialLeavesTheButtonsDoingNothing(int daysAgo)
        {
            MainForm form = Ui.OpenMainForm();
            Ui.StartTrial(daysAgo);

            Assert.False(DeleteAWorks(form));
        }

        [Fact]
        public void DaysLeftCountWholeDaysFromTheStoredStart()
        {
            Ui.StartTrial(0);
            Assert.Equal(30, LicenseMgr.GetEvaluateDays());
            // 10.7 days gives 20 left, so part days are dropped rather than rounded; 30.5 days
            // gives 0.
            Ui.StartTrial(10.7);
            Assert.Equal(20, LicenseMgr.GetEvaluateDays());
            Ui.StartTrial(30.5);
            Assert.Equal(0, LicenseMgr.GetEvaluateDays());
        }

        [Fact]
        public void AnUnreadableStoredCodeIsReplacedWithZeroAndLeavesTheProgramUnregistered()
        {
            Registry.SetValue(Ui.Key, "Code", "x1y2");

            Assert.False(LicenseMgr.IsRegistered());
            // The unreadable value is overwritten in the registry, not just ignored, so a later
            // read sees 0.
            Assert.Equal("0", Ui.Stored("Code"));
        }

        [Fact]
        public void CalcSerialAddsTheCodesAndCutsLongNamesToTheirEnds()
        {
            Assert.Equal(1290u, LicenseMgr.CalcSerial("Ab"));
            Assert.Equal(LicenseMgr.CalcSerial("abcdevwxyz"), LicenseMgr.CalcSerial("abcdeMIDDLEvwxyz"));
            Assert.NotEqual(LicenseMgr.CalcSerial("abcdevwxyz"), LicenseMgr.CalcSerial("abcdevwxyZ"));
        }

        [Fact]
        public void StoredValuesEncodeAndDecodeBackForOddEvenAndShortLengths()
        {
            // Odd and even lengths both put the characters at even positions first, then those at
            // odd positions; a single character comes back unchanged.
            Assert.Equal("24135", LicenseMgr.EncodeString("12345"));
            Assert.Equal("246135", LicenseMgr.EncodeString("123456"));
            Assert.Equal("7", LicenseMgr.EncodeString("7"));
            foreach (string value in new[] { "12345", "123456", "7", DateTime.Now.ToString() })
            {
                Assert.Equal(value, LicenseMgr.DecodeString(LicenseMgr.EncodeString(value)));
            }
        }
    }
}

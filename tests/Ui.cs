using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Win32;
using EvvaFen;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace EvvaFen.Tests
{
    /// <summary>
    /// Test helpers: reach the forms' handlers and fields as their events would, close the
    /// message boxes that a test expects, and set the stored trial values.
    /// </summary>
    static class Ui
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
        public const string Key = @"HKEY_CURRENT_USER\EvvaFen";
        public static readonly string Media = Path.Combine(Path.GetTempPath(), "evvafen-tests");

        public static T Get<T>(object o, string field)
        {
            return (T)o.GetType().GetField(field, Any).GetValue(o);
        }

        public static void Set(object o, string field, object value)
        {
            o.GetType().GetField(field, Any).SetValue(o, value);
        }

        public static void Call(object o, string handler, EventArgs e = null)
        {
            o.GetType().GetMethod(handler, Any).Invoke(o, new object[] { o, e ?? EventArgs.Empty });
        }

        /// <summary>Runs the action and returns the text of each message box it showed, closing each.</summary>
        public static List<string> Messages(Action action)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add(Get<string>(f, "msgbox_text"));
                    f.Close();
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return texts;
        }

        public static string Exe(string relative)
        {
            return Path.Combine(Path.GetDirectoryName(typeof(MainForm).Assembly.Location), relative);
        }

        /// <summary>Stores the trial's start as daysAgo days before now and no code.</summary>
        public static void StartTrial(double daysAgo)
        {
            Registry.SetValue(Key, "Date", LicenseMgr.EncodeString(DateTime.Now.AddDays(-daysAgo).ToString()));
            Registry.SetValue(Key, "Code", LicenseMgr.EncodeString("0"));
        }

        /// <summary>A stored licence value, decoded.</summary>
        public static string Stored(string name)
        {
            return LicenseMgr.DecodeString((string)Registry.GetValue(Key, name, ""));
        }

        /// <summary>Starts the main window as the program does, on the first day of the trial and with no user file unless kept.</summary>
        public static MainForm OpenMainForm(List<string> messages = null, bool keepUserFile = false)
        {
            StartTrial(0);
            if (!keepUserFile)
            {
                File.Delete(Exe("User/User.xml"));
            }
            MainForm form = null;
            List<string> shown = Messages(() =>
            {
                form = new MainForm();
                form.Show();
                Application.DoEvents();
            });
            if (messages != null) messages.AddRange(shown);
            return form;
        }

        public static void CloseAll()
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                f.Dispose();
            }
        }

        /// <summary>Writes a silent 8 kHz 8-bit mono WAV file of the given length.</summary>
        public static string MakeWav(string path, int seconds)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            int data = 8000 * seconds;
            using (var w = new BinaryWriter(File.Create(path)))
            {
                w.Write("RIFF".ToCharArray()); w.Write(36 + data); w.Write("WAVEfmt ".ToCharArray());
                w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000);
                w.Write((short)1); w.Write((short)8); w.Write("data".ToCharArray()); w.Write(data);
                w.Write(Enumerable.Repeat((byte)128, data).ToArray());
            }
            return path;
        }
    }
}

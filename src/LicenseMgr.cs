/*
 * Decides whether the app is registered and how many trial days remain, keeping both facts in the
 * current user's EvvaFen registry key under the "Code" and "Date" values. Values are scrambled by
 * EncodeString before writing and unscrambled by DecodeString after reading, so the two methods
 * must stay exact inverses. IsRegistered compares the stored number with CalcSerial applied to the
 * device owner name. GetEvaluateDays records a first-run date and counts a 30-day window from it.
 * Read failures reset the stored value, and write failures show a message box.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Microsoft.WindowsMobile.Status;
using Microsoft.Win32;
using System.Windows.Forms;

namespace EvvaFen
{
    class LicenseMgr
    {
        /// <summary>
        /// Native device-identity call from coredll; its return value is not checked by the caller
        /// below.
        /// </summary>
        [DllImport("coredll.dll")]
        static extern int GetDeviceUniqueID([In, Out] byte [] appdata, int cbApplictionData,
            int dwDeviceIDVersion,[In, Out] byte [] deviceIDOuput, out UInt32 pcbDeviceIDOutput);

        static private byte[] GetDeviceIDBytes(string AppString)
        {            
            // Each character is cut to its low 8 bits, so characters above 255 lose their high
            // byte.
            byte[] bytesAppString = new byte[AppString.Length];
            
            for (int i = 0; i < AppString.Length; i++)
                bytesAppString[i] = (byte)AppString[i];
            
            int AppDataSize = bytesAppString.Length;
            // A 20-byte buffer is passed with version 1, and the buffer is returned whatever the
            // call reports.
            byte[] DevOutput = new byte[20];
            UInt32 SizeOut = 20;
            GetDeviceUniqueID (bytesAppString, AppDataSize, 1, DevOutput, out SizeOut);

            return DevOutput;
        }

        static public string GetDeviceID()
        {
            byte[] deviceidBytes = GetDeviceIDBytes("RenvotoMobile");

            //get device id string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < deviceidBytes.Length; i++)
            {               
                // Only bytes 0, 4, 8, 12 and 16 are printed, giving five two-digit hex groups
                // joined by dashes.
                if (i % 4 == 0)
                {
                    if (i > 0)
                    {
                        sb.Append("-");
                    }

                    sb.Append(string.Format("{0:X2}", deviceidBytes[i]));
                }
            }

            return sb.ToString();            
        }

        static public string GetOwnerName()
        {
            string strOwnerName = SystemState.OwnerName;
            return strOwnerName;
        }

        static public UInt32 CalcSerial(string DUI)
        {
            string strDevKey = DUI;
            // Strings longer than 10 characters keep only their first 5 and last 5; for example,
            // "ABCDEFGHIJKL" becomes "ABCDEHIJKL".
            if (DUI.Length > 10)
            {
                strDevKey = DUI.Substring(0, 5) + DUI.Substring(DUI.Length - 5);
            }                        

            UInt32 uChar;
            UInt32 serial = 0;
            int i = 0;
            // The do-while reads index 0 before testing the length, so the input needs at least
            // one character; IsRegistered checks this first.
            do
            {
                uChar = strDevKey[i];
                serial += uChar;
                i++;
            }
            while (i < strDevKey.Length);

            // Sum of character codes times 6 plus 312; "Ab" gives (65+98)*6+312 = 1290.
            serial *= 6;
            serial += 312;
                     

            return serial;
        }

        static public bool IsRegistered()
        {
            int serial = 0;
            string strKeyValue;
            try
            {
                // Any failure in reading, decoding or parsing lands in the catch with serial -1.
                strKeyValue = (string)Registry.GetValue(@"HKEY_CURRENT_USER\EvvaFen", "Code", "0");
                strKeyValue = DecodeString(strKeyValue);
                serial = Convert.ToInt32(strKeyValue);
            }
            catch (Exception err)
            {
                serial = -1;
            }

            if (serial < 0)
            {                
                try
                {
                    // EncodeString leaves a one-character string unchanged, so "0" is stored as
                    // is, and the next read yields 0, which means unregistered.
                    strKeyValue = "0";
                    strKeyValue = EncodeString(strKeyValue);
                    Registry.SetValue(@"HKEY_CURRENT_USER\EvvaFen", "Code", strKeyValue);
                }
                catch (Exception err1)
                {
                    serial = -1;
                    MessageBox.Show("Failed to acess registry! err:" + err1.ToString(), "EvvaFen");
                }                
            }

            // Both a stored 0 and a reset value count as unregistered before the owner name is
            // consulted.
            if (serial <= 0)
            {
                return false;
            }
            //check serial
            string DUIGen = GetOwnerName();
            if (DUIGen.Length < 1)
            {
                return false;
            }

            UInt32 serVal = CalcSerial(DUIGen);
            // The int is widened to long, so a negative stored value can never equal the unsigned
            // result.
            if (serVal == (long)serial)
            {
                return true;
            }
            return false;
        }

        static public int GetEvaluateDays()
        {
            DateTime LastRunDate = DateTime.Now;
            bool forceSetDate = false;
            string strKeyValue;
            try
            {
                strKeyValue = (string)Registry.GetValue(@"HKEY_CURRENT_USER\EvvaFen", "Date", "0");
                strKeyValue = DecodeString(strKeyValue);
                // Convert.ToDateTime uses the current culture, matching the culture used by the
                // ToString call that writes this value.
                LastRunDate = Convert.ToDateTime(strKeyValue);
            }
            catch (Exception err)
            {
                LastRunDate = DateTime.Now;
                forceSetDate = true;
            }

            if (forceSetDate)
            {
                try
                {
                    strKeyValue = LastRunDate.ToString();
                    strKeyValue = EncodeString(strKeyValue);
                    Registry.SetValue(@"HKEY_CURRENT_USER\EvvaFen", "Date", strKeyValue);
                }
                catch (Exception err)
                {
                    MessageBox.Show("Failed to acess registry! err:" + err.ToString(), "EvvaFen");
                }
            }

            TimeSpan ts = DateTime.Now - LastRunDate;
            // The cast truncates, so 12.7 days elapsed counts as 12, and the method returns 18.
            int dayDiff = (int)ts.TotalDays;

            // A negative difference (clock moved back) and anything past 30 days both give 0 days
            // left.
            if (dayDiff < 0 || dayDiff > 30)
            { 
                return 0;
            }
            else
            {
                return 30- dayDiff;
            }
        }

        static public void ValidateSerial(int serial)
        {
            // Negative inputs are stored as 0, which IsRegistered treats as unregistered.
            if (serial < 0)
            {
                serial = 0;
            }


            try
            {
                string strKeyValue;
                strKeyValue = serial.ToString();
                strKeyValue = EncodeString(strKeyValue);
                Registry.SetValue(@"HKEY_CURRENT_USER\EvvaFen", "Code", strKeyValue);
            }
            catch (Exception err)
            {
                MessageBox.Show("Failed to acess registry! err:" + err.ToString(), "EvvaFen");
            }
        }

        static public string EncodeString(string strSrc)
        {
            if (strSrc.Length < 2)
            {
                return strSrc;
            }

            // Characters at odd indices come first, then even ones: "12345" becomes "24135".
            char[] arrDest = strSrc.ToCharArray();
 
            int i = 0;
            for (int s = 1; s < strSrc.Length; s += 2)
            {
                arrDest[i++] = strSrc[s];                
            }
            for (int s = 0; s < strSrc.Length; s += 2)
            {
                arrDest[i++] = strSrc[s];                
            }

            return new string(arrDest);
        }

        static public string DecodeString(string strSrc)
        {
            if (strSrc.Length < 2)
            {
                return strSrc;
            }

            char[] arrDest = strSrc.ToCharArray();

            // The first Length/2 characters came from odd positions and the rest from even ones;
            // "24135" restores "12345".
            int iTailIndex = strSrc.Length / 2;
 
            for (int s = 0; s < strSrc.Length; s++)
            {
                if (s < iTailIndex)
                {
                    arrDest[(s * 2) + 1] = strSrc[s];
                }
                else
                {
                    arrDest[(s - iTailIndex) * 2] = strSrc[s];                    
                }
            }

            return new string(arrDest);
        }

    }
}

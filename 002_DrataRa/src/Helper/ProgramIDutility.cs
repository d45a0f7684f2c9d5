/*
 * Derives a six-digit serial for this PC, builds nine-character hex program ids that embed it, and
 * checks keys against those ids. GenerateProgramID packs a random number, the id type and the
 * serial into one decimal number, applies an arithmetic mask, writes it in hex and shuffles the
 * digits. GetSerialfromProgramId undoes both steps. CheckKey accepts a key only when it decodes to
 * the same number as the id and that number ends with this PC's serial.
 */
using System.Globalization;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using DrataRa.Properties;
using ValneviaUtilities;

namespace DrataRa.Helper
{
    public static class ProgramIDutility
    {
        public enum ProgramID_Type { Activation = 14, Password = 16 };

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        static extern bool GetVolumeInformation(string Volume, StringBuilder VolumeName, uint VolumeNameSize, out uint SerialNumber, out uint SerialNumberLength, out uint flags, StringBuilder fs, uint fs_size);

        /// <summary>
        /// Takes the processorID of the first Win32_Processor instance. If WMI throws, it falls
        /// back to the serial number of the system volume, written in decimal. It returns false
        /// with null only when both attempts fail.
        /// </summary>
        static bool GetCpuID(out string cpuId)
        {
            try
            {
                using (ManagementClass managClass = new ManagementClass("win32_processor"))
                {
                    foreach (ManagementObject managObj in managClass.GetInstances())
                    {
                        cpuId = managObj.Properties["processorID"].Value.ToString();
                        return true;
                    }
                }
            }
            catch { }
            try
            {
                //Fallback!
                uint serialNum, serialNumLen, flags;
                StringBuilder volumeName = new StringBuilder(256);
                StringBuilder fsName = new StringBuilder(256);

                if (GetVolumeInformation(Path.GetPathRoot(Environment.SystemDirectory), volumeName, (uint)volumeName.Capacity - 1, out serialNum, out serialNumLen, out flags, fsName, (uint)fsName.Capacity - 1))
                {
                    cpuId = serialNum.ToString();
                    return true;
                }
            }
            catch { }
            cpuId = null;
            return false;
        }

        private static string GetSerial()
        {
            string cpuId;

            if (GetCpuID(out cpuId))
            {
                //Make CPU ID positive then grab the last 6 digits
                if (cpuId.Length > 0 && cpuId[0] == '-')
                {
                    cpuId = cpuId[1..];
                }


                // Six hex digits are at most 16777215, so the parse cannot overflow. For example,
                // a trailing "0A1B2C" parses to 662316.
                if (cpuId.Length >= 6)
                {
                    cpuId = cpuId[(cpuId.Length - 6)..];
                }

                long l1 = long.Parse(cpuId, System.Globalization.NumberStyles.HexNumber);

                // A result longer than six decimal digits keeps its last six, so "FFFFFF" gives
                // 16777215 and then "777215". Shorter results are zero-padded to six digits.
                if (l1.ToString().Length <= 6)
                    return (l1.ToString("000000"));
                else
                    return (l1.ToString("000000").Substring(l1.ToString().Length - 6));
            }

            // Without a serial, the user is told, closing is announced and the application is shut
            // down. Shutdown returns, so the caller still receives the empty string.
            MessageBox.Show(AppResources.IncompatibleHardware, AppResources._AppName);
            ApplicationNotificationCenter.ApplicationClosing();
            Application.Current.Shutdown();
            return "";
        }



        public static string GenerateProgramID(ProgramID_Type programID_Type)
        {
            // Next(0, 99) yields 0 to 98. For example, random 7, type 14 and serial 123456 give
            // "0714123456". The mask then computes ((714123456 + 500) × 3 − 50) × 2 + 123 =
            // 4284743759, which X9 writes as "0FF64004F".
            string loProgramID = new Random().Next(0, 99).ToString("00") + ((int)programID_Type).ToString("00") + GetSerial();
            long ll = ((long.Parse(loProgramID) + 500) * 3 - 50) * 2 + 123;
            loProgramID = ll.ToString("X9");
            // Output positions take hex digits 2, 7, 4, 8, 0, 1, 6, 5, 3 in turn.
            // GetSerialfromProgramId reads them back in the inverse order.
            return loProgramID.Substring(2, 1) + loProgramID.Substring(7, 1) + loProgramID.Substring(4, 1) + loProgramID.Substring(8, 1) + loProgramID.Substring(0, 1) + loProgramID.Substring(1, 1) + loProgramID.Substring(6, 1) + loProgramID.Substring(5, 1) + loProgramID.Substring(3, 1);
        }


        public static bool CheckKey(string programId, string key)
        {
            if (programId.Length != 9)
                return false;
            if (key.Length != 9)
                return false;
            double password = 0;
            password = GetSerialfromPassword(key);

            if (password < 0)
                return (false);

            double l1 = GetSerialfromProgramId(programId);
            if (l1 < 0)
                return (false);

            // The decoded number's last six decimal digits must equal this PC's serial; for
            // example, 714123456 ends with 123456. An id produced on another PC fails here.
            if (!l1.ToString().Substring(l1.ToString().Length - 6).Equals(GetSerial()))  //the password must match the local hardware
                return false;

            return (l1 == password);

        }

        public static bool IsProgramIdGeneratedFromCurrentCpu(string programId)
        {
            // Only null and blank ids are screened out. Any other id is read at indices 0 to 8
            // outside the try block, so it needs at least nine characters.
            if (string.IsNullOrWhiteSpace(programId))
                return false;

            double programIdNumber = GetSerialfromProgramId(programId);

            if (programIdNumber < 0)
                return (false);

            string serial = GetSerial();

            string s = programIdNumber.ToString(CultureInfo.InvariantCulture);

            return s.Substring(s.Length - 6).Equals(serial);
        }

        private static double GetSerialfromPassword(string password)
        {
            // Keys use their own digit order and formula. A parse failure, such as a non-hex
            // character, returns -1, which callers treat as invalid.
            string l1 = password.Substring(5, 1) + password.Substring(8, 1) + password.Substring(3, 1) + password.Substring(1, 1) + password.Substring(7, 1) + password.Substring(6, 1) + password.Substring(2, 1) + password.Substring(0, 1) + password.Substring(4, 1);

            try
            {
                double ll = long.Parse(l1, System.Globalization.NumberStyles.HexNumber);
                return ((((ll + 715) / 2) - 15) / 2) - 950;
            }
            catch (Exception)
            {
                return (-1);
            }

        }

        private static double GetSerialfromProgramId(string programId)
        {
            string l1 = programId.Substring(4, 1) + programId.Substring(5, 1) + programId.Substring(0, 1) + programId.Substring(8, 1) + programId.Substring(2, 1) + programId.Substring(7, 1) + programId.Substring(6, 1) + programId.Substring(1, 1) + programId.Substring(3, 1);
            try
            {
                double ll = long.Parse(l1, System.Globalization.NumberStyles.HexNumber);
                // This reverses the mask from GenerateProgramID: (4284743759 − 123) / 2 =
                // 2142371818, plus 50 and divided by 3 gives 714123956, and minus 500 gives
                // 714123456.
                return ((((ll - 123) / 2) + 50) / 3) - 500;
            }
            catch (Exception)
            {
                return (-1);
            }
        }
    }
}

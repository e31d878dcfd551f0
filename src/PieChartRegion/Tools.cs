/*
 * Static helpers for the pie chart region: enum cycling, array equality, colour conversion that
 * keeps alpha, angle normalisation, the number formats offered for label fields, and a debug log.
 * Init has to run before logging can work. LogInfo does nothing while LogFile is empty, and only
 * InitDataDirectory sets LogFile. Init also starts the WriterManager global environment.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using System.Security.Permissions;
using System.Reflection;
using SMath.Manager;

namespace PieChartRegion
{
    public static class Tools
    {
        #region of Infrastructure
        /// <summary>
        /// Returns the next value in Enum.GetValues order and wraps from the last to the first; for
        /// values A, B, C, passing C gives A. An undefined value gives IndexOf -1, so the first
        /// value is returned.
        /// </summary>
        public static T NextEnum<T>(T src) where T : struct
        {
            // The struct constraint still admits non-enum structs, so the enum check happens at
            // run time.
            if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("{0} is not an Enum", typeof(T).FullName));

            T[] Arr = (T[])Enum.GetValues(src.GetType());
            int j = Array.IndexOf<T>(Arr, src) + 1;
            return (Arr.Length == j) ? Arr[0] : Arr[j];
        }
        #endregion

        #region of RegionPlot
        /// <summary>
        /// Two nulls or the same reference count as equal; otherwise elements are compared pairwise
        /// with the default comparer.
        /// </summary>
        public static bool ArraysEquals<T>(T[] a1, T[] a2)
        {
            if (a1 == a2)
                return true;

            if (a1 == null || a2 == null)
                return false;

            if (a1.Length != a2.Length)
                return false;

            EqualityComparer<T> comparer = EqualityComparer<T>.Default;

            for (int i = 0; i < a1.Length; i++)
            {
                if (!comparer.Equals(a1[i], a2[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// Each row goes through ArraysEquals, so a pair of null rows counts as equal.
        /// </summary>
        public static bool JaggedArraysEquals<T>(T[][] a1, T[][] a2)
        {
            if (a1 == a2)
                return true;

            if (a1 == null || a2 == null)
                return false;

            if (a1.Length != a2.Length)
                return false;

            for (int i = 0; i < a1.Length; i++)
            {
                if (!ArraysEquals(a1[i], a2[i])) return false;
            }

            return true;
        }

        /// <summary>
        /// A colour that is partly transparent and not black is written as #AARRGGBB, for example
        /// FromArgb(128,255,0,0) gives "#80FF0000". Other colours go to ColorTranslator.ToHtml,
        /// which drops alpha.
        /// </summary>
        public static string ColorToHtml(Color color)
        {
            if (color.A < 255 && (color.R > 0 || color.G > 0 || color.B > 0))
                return "#" + color.A.ToString("X2") + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2"); // ARGB

            return System.Drawing.ColorTranslator.ToHtml(color);
        }

        /// <summary>
        /// A nine-character string starting with '#' is read as AARRGGBB, so "#80FF0000" gives
        /// A=128, R=255. Anything else goes to ColorTranslator.FromHtml.
        /// </summary>
        public static System.Drawing.Color ColorFromHtml(string color)
        {
            if (color[0] == '#' && color.Length == 9)
                return Color.FromArgb(Convert.ToInt32(color.Substring(1, 2), 16), Convert.ToInt32(color.Substring(3, 2), 16), Convert.ToInt32(color.Substring(5, 2), 16), Convert.ToInt32(color.Substring(7, 2), 16)); // ARGB

            return System.Drawing.ColorTranslator.FromHtml(color);
        }

        /// <summary>
        /// Values from 0 to 360 pass unchanged, including 360. Others are reduced modulo 360, and
        /// negative results are shifted up: 725 gives 5, -30 gives 330, -360 gives 0.
        /// </summary>
        public static int NormalizeAngle(int angle)
        {
            if (angle < 0 || angle > 360)
            {
                angle = angle % 360;
                return angle + (angle < 0 ? 360 : 0);
            }
            return angle;
        }
        #endregion

        #region Data

        /// <summary>
        /// Formats offered for DataValue fields. DataLabelsSettings applies them through
        /// double.ToString in the invariant culture.
        /// </summary>
        public static string[] NumberFormats = new string[] { "0", "0.0", "0.00", "0.#", "0.##", "E2", "e2", "0.00E0", "0.##E0" };

        #endregion

        /// <summary>
        /// Percent formats leave out the exponent forms.
        /// </summary>
        public static string[] NumberFormatsPercent = new string[] { "0", "0.0", "0.00", "0.#", "0.##" };

        #region Infrastructure of log file and data directory
        /// <summary>  Instance property to define plugin data directory.  </summary>
        public static string DataDirectory = string.Empty;

        /// <summary>  Is log file creating enabled</summary>
        public static bool DebugLogEnabled = false;

        /// <summary>
        /// Stays empty if InitDataDirectory fails, which keeps logging off.
        /// </summary>
        static string LogFile = string.Empty;
        #endregion

        #region Trace and debug methods

        /// <summary>  Initialization of DataDirectory and LogFile static properties.  </summary>
        public static void Init()
        {
            InitDataDirectory();
            WriterManager.GlobalEnvironment.Init();
        }
        /// <summary>
        ///   Initialization of DataDirectory and LogFile static properties.
        /// </summary>
        private static void InitDataDirectory()
        {
            // Any failure is swallowed and DataDirectory and LogFile keep their empty defaults.
            try
            {
                string path = Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path);
                // Cuts the path at the first "plugin" and takes the parent directory of what
                // remains. If "plugin" is absent, Substring throws and the catch below applies.
                path = Path.GetDirectoryName(path.Substring(0, path.IndexOf("plugin")));
                // If that folder is the application's own folder, the per-user
                // ApplicationData\SMath folder is used instead.
                if (path == Path.GetDirectoryName(GlobalProfile.ApplicationPath))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SMath");
                }
                path = Path.Combine(path, "debug");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                Tools.DataDirectory = path;
                Tools.LogFile = Path.Combine(path, "PieChartRegion.log");
            }
            catch { }
        }

        internal static bool CanWrite(string path)
        {
            // Any exception from Demand is reported as not writable.
            FileIOPermission filepermission = new FileIOPermission(FileIOPermissionAccess.Write, path);
            try
            {
                filepermission.Demand();
                return true;
            }
            catch
            {
                return false;
            }
        }

        internal static void LogInfo(string format, params object[] args)
        {
            // Args are formatted before the call, so literal braces in format must be doubled.
            LogInfo(string.Format(format, args));
        }

        internal static void LogInfo(string text)
        {
            if (!DebugLogEnabled || string.IsNullOrEmpty(LogFile) || !CanWrite(LogFile)) return;
            // Appends one UTF-8 line prefixed with the local date and time.
            File.AppendAllText(LogFile, string.Format("{0} {1} {2}{3}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), text, Environment.NewLine), Encoding.UTF8);
        }
        #endregion
    }
}

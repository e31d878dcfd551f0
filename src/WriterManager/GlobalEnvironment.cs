/*
 * Holds the plugin's process-wide settings as static fields and persists them to two XML files
 * under a per-user data folder: settings.xml for options and styles.xml for paragraph and
 * character presets. Init must run first: it resolves the data and temp folders, then FromXml
 * loads the files, creating or upgrading them through ToXml when they are missing, and finally
 * registers the date and time field formats. If a folder cannot be resolved, its path fields are
 * set to empty strings and the dependent features (presets, spell check, logging, temp files)
 * quietly turn off. The class also holds read-only lookup tables for symbols and Latin/Greek
 * letter swapping, plus point/pixel conversion and an optional debug log.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Security.Permissions;
using System.Security.Cryptography;
using System.Reflection;
using System.Resources;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using SMath.Manager;

namespace WriterManager
{
    /// <summary>
    /// Every member is static, so values set by Init or FromXml are seen by all callers for the
    /// rest of the process.
    /// </summary>
    public static class GlobalEnvironment
    {
        /// <summary>
        /// Persisted as the "wrap-type" attribute of the region element, by enum name; FromXml
        /// parses it back ignoring case.
        /// </summary>
        public static WrapType DefaultWrap = WrapType.None;
        /// <summary>
        /// Stored as a fraction and written as a percentage, so 0.5 is saved as "50%" and read back
        /// as 50 / 100 = 0.5.
        /// </summary>
        public static double DefaultWrapRatio = 0.5d; //Used only for WrapType.PercentBased.
        public static bool AlignToMargins = false;

        /// <summary>
        /// Saved and restored as the "html-img" attribute of the clipboard element.
        /// </summary>
        public static ImageSharingMode HtmlImgToClipboard = ImageSharingMode.TemporaryFile;

        public static FormToolbar Toolbar;
        /// <summary>
        /// Init adds two entries to this dictionary, "date" and "time", both under the "Date/Time"
        /// group.
        /// </summary>
        public static FieldDictionary FieldDictionary = new FieldDictionary();

        #region File IO

        // application data directory
        public static string DataDirectory;
        // global settings configuration file
        public static string SettingsFile;
        // global styles configuration file
        public static string StylesFile;

        /// <summary>
        /// Set by InitTempDirectory to a WriterManager folder under the system temp path, or to an
        /// empty string if that folder cannot be prepared.
        /// </summary>
        public static string TempDirectory;
        #endregion File IO

        #region SpellChecking
        /// <summary>
        /// This value, not SpellCheck, is the one saved as spellcheck/enabled and restored by
        /// FromXml.
        /// </summary>
        public static bool DefaultSpellCheck = true;
        public static bool SpellCheck;
        public static string SpellDirectory;
        public static bool UseSpellEngine;
        // language file pairs
        public static Dictionary<string, string[]> HunsLanguages;
        public static Dictionary<string, string> ThesLanguages;
        public static Dictionary<string, string> HyphLanguages;
        #endregion SpellChecking

        #region Styles and Presets
        /// <summary>
        /// A one-element list; FromXml copies it whenever it has to build a fresh preset list, so
        /// this is the fallback preset set.
        /// </summary>
        public static readonly List<Style> BaseStyles = new List<Style>(new Style[]{
            new Style("Normal Text", "normal", "Arial", 10.0f, FontStyle.Regular, Color.Black, 1.15f) });
        /// <summary>
        /// Starts as the same list instance as BaseStyles; FromXml puts a new list here on every
        /// path except the early return for an empty DataDirectory.
        /// </summary>
        public static List<Style> CustomStyles = GlobalEnvironment.BaseStyles;
        #endregion Styles and Presets

        #region Symbols and Letters
        /// <summary>
        /// Keys are one-character strings and values are their display names; the keys must be
        /// distinct or the initializer throws when the class is first used.
        /// </summary>
        public static readonly Dictionary<string, string> Symbols = new Dictionary<string,string>
        {
            //Each symbol is mapped to its description.

            { "·",  "Middle Dot" },
            { "×",  "Multiplication Sign" },
            { "÷",  "Division Sign" },
            { "−",  "Minus Sign" },
            { "≅",  "Approximately Equal To" },
            { "‰",  "Per Mille Sign" },

            { "∂",  "Partial Differential" },
            { "∆",  "Increment" },
            { "∇",  "Nabla" },
            { "∑",  "N-ary Summation" },
            { "∫",  "Integral" },
            { "∮",  "Contour Integral" },
            { "∀",  "For All" },
            { "∈",  "Element Of" },
            { "∉",  "Not An Element Of" },
            { "∃",  "There Exists" },
            { "∄",  "There Does Not Exist" },

            { "…",  "Horizontal Ellipsis" },
            
            { "→",  "Rightwards Arrow" },
            { "←",  "Leftwards Arrow" },
            { "↔",  "Left Right Arrow" },
            { "⇒",  "Rightwards Double Arrow" },
            { "⇐",  "Leftwards Double Arrow" },
            { "⇔",  "Left Right Double Arrow" },

            { "Ø",  "Diameter Sign" },
            { "Ω",  "Ohm Sign" },
            { "©",  "Copyright Sign" },
            { "®",  "Registered Sign" },
            { "™",  "Trade Mark Sign" },
            { "•",  "Bullet" },
        };

        /// <summary>
        /// The map works in both directions: the first half sends Latin letters to Greek and the
        /// second half sends each Greek letter back, so swapping a character twice returns it
        /// unchanged (e.g. 'q' to 'θ' to 'q'). Only these keys are present, so callers need to
        /// handle characters such as 'j', 'v' or final sigma that have no entry. A duplicate key
        /// would make class initialization fail.
        /// </summary>
        public static readonly Dictionary<char, char> GreekSwapMap = new Dictionary<char, char>
        {
            //The following map swap one symbol with another for each character index.
            //1st element = common English character, 2nd element = corresponding Greek character. 

            { 'a', 'α' },
            { 'A', 'Α' },
            { 'b', 'β' },
            { 'B', 'Β' },
            { 'g', 'γ' },
            { 'G', 'Γ' },
            { 'd', 'δ' },
            { 'D', 'Δ' },
            { 'e', 'ε' },
            { 'E', 'Ε' },
            { 'z', 'ζ' },
            { 'Z', 'Ζ' },
            { 'h', 'η' },
            { 'H', 'Η' },
            { 'q', 'θ' },
            { 'Q', 'Θ' },
            { 'i', 'ι' },
            { 'I', 'Ι' },
            { 'k', 'κ' },
            { 'K', 'Κ' },
            { 'l', 'λ' },
            { 'L', 'Λ' },
            { 'm', 'μ' },
            { 'M', 'Μ' },
            { 'n', 'ν' },
            { 'N', 'Ν' },
            { 'x', 'ξ' },
            { 'X', 'Ξ' },
            { 'o', 'ο' },
            { 'O', 'Ο' },
            { 'p', 'π' },
            { 'P', 'Π' },
            { 'r', 'ρ' },
            { 'R', 'Ρ' },
            { 's', 'σ' },
            { 'S', 'Σ' },
            { 't', 'τ' },
            { 'T', 'Τ' },
            { 'u', 'υ' },
            { 'U', 'Υ' },
            { 'f', 'φ' },
            { 'F', 'Φ' },
            { 'c', 'χ' },
            { 'C', 'Χ' },
            { 'y', 'ψ' },
            { 'Y', 'Ψ' },
            { 'w', 'ω' },
            { 'W', 'Ω' },

            { 'α', 'a' },
            { 'Α', 'A' },
            { 'β', 'b' },
            { 'Β', 'B' },
            { 'γ', 'g' },
            { 'Γ', 'G' },
            { 'δ', 'd' },
            { 'Δ', 'D' },
            { 'ε', 'e' },
            { 'Ε', 'E' },
            { 'ζ', 'z' },
            { 'Ζ', 'Z' },
            { 'η', 'h' },
            { 'Η', 'H' },
            { 'θ', 'q' },
            { 'Θ', 'Q' },
            { 'ι', 'i' },
            { 'Ι', 'I' },
            { 'κ', 'k' },
            { 'Κ', 'K' },
            { 'λ', 'l' },
            { 'Λ', 'L' },
            { 'μ', 'm' },
            { 'Μ', 'M' },
            { 'ν', 'n' },
            { 'Ν', 'N' },
            { 'ξ', 'x' },
            { 'Ξ', 'X' },
            { 'ο', 'o' },
            { 'Ο', 'O' },
            { 'π', 'p' },
            { 'Π', 'P' },
            { 'ρ', 'r' },
            { 'Ρ', 'R' },
            { 'σ', 's' },
            { 'Σ', 'S' },
            { 'τ', 't' },
            { 'Τ', 'T' },
            { 'υ', 'u' },
            { 'Υ', 'U' },
            { 'φ', 'f' },
            { 'Φ', 'F' },
            { 'χ', 'c' },
            { 'Χ', 'C' },
            { 'ψ', 'y' },
            { 'Ψ', 'Y' },
            { 'ω', 'w' },
            { 'Ω', 'W' }
        };
        #endregion Symbols and Letters

        #region Externals and Debug

        /// <summary>
        /// Turned on only by the "enable-log" attribute of the develop element; LogInfo writes
        /// nothing while it is false.
        /// </summary>
        internal static bool DebugLogEnabled = false;

        /// <summary>
        /// Becomes true only when the "respect-my-authoritah" value in settings.xml hashes to the
        /// digest that FromXml checks.
        /// </summary>
        internal static bool PowerModeEnabled = false;
        /// <summary>
        /// Keeps the accepted plain value so that ToXml can write it back unchanged; otherwise it
        /// is empty.
        /// </summary>
        internal static string PowerModePWD = string.Empty;

        /// <summary>
        /// An empty value disables LogInfo; InitDataDirectory points it at log.txt in the data
        /// folder.
        /// </summary>
        internal static string LogFile = string.Empty;

        #endregion Externals and Debug

        #region Init

        /*
         * GlobalProfile.ResourcesPath only works if WriterManager is loaded from an extern entry-point.
         * During the debug, the class refers to MathRegion instance and the path point to an unuseful
         * folder under MathRegion. For code consistence, assembly CodeBase was used to get the root path.
         */
        private static void InitDataDirectory()
        {
            // The CodeBase URI is turned into a local path and unescaped (for example %20 becomes
            // a space), then cut just before the last "plugin" occurrence, so a path like
            // .../SMath/plugins/x/WriterManager.dll becomes .../SMath. If "plugin" is absent,
            // LastIndexOf returns -1 and Substring throws, which takes the catch branch and leaves
            // every path empty.
            try
            {
                // get current assembly path and escape relative preffix
                string asmpath = Uri.UnescapeDataString(new UriBuilder(Assembly.GetExecutingAssembly().CodeBase).Path);
                // get actual dir path to last 'plugin' instance and stripe off earlier
                asmpath = Path.GetDirectoryName(asmpath.Substring(0, asmpath.LastIndexOf("plugin")));

                // when running within the debugger the current appdata location is redefined
                if (asmpath == Path.GetDirectoryName(GlobalProfile.ApplicationPath))
                {
                    // Applies only when the folder found above is the host application's own
                    // directory; the data then goes under the roaming application-data folder.
                    asmpath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "SMath");
                }

                // All per-user files live in this subfolder, which is created on first use.
                string dir = Path.Combine(asmpath, "WriterManager");
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // These assignments happen only after the folder exists, so any non-empty
                // DataDirectory points at a real directory.
                DataDirectory = dir;
                SettingsFile = Path.Combine(dir, "settings.xml");
                StylesFile = Path.Combine(dir, "styles.xml");
                SpellDirectory = Path.Combine(dir, "SpellCheck");
                LogFile = Path.Combine(dir, "log.txt");
            }
            catch
            {
                // keep the app running but disable the preset load, configuration and spell check.
                DataDirectory = String.Empty;
                // The empty strings set here are exactly what ToXml, FromXml and LogInfo test for
                // before touching any file.
                SettingsFile = String.Empty;
                StylesFile = String.Empty;
                SpellDirectory = String.Empty;
                LogFile = String.Empty;
            }
        }
        private static void InitTempDirectory()
        {
            // Runs independently of InitDataDirectory, so a temp-folder failure affects only
            // TempDirectory.
            try
            {
                // The same folder is reused across sessions.
                string path = Path.Combine(Path.GetTempPath(), "WriterManager");
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                //Clean temporary files.
                if (!Clipboard.ContainsData("SMath.WriterData"))
                {
                    // Every top-level file is deleted unless the clipboard holds data in the
                    // custom format, because pasted content may still refer to files in this
                    // folder. Only files are removed; subfolders are left in place. A locked file
                    // or a clipboard access error lands in the catch and disables the folder.
                    DirectoryInfo di = new DirectoryInfo(path);
                    foreach (FileInfo file in di.GetFiles())
                    {
                        file.Delete();
                    }
                }

                // Assigned only after creation and cleanup succeed.
                TempDirectory = path;
            }
            catch
            {
                // disable image sharing, temporary images cache purge and temporary file save for external styling.
                TempDirectory = String.Empty;
            }
        }

        /// <summary>
        /// Must be called before the settings are used: FromXml relies on the paths set by
        /// InitDataDirectory, and the field entries below are added once per call.
        /// </summary>
        public static void Init()
        {
            InitDataDirectory();
            InitTempDirectory();

            // Loads settings and presets, or writes first-run defaults when settings.xml is
            // missing.
            FromXml();

            // The formatter swaps month and weekday names into the pattern as quoted literals
            // taken from the current culture and title-cased, then formats the rest with the
            // invariant culture. Under Italian, for instance, "d MMMM yyyy" becomes "d 'Marzo'
            // yyyy" in March, so the names are localized while '/' and ':' stay literal. The
            // four-letter patterns are replaced before the three-letter ones, so "MMMM" is never
            // half-consumed by the "MMM" step, and "MM" or "dd" are left alone.
            Func<string, string> dateFormatter = format =>
            {
                // Wrapping the name in single quotes makes it a literal in the final custom format
                // string, so its letters are not read as format specifiers.
                string f = format.Replace("MMMM", CultureInfo.CurrentCulture.TextInfo.ToTitleCase(String.Format("'{0:MMMM}'", DateTime.Now)));
                f = f.Replace("MMM", CultureInfo.CurrentCulture.TextInfo.ToTitleCase(String.Format("'{0:MMM}'", DateTime.Now)));
                f = f.Replace("dddd", CultureInfo.CurrentCulture.TextInfo.ToTitleCase(String.Format("'{0:dddd}'", DateTime.Now)));
                f = f.Replace("ddd", CultureInfo.CurrentCulture.TextInfo.ToTitleCase(String.Format("'{0:ddd}'", DateTime.Now)));
                // The invariant culture supplies the numeric parts and separators, and AM/PM for
                // "tt" in the time patterns.
                return String.Format(CultureInfo.InvariantCulture, "{0:" + f + "}", DateTime.Now);
            };

            // The typographic apostrophe in "MMMM ’yy" is not a quote character in .NET format
            // strings, so it is printed as is.
            string[] dates = { "dd/MM/yyyy", "dddd d MMMM yyyy", "d MMMM yyyy", "dd-MM-yyyy", "yyyy-MM-dd", "dd.MM.yyyy", "MMMM ’yy", "MM/dd/yy HH:mm", "MM/dd/yy HH:mm:ss" };
            string[] times = { "HH:mm", "HH:mm:ss", "H:mm", "H:mm:ss", "h:mm tt", "h:mm:ss tt" };
            // Both entries share the same formatter; only their format lists differ.
            FieldDictionary.AddEntry(new FieldDictionaryEntry("Date/Time", "date", dates, true, dateFormatter));
            FieldDictionary.AddEntry(new FieldDictionaryEntry("Date/Time", "time", times, true, dateFormatter));
        }
        /// <summary>
        /// Holds no resources, so there is nothing to release.
        /// </summary>
        public static void Dispose()
        {
        }
        #endregion Init

        #region Presets

        /// <summary>
        /// Overwrites both settings.xml and styles.xml entirely with the current in-memory values.
        /// The files are created by XmlWriter, so an I/O error propagates to the caller.
        /// </summary>
        public static void ToXml()
        {
            //Cannot save settings as the environment was not initialized.
            if (GlobalEnvironment.DataDirectory == string.Empty)
            {
                return;
            }

            // Written as the root "version" attribute in both files; FromXml does not read it.
            string ver = "0.3";

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(GlobalEnvironment.SettingsFile, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("settings");
                writer.WriteAttributeString("version", ver);

                writer.WriteStartElement("clipboard");
                // Enum values are written by name, e.g. "TemporaryFile".
                writer.WriteAttributeString("html-img", string.Format("{0}", GlobalEnvironment.HtmlImgToClipboard));
                writer.WriteEndElement();

                writer.WriteStartElement("region");
                writer.WriteAttributeString("wrap-type", string.Format("{0}", GlobalEnvironment.DefaultWrap));
                // The invariant culture keeps the decimal point, so 0.125 is written as "12.5%" in
                // any locale.
                writer.WriteAttributeString("custom-width", string.Format(CultureInfo.InvariantCulture, "{0}%", GlobalEnvironment.DefaultWrapRatio * 100d));
                // Booleans are written in lowercase; Boolean.Parse on reading ignores case.
                writer.WriteAttributeString("margin-align", GlobalEnvironment.AlignToMargins.ToString().ToLowerInvariant());
                writer.WriteEndElement();

                writer.WriteStartElement("spellcheck");
                writer.WriteAttributeString("enabled", GlobalEnvironment.DefaultSpellCheck.ToString().ToLowerInvariant());
                writer.WriteEndElement();

                // The develop element is written only when at least one of its flags is set, and
                // each attribute only when its own flag is on. FromXml leaves both flags at false
                // when they are absent.
                if (GlobalEnvironment.DebugLogEnabled || GlobalEnvironment.PowerModeEnabled)
                {
                    writer.WriteStartElement("develop");
                    if (GlobalEnvironment.DebugLogEnabled)
                    {
                        writer.WriteAttributeString("enable-log", GlobalEnvironment.DebugLogEnabled.ToString().ToLowerInvariant());
                    }
                    if (GlobalEnvironment.PowerModeEnabled)
                    {
                        // The accepted plain value is written back so that the next FromXml can
                        // verify it again.
                        writer.WriteAttributeString("respect-my-authoritah", GlobalEnvironment.PowerModePWD);
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
            // Uses the same indented writer settings as settings.xml.
            using (XmlWriter writer = XmlWriter.Create(GlobalEnvironment.StylesFile, settings))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("styles");
                writer.WriteAttributeString("version", ver);

                // Each preset becomes a style element holding a character child followed by a
                // paragraph child; FromXml depends on that order.
                foreach (Style style in GlobalEnvironment.CustomStyles)
                {
                    writer.WriteStartElement("style");
                        writer.WriteAttributeString("name", style.Name);
                        writer.WriteAttributeString("class", style.Class);

                        writer.WriteStartElement("character");
                        Font font = style.Font;
                        writer.WriteAttributeString("font-family", string.Format(CultureInfo.InvariantCulture, "{0}", font.FontFamily.Name));
                        // Sizes carry a "pt" suffix, which the reader strips, e.g. "10pt".
                        writer.WriteAttributeString("font-size", string.Format(CultureInfo.InvariantCulture, "{0}pt", font.SizeInPoints));
                        writer.WriteAttributeString("bold", font.Bold.ToString().ToLowerInvariant());
                        writer.WriteAttributeString("italic", font.Italic.ToString().ToLowerInvariant());
                        writer.WriteAttributeString("underline", font.Underline.ToString().ToLowerInvariant());
                        writer.WriteAttributeString("strikethrough", font.Strikeout.ToString().ToLowerInvariant());
                        // ColorTranslator writes known colors by name and others as #RRGGBB, and
                        // FromHtml reads both forms.
                        writer.WriteAttributeString("color", ColorTranslator.ToHtml(style.FontColor));
                        writer.WriteAttributeString("highlight-color", ColorTranslator.ToHtml(style.HighlightColor));
                        string va = "baseline";
                        // Subscript is tested first, so a value with both vertical flags is saved
                        // as "subscript"; a value with neither is saved as "baseline".
                        if ((style.VerticalAlign & StyleType.Subscript) == StyleType.Subscript)
                        {
                            va = "subscript";
                        }
                        else if ((style.VerticalAlign & StyleType.Superscript) == StyleType.Superscript)
                        {
                            va = "superscript";
                        }
                        writer.WriteAttributeString("vertical-align", va);
                        writer.WriteEndElement();

                        writer.WriteStartElement("paragraph");
                        string ha = "left";
                        // Center, right and justify are tested in that order; anything else,
                        // including left alignment, is saved as "left".
                        if ((style.HorizontalAlign & StyleType.CenterAlignment) == StyleType.CenterAlignment)
                        {
                            ha = "center";
                        }
                        else if ((style.HorizontalAlign & StyleType.RightAlignment) == StyleType.RightAlignment)
                        {
                            ha = "right";
                        }
                        else if ((style.HorizontalAlign & StyleType.JustifyAlignment) == StyleType.JustifyAlignment)
                        {
                            ha = "justify";
                        }
                        writer.WriteAttributeString("align", ha);
                        writer.WriteAttributeString("space-before", string.Format(CultureInfo.InvariantCulture, "{0}pt", style.SpaceBefore));
                        writer.WriteAttributeString("space-after", string.Format(CultureInfo.InvariantCulture, "{0}pt", style.SpaceAfter));
                        writer.WriteAttributeString("space-style-continuous", style.NoSpacingOnSameStyle.ToString().ToLowerInvariant());
                        // The suffix records the mode: exact spacing goes out in points (e.g.
                        // "14pt"), and relative spacing as a percentage of the stored factor (1.5
                        // becomes "150%"). FromXml picks the mode by looking for "%".
                        if (style.IsExactLineSpacing)
                        {
                            writer.WriteAttributeString("line-spacing", string.Format(CultureInfo.InvariantCulture, "{0}pt", style.LineSpacing));
                        }
                        else
                        {
                            writer.WriteAttributeString("line-spacing", string.Format(CultureInfo.InvariantCulture, "{0}%", style.LineSpacing * 100f));
                        }
                        writer.WriteAttributeString("indent", string.Format(CultureInfo.InvariantCulture, "{0}pt", style.Indent));
                        // Formatted with "{0}", so a null NextStyle is written as an empty string,
                        // which FromXml then skips.
                        writer.WriteAttributeString("next-style", string.Format("{0}", style.NextStyle));
                        writer.WriteEndElement();
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }
        /// <summary>
        /// Has four outcomes: do nothing when there is no data folder; create default files when
        /// settings.xml is missing; upgrade from the older single-file format when only styles.xml
        /// is missing; otherwise read both files. Parse errors and missing required attributes
        /// throw out of this method, since nothing here catches them.
        /// </summary>
        public static void FromXml()
        {
            if (GlobalEnvironment.DataDirectory == string.Empty)
            {
                return;
            }

            // create new configuration files and exit if no configuration file exist
            if (!File.Exists(GlobalEnvironment.SettingsFile))
            {
                // On first run the presets are a copy of BaseStyles, and ToXml saves them together
                // with the current static defaults.
                GlobalEnvironment.CustomStyles = new List<Style>(GlobalEnvironment.BaseStyles);
                GlobalEnvironment.ToXml();
                return;
            }

            // backward compatibility with format 0.2b
            if (!File.Exists(GlobalEnvironment.StylesFile))
            {
                // Only the first style element of the old settings.xml is carried over, onto the
                // first preset. ToXml then rewrites settings.xml from the in-memory options, which
                // this path has not loaded from the file.
                GlobalEnvironment.CustomStyles = new List<Style>(GlobalEnvironment.BaseStyles);
                using (XmlReader reader = XmlReader.Create(GlobalEnvironment.SettingsFile))
                {
                    // Every attribute read in this block is required: a missing one makes
                    // Boolean.Parse, Single.Parse or Equals throw.
                    while (reader.Read())
                    {
                        // read either current global settings or fallback to match the first default style
                        if (reader.Name.Equals("style"))
                        {
                            FontStyle style = FontStyle.Regular;
                            // Each true flag is ORed in, so bold plus italic gives FontStyle.Bold
                            // | FontStyle.Italic.
                            if (Boolean.Parse(reader.GetAttribute("bold")))
                            {
                                style |= FontStyle.Bold;
                            }
                            if (Boolean.Parse(reader.GetAttribute("italic")))
                            {
                                style |= FontStyle.Italic;
                            }
                            if (Boolean.Parse(reader.GetAttribute("underline")))
                            {
                                style |= FontStyle.Underline;
                            }
                            if (Boolean.Parse(reader.GetAttribute("strikethrough")))
                            {
                                style |= FontStyle.Strikeout;
                            }
                            GlobalEnvironment.CustomStyles[ 0 ].FontFamily = reader.GetAttribute("font-family");
                            // The old format stores a bare number here, unlike paragraph-indent
                            // below, which may carry a "pt" suffix.
                            GlobalEnvironment.CustomStyles[ 0 ].FontSize = Single.Parse(reader.GetAttribute("font-size"), NumberStyles.Float, CultureInfo.InvariantCulture);
                            GlobalEnvironment.CustomStyles[ 0 ].FontStyle = style;
                            GlobalEnvironment.CustomStyles[ 0 ].FontColor = ColorTranslator.FromHtml(reader.GetAttribute("font-color"));
                            GlobalEnvironment.CustomStyles[ 0 ].HighlightColor = ColorTranslator.FromHtml(reader.GetAttribute("highlight-color"));
                            if (reader.GetAttribute("vertical-align").Equals("subscript", StringComparison.InvariantCultureIgnoreCase))
                            {
                                GlobalEnvironment.CustomStyles[ 0 ].VerticalAlign = StyleType.Subscript;
                            }
                            else if (reader.GetAttribute("vertical-align").Equals("superscript", StringComparison.InvariantCultureIgnoreCase))
                            {
                                GlobalEnvironment.CustomStyles[ 0 ].VerticalAlign = StyleType.Superscript;
                            }
                            else
                            {
                                GlobalEnvironment.CustomStyles[ 0 ].VerticalAlign = StyleType.None;
                            }
                            // A value other than the four names leaves HorizontalAlign as it was.
                            String ha = reader.GetAttribute("paragraph-align");
                            if (ha.Equals("left", StringComparison.InvariantCultureIgnoreCase))
                            {
                                GlobalEnvironment.CustomStyles[ 0 ].HorizontalAlign = StyleType.LeftAlignment;
                            }
                            else if (ha.Equals("center", StringComparison.InvariantCultureIgnoreCase))
                            {
                                GlobalEnvironment.CustomStyles[ 0 ].HorizontalAlign = StyleType.CenterAlignment;
                            }
                            else if (ha.Equals("right", StringComparison.InvariantCultureIgnoreCase))
                            {
                                GlobalEnvironment.CustomStyles[ 0 ].HorizontalAlign = StyleType.RightAlignment;
                            }
                            else if (ha.Equals("justify", StringComparison.InvariantCultureIgnoreCase))
                            {
                                GlobalEnvironment.CustomStyles[ 0 ].HorizontalAlign = StyleType.JustifyAlignment;
                            }
                            // For example "12pt" becomes 12.
                            GlobalEnvironment.CustomStyles[ 0 ].Indent = Single.Parse(reader.GetAttribute("paragraph-indent").Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                            // Applied after highlight-color, so background-color is the value that
                            // remains.
                            GlobalEnvironment.CustomStyles[ 0 ].HighlightColor = ColorTranslator.FromHtml(reader.GetAttribute("background-color"));
                            break;
                        }
                    }
                }
                // Rewrites both files in the current format, so this path runs only once.
                GlobalEnvironment.ToXml();
                return;
            }

            // Only start elements are handled; unknown element names, including the root, are
            // skipped.
            using (XmlReader global = XmlReader.Create(GlobalEnvironment.SettingsFile))
            {
                while (global.Read())
                {
                    if (global.NodeType == XmlNodeType.Element)
                    {
                        // Attributes read without a null check (html-img, wrap-type, margin-align,
                        // enabled) are required once their element is present.
                        switch (global.Name)
                        {
                            case "clipboard":
                                // Matching ignores case, so "temporaryfile" is accepted.
                                GlobalEnvironment.HtmlImgToClipboard = (ImageSharingMode)Enum.Parse(typeof(ImageSharingMode), global.GetAttribute("html-img"), true);
                                break;
                            case "region":
                                GlobalEnvironment.DefaultWrap = (WrapType)Enum.Parse(typeof(WrapType), global.GetAttribute("wrap-type"), true);
                                GlobalEnvironment.AlignToMargins = Boolean.Parse(global.GetAttribute("margin-align"));
                                if (global.GetAttribute("custom-width") != null)
                                {
                                    // The trailing '%' is trimmed before parsing and the result
                                    // divided by 100, so "50%" gives 0.5; if the attribute is
                                    // absent the current ratio is kept.
                                    GlobalEnvironment.DefaultWrapRatio = Double.Parse(global.GetAttribute("custom-width").Trim('%'), NumberStyles.Float, CultureInfo.InvariantCulture) / 100d;
                                }
                                break;
                            case "spellcheck":
                                // Only the default is restored; SpellCheck is not set here.
                                GlobalEnvironment.DefaultSpellCheck = Boolean.Parse(global.GetAttribute("enabled"));
                                break;
                            case "develop":

                                // Both develop attributes are optional and change their flag only
                                // when present.
                                if (global.GetAttribute("enable-log") != null)
                                {
                                    GlobalEnvironment.DebugLogEnabled = Boolean.Parse(global.GetAttribute("enable-log"));
                                }

                                if (global.GetAttribute("respect-my-authoritah") != null)
                                {
                                    // The UTF-8 bytes of the value are hashed with SHA-256 and
                                    // turned into lowercase hex, two digits per byte, giving 64
                                    // characters. Power mode is switched on only when this string
                                    // equals the fixed digest below; a different value leaves both
                                    // fields unchanged.
                                    String cmd = global.GetAttribute("respect-my-authoritah");

                                    //don't store this information in plain text
                                    byte[] bytes = Encoding.UTF8.GetBytes(cmd);
                                    SHA256Managed sha256 = new SHA256Managed();
                                    StringBuilder builder = new StringBuilder();
                                    foreach (var code in sha256.ComputeHash(bytes))
                                    {
                                        builder.AppendFormat("{0:x2}", code);
                                    }
                                    String rmah = builder.ToString();

                                    // An ordinal-style exact match; a digest in uppercase hex
                                    // would not match.
                                    if (rmah.Equals("b66e053137a64d647e5afa7b99fbddae388d2c2210c9b839efab47efad9a56f3", StringComparison.InvariantCulture))
                                    {
                                        GlobalEnvironment.PowerModeEnabled = true;
                                        GlobalEnvironment.PowerModePWD = cmd;
                                    }
                                }
                                break;
                        }
                    }
                }
            }

            // Runs only after settings.xml was read without error.
            using (XmlReader styles = XmlReader.Create(GlobalEnvironment.StylesFile))
            {
                // The list is replaced before any style is parsed, so a styles file with no style
                // elements leaves no presets at all.
                GlobalEnvironment.CustomStyles = new List<Style>();
                while (styles.Read())
                {
                    if (styles.NodeType == XmlNodeType.Element)
                    {
                        switch (styles.Name)
                        {
                            case "style":
                                // ReadToFollowing searches the rest of the document, not only this
                                // style, so each style must contain a character element and then a
                                // paragraph element. Otherwise values are taken from a later
                                // style, and that later style's own start tag is passed over and
                                // never added. Attributes that are missing or empty keep whatever
                                // the Style constructor set.
                                Style style = new Style(styles.GetAttribute("name"), styles.GetAttribute("class"));
                                // Character properties
                                if (styles.ReadToFollowing("character"))
                                {
                                    // GetAttribute here reads from the character element the
                                    // reader is now on.
                                    String fontProp;
                                    FontStyle fontStyle = FontStyle.Regular;
                                    fontProp = styles.GetAttribute("font-family");
                                    if (!String.IsNullOrEmpty(fontProp))
                                    {
                                        style.FontFamily = fontProp;
                                    }
                                    fontProp = styles.GetAttribute("font-size");
                                    if (!String.IsNullOrEmpty(fontProp))
                                    {
                                        // The "pt" suffix is removed before parsing with the
                                        // invariant culture, so "10.5pt" gives 10.5.
                                        style.FontSize = Single.Parse(fontProp.Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                                    }
                                    fontProp = styles.GetAttribute("bold");
                                    if (!String.IsNullOrEmpty(fontProp) && Boolean.Parse(fontProp))
                                    {
                                        fontStyle |= FontStyle.Bold;
                                    }
                                    fontProp = styles.GetAttribute("italic");
                                    if (!String.IsNullOrEmpty(fontProp) && Boolean.Parse(fontProp))
                                    {
                                        fontStyle |= FontStyle.Italic;
                                    }
                                    fontProp = styles.GetAttribute("underline");
                                    if (!String.IsNullOrEmpty(fontProp) && Boolean.Parse(fontProp))
                                    {
                                        fontStyle |= FontStyle.Underline;
                                    }
                                    fontProp = styles.GetAttribute("strikethrough");
                                    if (!String.IsNullOrEmpty(fontProp) && Boolean.Parse(fontProp))
                                    {
                                        fontStyle |= FontStyle.Strikeout;
                                    }
                                    // Always assigned, so a character element with no true flags
                                    // produces FontStyle.Regular.
                                    style.FontStyle = fontStyle;
                                    // An unrecognized non-empty value resets vertical alignment to
                                    // none, while an empty or missing one keeps the constructor's
                                    // value.
                                    String alignVertical = styles.GetAttribute("vertical-align");
                                    if (!String.IsNullOrEmpty(alignVertical))
                                    {
                                        if (alignVertical.Equals("subscript", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            style.VerticalAlign = StyleType.Subscript;
                                        }
                                        else if (alignVertical.Equals("superscript", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            style.VerticalAlign = StyleType.Superscript;
                                        }
                                        else
                                        {
                                            style.VerticalAlign = StyleType.None;
                                        }
                                    }
                                    fontProp = styles.GetAttribute("color");
                                    if (!String.IsNullOrEmpty(fontProp))
                                    {
                                        style.FontColor = ColorTranslator.FromHtml(fontProp);
                                    }
                                    fontProp = styles.GetAttribute("highlight-color");
                                    if (!String.IsNullOrEmpty(fontProp))
                                    {
                                        style.HighlightColor = ColorTranslator.FromHtml(fontProp);
                                    }
                                }
                                // Paragraph properties
                                if (styles.ReadToFollowing("paragraph"))
                                {
                                    String paragraphProp;
                                    paragraphProp = styles.GetAttribute("align");
                                    // An unrecognized value leaves horizontal alignment unchanged.
                                    if (!String.IsNullOrEmpty(paragraphProp))
                                    {
                                        if (paragraphProp.Equals("left", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            style.HorizontalAlign = StyleType.LeftAlignment;
                                        }
                                        else if (paragraphProp.Equals("center", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            style.HorizontalAlign = StyleType.CenterAlignment;
                                        }
                                        else if (paragraphProp.Equals("right", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            style.HorizontalAlign = StyleType.RightAlignment;
                                        }
                                        else if (paragraphProp.Equals("justify", StringComparison.InvariantCultureIgnoreCase))
                                        {
                                            style.HorizontalAlign = StyleType.JustifyAlignment;
                                        }
                                    }
                                    paragraphProp = styles.GetAttribute("indent");
                                    if (!String.IsNullOrEmpty(paragraphProp))
                                    {
                                        style.Indent = Single.Parse(paragraphProp.Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                                    }
                                    paragraphProp = styles.GetAttribute("space-before");
                                    if (!String.IsNullOrEmpty(paragraphProp))
                                    {
                                        style.SpaceBefore = Single.Parse(paragraphProp.Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                                    }
                                    paragraphProp = styles.GetAttribute("space-after");
                                    if (!String.IsNullOrEmpty(paragraphProp))
                                    {
                                        style.SpaceAfter = Single.Parse(paragraphProp.Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                                    }
                                    paragraphProp = styles.GetAttribute("line-spacing");
                                    if (!String.IsNullOrEmpty(paragraphProp))
                                    {
                                        // A "%" marks a relative factor ("115%" gives 1.15); any
                                        // other value is read as exact points with "pt" removed
                                        // ("14pt" gives 14).
                                        if (paragraphProp.Contains("%"))
                                        {
                                            style.IsExactLineSpacing = false;
                                            style.LineSpacing = Single.Parse(paragraphProp.Replace("%", ""), NumberStyles.Float, CultureInfo.InvariantCulture) / 100f;
                                        }
                                        else
                                        {
                                            style.IsExactLineSpacing = true;
                                            style.LineSpacing = Single.Parse(paragraphProp.Replace("pt", ""), NumberStyles.Float, CultureInfo.InvariantCulture);
                                        }
                                    }
                                    paragraphProp = styles.GetAttribute("next-style");
                                    if (!String.IsNullOrEmpty(paragraphProp))
                                    {
                                        style.NextStyle = paragraphProp;
                                    }
                                }
                                // After this, the outer Read continues past the paragraph element
                                // to the next style.
                                GlobalEnvironment.CustomStyles.Add(style);
                                break;
                        }
                    }
                }
            }
        }
        #endregion Presets

        #region Unit Conversion

        /// <summary>
        /// Assumes 96 pixels per inch and 72 points per inch, whatever the actual display DPI.
        /// </summary>
        public static int PointsToPixels(Single points)
        {
            // The cast truncates toward zero: 10pt gives 13.33, which becomes 13 pixels.
            return (int)(points * 96f / 72f);
        }
        /// <summary>
        /// Returns an exact float with no rounding, so 13 pixels gives 9.75pt. Because of the
        /// truncation above, a round trip from points may not return the starting value.
        /// </summary>
        public static Single PixelsToPoints(int pixels)
        {
            return pixels * 72f / 96f;
        }

        #endregion Unit Conversion

        #region Debug and Logging

        /// <summary>
        /// Makes a code access security demand for write access to the path; any exception from the
        /// demand, whatever its cause, is reported as false.
        /// </summary>
        internal static bool CanWrite(string path)
        {
            FileIOPermission f = new FileIOPermission(FileIOPermissionAccess.Write, path);
            try
            {
                // Demand throws when the permission is not granted.
                f.Demand();
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// The message is formatted before LogInfo checks whether logging is on, so a bad format
        /// string throws even when logging is disabled.
        /// </summary>
        internal static void LogInfo(string format, params object[] args)
        {
            LogInfo(string.Format(format, args));
        }
        internal static void LogInfo(string text)
        {
            // Logging needs the flag set, a log path, and a successful write-permission check, all
            // at once.
            if (!DebugLogEnabled || String.IsNullOrEmpty(LogFile) || !CanWrite(LogFile))
            {
                return;
            }
            // Each call appends one UTF-8 line made of the short date, the long time, and the
            // text, in the current culture. An I/O error during the append is not caught.
            File.AppendAllText(LogFile, String.Format("{0} {1} {2}{3}", DateTime.Now.ToShortDateString(), DateTime.Now.ToLongTimeString(), text, Environment.NewLine), Encoding.UTF8);
        }

        #endregion
    }
}

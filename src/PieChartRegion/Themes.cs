/*
 * Supplies the chart colour themes and the colour arithmetic behind them. A fixed list mixes plain
 * ThemeInfo (the colour wheel), ThemeColors with a repeating palette, and ThemeHSL, where a
 * negative hue, saturation or lightness means that component is picked at random. GetColor finds a
 * theme in that list by name, ignoring spaces and case, and turns a slice index into a colour.
 * Deserialize and the Serialize overrides convert themes to and from a name or a name;hsl(...)
 * string. Static helpers convert HSL and HSV to RGB, shift or grey out colours, and pick readable
 * text colours.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;

namespace PieChartRegion
{
    public static class ChartThemes
    {
        private static readonly Random Random = new Random();

        /// <summary>
        /// Lookup table for GetColor and the names Deserialize recognises. HSL arguments are hue in
        /// degrees, then saturation and lightness from 0 to 1, with -1 marking a component chosen
        /// at random per slice. For Customizable entries, the values come from the caller's theme
        /// object.
        /// </summary>
        public static List<ThemeInfo> Themes = new List<ThemeInfo>()
        {
            new ThemeHSL("Blood (monochrome)",    5,   1,  -1),

            new ThemeHSL("Chocolate (monochrome)", 20,    1,  -1),

            new ThemeInfo("Color wheel"),

            new ThemeHSL("Custom (monochrome)",  140,  1,  -1) {Customizable = true},
            new ThemeHSL("Custom (random)",       -1,  0.9,  0.7) {Customizable = true},

            new ThemeHSL("Green leaves (monochrome)",100,   1,  -1),

            new ThemeHSL("Ice (monochrome)",    200,   1,  -1),

            new ThemeHSL("Magenta (monochrome)",340,   1,  -1),

            new ThemeHSL("Pastels (default)",    -1,   1,   0.65),

            new ThemeColors("Rainbow",                      new Color[]
            {
                Color.Red, Color.Orange, Color.Yellow,
                Color.Lime, Color.Blue, Color.Indigo, 
                Color.Violet
            })
        };

        /// <summary>
        /// The theme is found with IndexOf, which uses ThemeInfo.Equals, so a deserialized "Custom
        /// (random)" still matches its list entry. A Customizable theme supplies its own values;
        /// otherwise the list entry's values are used. The colour wheel spreads hues evenly: index
        /// 2 of 8 gives hue 90, which is RGB (128, 255, 0). A theme not found, or a case that
        /// returns nothing, falls through to the pastel fallback.
        /// </summary>
        public static Color GetColor(ThemeInfo themeInfo, int index, int total)
        {
            int foundAt = Themes.IndexOf(themeInfo);
            if (foundAt > -1)
                if (Themes[foundAt] is ThemeColors)
                {
                    var theme = themeInfo.Customizable ? (ThemeColors)themeInfo : (ThemeColors)Themes[foundAt];
                    // The palette repeats: with 7 colours, index 9 gets Colors[2].
                    int colorIndex = index % theme.Colors.Count;
                    return theme.Colors[colorIndex];
                }
                else if (Themes[foundAt] is ThemeHSL)
                {
                    var theme = themeInfo.Customizable ? (ThemeHSL)themeInfo : (ThemeHSL)Themes[foundAt];
                    // A random hue takes precedence; saturation and lightness are passed as they
                    // stand, and ColorFromHSL clamps a negative one to 0.
                    if (theme.Hue < 0)
                        return ColorFromHSL(Random.NextDouble() * 360, theme.Saturation, theme.Lightness);
                    // Uniform in [0.1, 0.9), keeping the random component away from the 0 and 1
                    // ends; NextDouble() = 0.5 gives 0.5.
                    double randomValue = ((Random.NextDouble() - 0) * 0.8 / (1 - 0) + 0.1);
                    if (theme.Lightness < 0)
                        return ColorFromHSL(theme.Hue, theme.Saturation, randomValue);
                    // A fixed hue with both saturation and lightness set matches neither test and
                    // ends at the pastel fallback below.
                    if (theme.Saturation < 0)
                        return ColorFromHSL(theme.Hue, randomValue, theme.Lightness);
                }
                else if (themeInfo.Name.Replace(" ", "").Equals("ColorWheel", StringComparison.InvariantCultureIgnoreCase))
                    return ColorFromHSV(((double)index / total) * 360, 1, 1);
            // Fallback uses the pastel entry's saturation 1 and lightness 0.65 with a random hue.
            // The lookup uses ==, so that entry's name must stay exactly as written.
            var defaultTheme = (ThemeHSL)Themes.Find(x => x.Name == "Pastels (default)");
            return ColorFromHSL(Random.NextDouble() * 360, defaultTheme.Saturation, defaultTheme.Lightness);
        }

        /// <summary>
        /// Only the two custom names followed by ';' and a matching hsl(...) part produce a
        /// Customizable ThemeHSL. Any other input yields a plain ThemeInfo named by the first part.
        /// A parse exception yields an empty name, which GetColor cannot find and so treats as the
        /// pastel fallback.
        /// </summary>
        public static ThemeInfo Deserialize(string serialized)
        {
            string[] splitted = serialized.Split(';');
            //there are 2 parts in the serialized string: type and values
            if (splitted.Length == 2)
            {
                // Normalised only for the comparison; the name stored on the result keeps its
                // spaces and case.
                string themeName = splitted[0].Trim(' ').Replace(" ", "").ToLowerInvariant();
                if (themeName.Equals("custom(monochrome)") || themeName.Equals("custom(random)"))
                {
                    //custom theme
                    splitted[1] = splitted[1].Trim(' ');
                    // Each component is one to three digits or '*', with optional spaces and an
                    // optional '%' after saturation and lightness. The match is not anchored, so
                    // text around hsl(...) is ignored.
                    var hslPattern = new Regex("hsl *\\( *([0-9]{1,3}|\\*) *, *([0-9]{1,3}|\\*)%? *, *([0-9]{1,3}|\\*)%? *\\)");
                    Match hslMatch = hslPattern.Match(splitted[1]);
                    if (hslMatch.Success)
                        try
                        {
                            // '*' becomes -1, the random-component marker; hue is clamped into
                            // [-1, 360], so hsl(400,...) stores 360.
                            double hue = hslMatch.Groups[1].Value == "*" ? -1 : int.Parse(hslMatch.Groups[1].Value);
                            hue = Math.Min(360, Math.Max(-1, hue));
                            double saturation = hslMatch.Groups[2].Value == "*" ? -1 : int.Parse(hslMatch.Groups[2].Value);
                            // Percent to fraction, capped at 1: "70%" gives 0.7 and "150" gives 1.
                            saturation = saturation < 0 ? -1 : Math.Min(1, saturation / 100.0);
                            double lightness = hslMatch.Groups[3].Value == "*" ? -1 : int.Parse(hslMatch.Groups[3].Value);
                            lightness = lightness < 0 ? -1 : Math.Min(1, lightness / 100.0);
                            return new ThemeHSL(splitted[0].Trim(' '), hue, saturation, lightness) {Customizable = true};
                        } catch
                        {
                            return new ThemeInfo();
                        }
                }
            }
            return new ThemeInfo(splitted[0].Trim(' '));
        }

        /// <summary>
        /// Standard HSL to RGB: chroma is the colour's spread, x the middle component, and m lifts
        /// all three to the requested lightness. Hue wraps into [0, 360) and the other inputs are
        /// clamped to [0, 1]. Example: hue 0, saturation 1, lightness 0.5 gives chroma 1, r = 1, g
        /// = b = 0, m = 0, so (255, 0, 0).
        /// </summary>
        public static Color ColorFromHSL(double hue, double saturation, double lightness)
        {
            hue = Normalize(hue, 0, 360);
            saturation = Math.Max(0, Math.Min(1, saturation));
            lightness = Math.Max(0, Math.Min(1, lightness));

            double chroma = (1 - Math.Abs((2 * lightness) - 1)) * saturation;
            double H = hue / 60.0;
            double x = chroma * (1 - Math.Abs((H % 2) - 1));

            double r, g, b;
            if (H < 1)
            { r = chroma; g = x; b = 0; }
            else if (H < 2)
            { r = x; g = chroma; b = 0; }
            else if (H < 3)
            { r = 0; g = chroma; b = x; }
            else if (H < 4)
            { r = 0; g = x; b = chroma; }
            else if (H < 5)
            { r = x; g = 0; b = chroma; }
            else if (H < 6)
            { r = chroma; g = 0; b = x; }
            else
            { r = 0; g = 0; b = 0; }
            double m = lightness - (chroma / 2);
            return Color.FromArgb(255,
                (int)Math.Round(255 * (r + m)),
                (int)Math.Round(255 * (g + m)),
                (int)Math.Round(255 * (b + m)));
        }
        /// <summary>
        /// Same 60-degree sector scheme as ColorFromHSL, but chroma is value times saturation and m
        /// = value - chroma, so value 1 puts the largest channel at 255.
        /// </summary>
        public static Color ColorFromHSV(double hue, double saturation, double value)
        {
            hue = Normalize(hue, 0, 360);
            saturation = Math.Max(0, Math.Min(1, saturation));
            value = Math.Max(0, Math.Min(1, value));

            double chroma = value * saturation;
            double H = hue / 60.0;
            double x = chroma * (1 - Math.Abs((H % 2) - 1));

            double r, g, b;
            if (H < 1)
            { r = chroma; g = x; b = 0; }
            else if (H < 2)
            { r = x; g = chroma; b = 0; }
            else if (H < 3)
            { r = 0; g = chroma; b = x; }
            else if (H < 4)
            { r = 0; g = x; b = chroma; }
            else if (H < 5)
            { r = x; g = 0; b = chroma; }
            else if (H < 6)
            { r = chroma; g = 0; b = x; }
            else
            { r = 0; g = 0; b = 0; }

            double m = value - chroma;
            return Color.FromArgb(255,
                (int)Math.Round(255 * (r + m)),
                (int)Math.Round(255 * (g + m)),
                (int)Math.Round(255 * (b + m)));
        }

        /// <summary>
        /// Subtracts the same amount from each channel, stopping at 0, and keeps alpha. Brighten
        /// mirrors it, stopping at 255, so a channel of 250 brightened by 10 gives 255.
        /// </summary>
        public static Color Darken(Color color, int lightOffset)
        {
            return Color.FromArgb(color.A,
                Math.Max(color.R - lightOffset, 0),
                Math.Max(color.G - lightOffset, 0),
                Math.Max(color.B - lightOffset, 0));
        }

        public static Color Brighten(Color color, int lightOffset)
        {
            return Color.FromArgb(color.A,
                Math.Min(color.R + lightOffset, 255),
                Math.Min(color.G + lightOffset, 255),
                Math.Min(color.B + lightOffset, 255));
        }

        /// <summary>
        /// Weighted luminance; the weights add to 1, so the result stays within 0 to 255.
        /// </summary>
        public static Color Grayscale(Color color)
        {
            int rgb = (int)Math.Round(0.21 * color.R + 0.72 * color.G + 0.07 * color.B);
            return Color.FromArgb(color.A, rgb, rgb, rgb);
        }

        /// <summary>
        /// A background more transparent than alphaThreshold always gets black text; otherwise
        /// luminance below 150 gets white. Pure blue (0, 0, 255) scores 18 and gets white, while
        /// yellow (255, 255, 0) scores 237 and gets black.
        /// </summary>
        public static Color AutoTextColor(Color bgColor, int alphaThreshold = 160)
        {
            if (bgColor.A < alphaThreshold) return Color.Black;
            const int target = 150;
            int grayscaleColor = (int)Math.Round(0.21 * bgColor.R + 0.72 * bgColor.G + 0.07 * bgColor.B);
            return grayscaleColor < target ? Color.White : Color.Black;
        }

        /// <summary>
        /// Wraps number into [lowerBound, topBound) by floored modulo, so negatives wrap upward:
        /// -30 in [0, 360) becomes 330, and 360 becomes 0.
        /// </summary>
        private static double Normalize(double number, double lowerBound, double topBound)
        {
            double modRange = topBound - lowerBound;
            double shiftedNumber = number - lowerBound;
            return lowerBound + (shiftedNumber - Math.Floor(shiftedNumber / modRange) * modRange);
        }
        private static int Normalize(int number, int lowerBound, int topBound)
        {
            int modRange = topBound - lowerBound;
            int shiftedNumber = number - lowerBound;
            return lowerBound + (shiftedNumber - (int)Math.Floor((double)shiftedNumber / modRange) * modRange);
        }
    }

    /// <summary>
    /// Equality compares names with spaces removed and case ignored; this is how GetColor matches
    /// deserialized themes to entries in ChartThemes.Themes.
    /// </summary>
    public class ThemeInfo
    {
        public string Name { get; set; }

        public bool Customizable { get; set; }

        public ThemeInfo()
        {
            this.Name = "";
            this.Customizable = false;
        }

        public ThemeInfo(string name)
        {
            this.Name = name;
            this.Customizable = false;
        }

        public virtual string Serialize()
        {
            return string.Format("{0}", this.Name);
        }
        public override string ToString()
        {
            return string.Format("{0}", this.Name);
        }

        public override bool Equals(object obj)
        {
            var other = obj as ThemeInfo;
            if (other == null) return false;
            return String.Equals(Name.Replace(" ",""), other.Name.Replace(" ", ""), StringComparison.InvariantCultureIgnoreCase);
        }

        // Used to make the compiler shut up about overriding Equals without GetHashCode
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
    public class ThemeColors : ThemeInfo
    {
        public List<Color> Colors { get; set; }

        public ThemeColors(ThemeInfo theme)
            : base(theme.Name)
        {
            this.Colors = new List<Color>();
            this.Colors.Add(Color.White);
        }

        public ThemeColors(string name, Color[] colors)
            : base(name)
        {
            this.Colors = new List<Color>(colors);
        }

        public override string Serialize()
        {
            if (this.Customizable)
                return string.Format("{0};{1}", this.Name, this.Colors);
            else
                return base.Serialize();
        }
    }

    public class ThemeHSL : ThemeInfo
    {
        public double Hue { get; set; }
        public double Saturation { get; set; }
        public double Lightness { get; set; }

        public ThemeHSL(ThemeInfo theme)
            : base(theme.Name)
        {
            this.Hue = 140;
            this.Saturation = 1;
            this.Lightness = 0.5;
        }

        public ThemeHSL(string name, double hue, double saturation, double lightness)
            : base(name)
        {
            this.Hue = hue;
            this.Saturation = saturation;
            this.Lightness = lightness;
        }

        /// <summary>
        /// Writes the form Deserialize reads. Hue 140, saturation 1 and random lightness give
        /// "Custom (monochrome);hsl(140,100%,*)". Percentages use the invariant culture, and
        /// negative components become '*'.
        /// </summary>
        public override string Serialize()
        {
            if (this.Customizable)
            {
                string hue = Hue < 0 ? "*" : Hue.ToString();
                string saturation = Saturation < 0 ? "*" : string.Format(CultureInfo.InvariantCulture, "{0}%", Saturation * 100);
                string lightness = Lightness < 0 ? "*" : string.Format(CultureInfo.InvariantCulture, "{0}%", Lightness * 100);
                return string.Format("{0};hsl({1},{2},{3})", this.Name, hue, saturation, lightness);
            }
            else
                return base.Serialize();
        }
    }
}

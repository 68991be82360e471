/*
 * Rebuilds a System.Drawing.Font from text of the form "[Font: key=value, ...]". The prefix and
 * closing bracket are cut off, the comma-separated pairs go into a dictionary, and the number of
 * pairs decides which constructor arguments are read. Five pairs give a Regular font, and six
 * pairs must also include Style. Any other shape is rejected with ArgumentException. Malformed
 * numbers or booleans surface as the parse methods' own exceptions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace ServiceApp
{
    /// <summary>
    /// A FontConverter for converting a string to a Font
    /// </summary>
    public static class FontBuilder
    {
        /// <summary>
        /// {0} receives the input; once the bracket check has passed, that is the text with prefix
        /// and closing bracket already removed.
        /// </summary>
        private const String ARGUMENT_EXCEPTION_TEXT = "Invalid string supplied. " +
                                                        "Input string must come from " +
                                                        "Font.ToString() or Font.ToStringEx()" +
                                                        "\r\n\r\n" +
                                                        "{0}";

        /// <summary>
        /// Creates instance of Font class using the data formatted by the ToString() or ToStringEx()
        /// </summary>
        /// <param name="fontString">string to build font from</param>
        /// <returns>A font object constructed from the provided data.</returns>
        public static Font FromString(String fontString)
        {
            Font lFontBuilt;
            // A null fontString fails here with NullReferenceException rather than
            // ArgumentException.
            if (fontString.StartsWith("[Font: ") && fontString.EndsWith("]"))
            {
                // 7 is the length of "[Font: ", including its trailing space.
                fontString = fontString.Remove(0, 7);
                fontString = fontString.Remove(fontString.Length - 1, 1);

                String[] keyValPairs = fontString.Split(new Char[] { ',' });
                Dictionary<String, String> dict = new Dictionary<String, String>();

                foreach (String item in keyValPairs)
                {
                    // Trim drops the space after each comma; an item without exactly one '=' is
                    // skipped and does not count toward the cases below.
                    String[] pair = item.Trim().Split(new Char[] { '=' });
                    if (pair.Length == 2)
                    {
                        // A repeated key makes Dictionary.Add throw ArgumentException.
                        dict.Add(pair[0], pair[1]);
                    }
                }

                // Example: "[Font: Name=Arial, Size=8.25, Units=3, GdiCharSet=0,
                // GdiVerticalFont=False]" yields five pairs, so case 5 builds Arial at 8.25 in
                // GraphicsUnit.Point (3) with Regular style.
                switch (dict.Count)
                {
                    case 5:
                        if (dict.ContainsKey("Name") &&
                            dict.ContainsKey("Size") &&
                            dict.ContainsKey("Units") &&
                            dict.ContainsKey("GdiCharSet") &&
                            dict.ContainsKey("GdiVerticalFont"))
                        {
                            // float.Parse uses the current culture, so the decimal separator in
                            // Size must match it.
                            lFontBuilt = new Font(
                                dict["Name"],
                                float.Parse(dict["Size"]),
                                FontStyle.Regular,
                                (GraphicsUnit)int.Parse(dict["Units"]),
                                byte.Parse(dict["GdiCharSet"]),
                                Boolean.Parse(dict["GdiVerticalFont"]));
                        }
                        else
                        {
                            throw new ArgumentException(String.Format(ARGUMENT_EXCEPTION_TEXT, fontString), "fontString");
                        }
                        break;
                    // Six pairs must be the five above plus Style, an integer cast to FontStyle
                    // flags; Style=3, for example, gives Bold | Italic.
                    case 6:
                        if (dict.ContainsKey("Name") &&
                            dict.ContainsKey("Size") &&
                            dict.ContainsKey("Units") &&
                            dict.ContainsKey("GdiCharSet") &&
                            dict.ContainsKey("GdiVerticalFont") &&
                            dict.ContainsKey("Style"))
                        {
                            lFontBuilt = new Font(
                                dict["Name"],
                                float.Parse(dict["Size"]),
                                (FontStyle)int.Parse(dict["Style"]),
                                (GraphicsUnit)int.Parse(dict["Units"]),
                                byte.Parse(dict["GdiCharSet"]),
                                Boolean.Parse(dict["GdiVerticalFont"]));
                        }
                        else
                        {
                            throw new ArgumentException(String.Format(ARGUMENT_EXCEPTION_TEXT, fontString), "fontString");
                        }
                        break;
                    default:
                        throw new ArgumentException(String.Format(ARGUMENT_EXCEPTION_TEXT, fontString), "fontString");
                }
            }
            else
            {
                throw new ArgumentException(String.Format(ARGUMENT_EXCEPTION_TEXT, fontString), "fontString");
            }
            return lFontBuilt;
        }
    }
}

/*
 * Lists the installed system font families, caching them on the first call, and gives each one its
 * Chinese display name where the family has one. GetChineseFonts filters the cached list down to
 * those families.
 */
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;

namespace JalleTo
{
    public static class FontController
    {
        public class FontInfo
        {
            public string FontName { get; set; }
            public FontFamily FontFamily { get; set; }


            public bool IsChineseFont { get; set; }
            public FontInfo(FontFamily fontFamily)
            {
                var fontName = GetFontName(fontFamily);
                this.IsChineseFont = fontName.isChinese;
                this.FontName = fontName.fontName;
                this.FontFamily = fontFamily;
            }


            /// <summary>
            /// A family counts as Chinese only if it has a name for the zh-cn language. Otherwise
            /// the name falls back to the family's ToString text.
            /// </summary>
            private (bool isChinese, string fontName) GetFontName(FontFamily font)
            {
                var language = XmlLanguage.GetLanguage("zh-cn");
                if (font.FamilyNames.ContainsKey(language))
                {
                    return (true, font.FamilyNames[language]);
                }
                else
                {
                    return (false, font.ToString());
                }
            }
        }
        /// <summary>
        /// Filled once by GetAllFonts and then reused, so fonts installed later don't appear.
        /// </summary>
        private static FontInfo[] _items;

        public static FontInfo[] GetAllFonts()
        {
            if (_items == null)
            {
                _items = Fonts.SystemFontFamilies.Select(s => new FontInfo(s)).ToArray();
            }
            return _items;
        }
        public static FontInfo[] GetChineseFonts()
        {
            return GetAllFonts().Where(s => s.IsChineseFont).ToArray();
        }
    }
}

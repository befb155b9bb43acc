/*
 * Holds three fixed font styles named 2mm, 3mm and 4mm and finds them by name. A style's position
 * in this list is also its index into ZPL.EnFontStyleArray and ZPL.ChFontStyleArray, so the order
 * of the two must stay in step. Every entry comes from NewFontStyle with the same spacing,
 * underline width and frame settings, and with 2mm as its mark font.
 */
using System.Collections.Generic;

namespace LinePrint.Data
{
    /// <summary>
    /// 已配置的字体，顺序与ZPL.EnFontStyleArray、ZPL.ChFontStyleArray一致
    /// </summary>
    public static class FontStyleConfigList
    {
        private static List<FontStyle> fontStyleList = new List<FontStyle>
        {
            NewFontStyle("2mm", 24, 15, 24, 28),
            NewFontStyle("3mm", 36, 22, 36, 40),
            NewFontStyle("4mm", 48, 30, 48, 52)
        };

        private static FontStyle NewFontStyle(string name, int enHeight, int enWidth, int chSize, int underLineOffset)
        {
            FontStyle fs = new FontStyle();
            fs.Name = name;
            fs.MarkFontName = "2mm";
            fs.EnFontHeight = enHeight;
            fs.EnFontWidth = enWidth;
            fs.ChFontHeight = chSize;
            // Chinese glyphs are square because chSize sets both height and width; for example,
            // 3mm gives 36 by 36 dots.
            fs.ChFontWidth = chSize;
            fs.CharSpace = 5;
            fs.UnderLineOffset = underLineOffset;
            fs.UnderLineWidth = 2;
            fs.FrameMarginLeft = 4;
            fs.FrameMarginTop = 4;
            fs.FrameThickness = 2;
            return fs;
        }

        /// <summary>
        /// 按名称取字体，无此名称时返回null
        /// </summary>
        public static FontStyle Items(string name)
        {
            return fontStyleList.Find(fs => fs.Name == name);
        }

        /// <summary>
        /// 同名字体在配置中的索引值，无此名称时返回-1
        /// </summary>
        public static int GetIndex(FontStyle fs)
        {
            return fontStyleList.FindIndex(item => item.Name == fs.Name);
        }
    }
}

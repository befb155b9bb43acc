/*
 * Size and spacing settings of one font, in printer dots: separate English and Chinese glyph
 * sizes, character spacing, and the underline and frame geometry drawn around content.
 */
namespace LinePrint.Data
{
    /// <summary>
    /// 字体样式（单位：点）
    /// </summary>
    public class FontStyle
    {
        public string Name;
        public string MarkFontName;   //标记段落使用的字体名称
        public int EnFontHeight;
        public int EnFontWidth;
        public int ChFontHeight;
        public int ChFontWidth;
        public int CharSpace;         //字间距
        public int UnderLineOffset;   //下划线与文字顶部的距离
        public int UnderLineWidth;    //下划线粗细
        public int FrameMarginLeft;   //外框左边距
        public int FrameMarginTop;    //外框上下边距
        public int FrameThickness;    //外框粗细
    }
}

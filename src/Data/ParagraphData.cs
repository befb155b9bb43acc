/*
 * One run of text, with its style, font, direction, language and start point (Left, Bottom).
 */
namespace LinePrint.Data
{
    /// <summary>
    /// 段落打印参数
    /// </summary>
    public class ParagraphData
    {
        public ParagraphStyle ParagraphStyle;
        public FontStyle FontStyle;
        public Direction Direction;
        public Language Language;
        public int Left;     //起点横坐标
        public int Bottom;   //起点纵坐标
        public string Content;
    }
}

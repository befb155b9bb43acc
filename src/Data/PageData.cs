/*
 * Settings and lines of one page. When SerialTypeIndex is not 0, the tests expect one printed page
 * for each serial from SerialStart to SerialEnd, with the # marks in the content filled in.
 */
using System.Collections.Generic;

namespace LinePrint.Data
{
    /// <summary>
    /// 页打印参数
    /// </summary>
    public class PageData
    {
        // 序列号类型：0无；1、2数字（###）；3、4 ASCII（#）；5十六进制（##）
        public int SerialTypeIndex;
        public string SerialStart;
        public string SerialEnd;
        public FontStyle FontStyle;
        public Direction Direction;
        public BorderStyle BorderStyle;
        public int Width;            //打印页宽度
        public int ContentWidth;
        public int ContentHeight;
        public int ContentOffsetX;
        public int ContentOffsetY;
        public int RepeatCount;      //打印份数
        public List<LineData> LineList = new List<LineData>();
    }
}

/*
 * One printed line: the paragraphs placed on it, in order.
 */
using System.Collections.Generic;

namespace LinePrint.Data
{
    /// <summary>
    /// 行打印参数
    /// </summary>
    public class LineData
    {
        public List<ParagraphData> ParagraphList = new List<ParagraphData>();
    }
}

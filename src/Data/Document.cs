/*
 * A print job: the material, the printer settings and an ordered list of pages.
 */
using System.Collections.Generic;

namespace LinePrint.Data
{
    /// <summary>
    /// 打印文件参数
    /// </summary>
    public class Document
    {
        public Material Material;
        public PrinterInfo PrinterInfo;
        public List<PageInfo> PageList = new List<PageInfo>();
    }
}

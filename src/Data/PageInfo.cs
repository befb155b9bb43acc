namespace LinePrint.Data
{
    /// <summary>
    /// 打印页
    /// </summary>
    public class PageInfo
    {
        public PageData PageData;
    }
}

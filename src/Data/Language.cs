namespace LinePrint.Data
{
    /// <summary>
    /// 语言类型
    /// </summary>
    public enum Language
    {
        Chinese,
        English
    }
}

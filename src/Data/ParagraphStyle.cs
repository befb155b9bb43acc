namespace LinePrint.Data
{
    /// <summary>
    /// 段落样式：正文或标记
    /// </summary>
    public enum ParagraphStyle
    {
        Content,
        Mark
    }
}

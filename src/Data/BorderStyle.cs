namespace LinePrint.Data
{
    /// <summary>
    /// 边框样式
    /// </summary>
    public enum BorderStyle
    {
        None,
        Underline,
        Frame
    }
}

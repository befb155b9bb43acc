namespace LinePrint.Data
{
    /// <summary>
    /// 打印方向
    /// </summary>
    public enum Direction
    {
        Horizontal,
        Vertical
    }
}

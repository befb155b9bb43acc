namespace LinePrint.Data
{
    /// <summary>
    /// 打印材料
    /// </summary>
    public class Material
    {
        public int NameIndex;   //材料类型索引值
    }
}

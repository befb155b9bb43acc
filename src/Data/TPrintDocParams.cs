namespace LinePrint.Data
{
    /// <summary>
    /// 标签打印文件参数
    /// </summary>
    public class TPrintDocParams
    {
        public int MaterialIndex;    //材质
        public int DiameterIndex;    //直径
        public int PrintTimes;       //份数
        public bool OnlySendData;    //只发送数据，不附加材质直径份数
    }
}

namespace LinePrint.Data
{
    /// <summary>
    /// 标签打印项（取值见TPrintScriptHelper.BuildSingleScript）
    /// </summary>
    public class TPrintItemStyle
    {
        /// <summary>
        /// Values are table keys. An unknown key leaves the code empty: direction "其他" gives ESC F
        /// alone.
        /// </summary>
        public string Direction;      //方向
        public string Length;         //长度
        public string BorderStyle;    //边框线
        public string LineCount;      //行数
        public string FontSize;       //字号
        public string CharInterval;   //字距
        public string RepeatCount;    //重复
        public string Content;        //文字
    }
}

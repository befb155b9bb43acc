/*
 * Format strings for the USB190 command language. Commands starting with ~ control the device, ^XA
 * and ^XZ wrap one label page, and the field commands place, style and fill text. Placeholders are
 * filled with string.Format. ControlOverCut is a complete page on its own.
 */
namespace LinePrint.Data
{
    /// <summary>
    /// USB190打印机指令格式
    /// </summary>
    public static class ZPL
    {
        // 控制指令
        public const string MaterialType = "~MT{0}";                 //材料类型
        public const string ControlResumeStatus = "~CL";             //恢复状态
        public const string ControlEncrypt = "~EC{0}";               //加密打印
        public const string ControlDarkness = "~SD{0}";              //深浅度
        public const string ControlHalfCut = "~CA{0}";               //半切
        public const string ControlHalfCutDepth = "~CH{0},{1}";      //半切深度
        /// <summary>
        /// {0} appears twice, so the arguments 40 and 35 give ~PR40,35,40, which is the script the
        /// tests expect for the fast speed.
        /// </summary>
        public const string ControlPrintSpeed = "~PR{0},{1},{0}";    //打印速度
        public const string Control69UnderLine = "~UL{0}";           //6/9下划线
        public const string ControlOverCut = "^XA^CN1^XZ";           //过切
        public const string ControlQueryStatus = "~HS";              //查询状态
        public const string QueryEEP = "~WN00@eep,r,{0}";            //查询EEP

        // 页指令
        public const string PageBegin = "^XA";
        public const string PageDirection = "^PO{0}";
        public const string PageLength = "^LL{0}";
        public const string PageWidth = "^PW{0}";
        public const string PageLandscapeOffset = "^LS{0}";
        public const string PagePrintCopies = "^PQ{0},0,0,N";
        public const string PageEnd = "^XZ";

        // 区域指令
        public const string RegionLeftTop = "^FO{0},{1}";
        public const string RegionLeftBottom = "^FT{0},{1}";
        public const string DrawFrame = "^GB{0},{1},{2},B,{3}^FS";
        public const string RegionPrintDirection = "^FP{0},{1}";
        public const string FormatHex = "^FH";
        public const string RegionData = "^FD{0}^FS";

        // 字体指令，与FontStyleConfigList的顺序一致
        public static readonly string[] EnFontStyleArray = { "^AE{0},{1},{2}", "^AE{0},{1},{2}", "^AE{0},{1},{2}" };
        public static readonly string[] ChFontStyleArray = { "^AJ{0},{1},{2}", "^AJ{0},{1},{2}", "^AJ{0},{1},{2}" };
    }
}

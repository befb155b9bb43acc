namespace LinePrint.Common
{
    /// <summary>
    /// 运行期间共享的全局状态
    /// </summary>
    public static class Session
    {
        /// <summary>
        /// When false, status queries send nothing and report ready with sixteen zero bits.
        /// </summary>
        public static bool isJianChe = true;   //是否检测打印机状态
        public static string Shows = "";       //最近一次驱动调用的说明
    }
}

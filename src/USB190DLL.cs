/*
 * Declares the native entry points of USBPrintDll.dll that USB190PrinterHelper uses to list, open,
 * write to, read from, configure and close USB printers. The pointer parameters are managed
 * buffers that the caller pins, and their byte counts are passed separately.
 */
namespace LinePrint.Logic
{
    /// <summary>
    /// As USB190PrinterHelper uses them, EnumUSBPrinter returns a printer count, OpenUSBPrinter
    /// returns a handle or -1, WriteUSBPrinter returns above 0 on success, and ReadUSBPrinter
    /// returns 1 on success. The int handle goes to each remaining call.
    /// </summary>
    class USB190DLL
    {
        /// 打印机枚举
        [System.Runtime.InteropServices.DllImport("USBPrintDll.dll", EntryPoint = "EnumUSBPrinter")]
        public static extern unsafe int EnumUSBPrinter(byte* cPrinterName);

        /// 连接打印机
        [System.Runtime.InteropServices.DllImport("USBPrintDll.dll", EntryPoint = "OpenUSBPrinter")]
        public static extern unsafe int OpenUSBPrinter(byte* cPrinterName);

        /// 向打印机发送指令
        [System.Runtime.InteropServices.DllImport("USBPrintDll.dll", EntryPoint = "WriteUSBPrinter")]
        public static extern unsafe int WriteUSBPrinter(int hDev, byte* buffer, uint length, uint* relWrite);

        /// 读取打印机指令
        [System.Runtime.InteropServices.DllImport("USBPrintDll.dll", EntryPoint = "ReadUSBPrinter")]
        public static extern unsafe int ReadUSBPrinter(int hDev, byte* buffer, uint length, uint* relRead);

        /// 读取打印机状态
        [System.Runtime.InteropServices.DllImport("USBPrintDll.dll", EntryPoint = "GetPrnStatus")]
        public static extern unsafe int GetPrnStatus(int hDev, byte* buffer, uint length, uint* relRead);

        /// 设置超时时间
        [System.Runtime.InteropServices.DllImport("USBPrintDll.dll", EntryPoint = "SetSinglePrnTimeout")]
        public static extern int SetSinglePrnTimeout(int hDev, uint dwWriteTimeOut, uint dwReadTimeOut);

        /// 关闭连接
        [System.Runtime.InteropServices.DllImport("USBPrintDll.dll", EntryPoint = "CloseUSBPrinter")]
        public static extern void CloseUSBPrinter(int hDev);

		/// 打印机接口
		[System.Runtime.InteropServices.DllImport("USBPrintDll.dll", EntryPoint = "SetSplitASB")]
		public static extern void SetSplitASB(int hDev, bool bIsSplitASB);
    }
}

using System;
using System.Text;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.IO;

namespace LinePrint.Logic
{
    /// <summary>
    /// Sends byte data to a Windows printer as a single RAW spooler job, so the driver does not
    /// interpret the printer commands.
    /// </summary>
    class TRawPrintHelper
    {
        // Structure and API declarions:
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private class DOCINFOA
        {
            /// <summary>
            /// These are marshalled as ANSI strings to match the "A" entry points of
            /// StartDocPrinterA and OpenPrinterA.
            /// </summary>
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDocName;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pOutputFile;
            [MarshalAs(UnmanagedType.LPStr)]
            public string pDataType;
        }
        //引入DLL 关键代码
        #region dll import
        [DllImport("winspool.Drv", EntryPoint = "OpenPrinterA", SetLastError = true,
        CharSet = CharSet.Ansi, ExactSpelling = true,
        CallingConvention = CallingConvention.StdCall)]
        private static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPStr)] string szPrinter, out IntPtr hPrinter, IntPtr pd);
        [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true,
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool ClosePrinter(IntPtr hPrinter);
        [DllImport("winspool.Drv", EntryPoint = "StartDocPrinterA", SetLastError = true,
            CharSet = CharSet.Ansi, ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartDocPrinter(IntPtr hPrinter, Int32 level,
            [In, MarshalAs(UnmanagedType.LPStruct)] DOCINFOA di);
        [DllImport("winspool.Drv", EntryPoint = "EndDocPrinter", SetLastError = true,
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);
        [DllImport("winspool.Drv", EntryPoint = "StartPagePrinter", SetLastError = true,
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.Drv", EntryPoint = "EndPagePrinter", SetLastError = true,
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);
        [DllImport("winspool.Drv", EntryPoint = "WritePrinter", SetLastError = true,
            ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        private static extern bool WritePrinter(IntPtr hPrinter, IntPtr pBytes,
            Int32 dwCount, out Int32 dwWritten);
        #endregion
        // C# wrapper function used by clients.
        private static bool SendBytesToPrinter(string szPrinterName, IntPtr pBytes, Int32 dwCount)
        {
            Int32 dwError = 0, dwWritten = 0;
            IntPtr hPrinter = new IntPtr(0);
            DOCINFOA di = new DOCINFOA();
            bool bSuccess = false; // Assume failure unless you specifically succeed.
            di.pDocName = "My Raw Document"; //文档名称
            // The RAW data type hands the bytes to the printer unchanged.
            di.pDataType = "RAW";   //快速打印模式
            // Open the printer.
            if (OpenPrinter(szPrinterName.Normalize(), out hPrinter, IntPtr.Zero))
            {
                // Start a document.
                if (StartDocPrinter(hPrinter, 1, di))
                {
                    // Start a page.
                    if (StartPagePrinter(hPrinter))
                    {
                        // Write your bytes.
                        bSuccess = WritePrinter(hPrinter, pBytes, dwCount, out dwWritten);
                        EndPagePrinter(hPrinter);
                    }
                    EndDocPrinter(hPrinter);
                }
                ClosePrinter(hPrinter);
            }
            // If you did not succeed, GetLastError may give more information
            // about why not.
            if (bSuccess == false)
            {
                // GetLastWin32Error is only meaningful because of SetLastError = true. The value
                // is stored locally and then dropped.
                dwError = Marshal.GetLastWin32Error(); //记录错误代码 win32错误代码
            }
            return bSuccess;
        }

        //发送文件到打印机
        public static bool SendFileToPrinter(string szPrinterName, string szFileName)
        {
            bool bSuccess = false;
            try
            {
                {
                    // Open the file.
                    FileStream fs = new FileStream(szFileName, FileMode.Open, FileAccess.Read);
                    // Create a BinaryReader on the file.
                    BinaryReader br = new BinaryReader(fs);
                    Byte[] bytes = new Byte[fs.Length];
                    IntPtr pUnmanagedBytes = new IntPtr(0);
                    // Convert.ToInt32 throws for files of 2 GB or more.
                    int nLength = Convert.ToInt32(fs.Length);
                    // Read contents of the file into the array.
                    bytes = br.ReadBytes(nLength);
                    // Allocate some unmanaged memory for those bytes.
                    pUnmanagedBytes = Marshal.AllocCoTaskMem(nLength);
                    // Copy the managed byte array into the unmanaged array.
                    Marshal.Copy(bytes, 0, pUnmanagedBytes, nLength);
                    // Send the unmanaged bytes to the printer.
                    bSuccess = SendBytesToPrinter(szPrinterName, pUnmanagedBytes, nLength);
                    // Free the unmanaged memory that you allocated earlier.
                    Marshal.FreeCoTaskMem(pUnmanagedBytes);
                    fs.Close();
                    fs.Dispose();
                }
            }
            catch (Exception)
            {
                bSuccess = false;
            }
            return bSuccess;
        }


        // 发送字符串到打印机 -SendStringToPrinter2 (按串长度计算，一次性打印)
        public static bool SendStringToPrinter2(string szPrinterName, string szString)
        {
            bool success = false;
            try
            {
                {
                    IntPtr pBytes;
                    Int32 dwCount;
                    // How many bytes does the string take as ANSI text?
                    dwCount = Encoding.Default.GetByteCount(szString);
                    // Assume that the printer is expecting ANSI text, and then convert
                    // the string to ANSI text.
                    pBytes = Marshal.StringToCoTaskMemAnsi(szString);
                    // Send the converted ANSI string to the printer.
                    success = SendBytesToPrinter(szPrinterName, pBytes, dwCount);
                    Marshal.FreeCoTaskMem(pBytes);
                }
            }
            catch (Win32Exception)
            {
                success = false;
            }
            return success;
        }


        // 发送字符串到打印机 - SendStringToPrinter
        public static bool SendStringToPrinter(string szPrinterName, string szString)
        {
            byte[] bytes;

            // Converts using the system ANSI code page, so the bytes the printer receives depend
            // on the machine's locale.
            bytes = Encoding.Default.GetBytes(szString);
            Int32 dwCount = bytes.Length;

            IntPtr pUnmanagedBytes = Marshal.AllocCoTaskMem(dwCount);//为非托管代码分配内存
            byte[] aByte = new byte[dwCount + 1];//字节容器长度
            //先以空字节填充分配的内存
            Marshal.Copy(aByte, 0, pUnmanagedBytes, dwCount);

            // Copy the managed byte array into the unmanaged array.
            //当编组(字符串，数据包的内存)到非托管代码，需要复制才可以
            Marshal.Copy(bytes, 0, pUnmanagedBytes, dwCount);
            bool bSuccess = SendBytesToPrinter(szPrinterName, pUnmanagedBytes, dwCount);
            // Free the unmanaged memory that you allocated earlier.
            Marshal.FreeCoTaskMem(pUnmanagedBytes);
            return bSuccess;
        }


    }
}

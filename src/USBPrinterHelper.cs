/*
 * Manages USB label printers through the USB190DLL native calls: it enumerates printer names,
 * opens device handles, sends command strings and reads back replies. Two shared static lists hold
 * the opened printers, and each refill closes the old handles before opening new ones. The
 * index-based methods always read PrinterList1, so it must be filled by GetPrinterList1,
 * GetPrinterListA or OpenAndGetDH before they are called. A status query writes a command, reads
 * the reply, turns each byte into eight binary digits, and parseQueryStatusMessage maps those
 * digits to text. When Common.Session.isJianChe is false, no query reaches the device and every
 * query reports success with sixteen zero digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LinePrint.Data;

namespace LinePrint.Logic
{
    /// <summary>
    /// USB打印机助手类
    /// （控制USB打印机连接，获取USB打印机列表；发送指令，获取后即回执信息）
    /// </summary>
    public class USBPrinterHelper
    {
        /// <summary>
        /// Printers of the A line; the printerIndex parameters of the status, read and write
        /// methods are positions in this list, and OpenAndGetDH appends to it.
        /// </summary>
        public static List<PrinterInfo> PrinterList1 = new List<PrinterInfo>();
        /// <summary>
        /// Printers of the B line, refilled by GetPrinterList2 and GetPrinterListB; its entries can
        /// be queried only through the PrinterInfo overloads, since the index-based methods read
        /// PrinterList1.
        /// </summary>
        public static List<PrinterInfo> PrinterList2 = new List<PrinterInfo>();

        public static string YCini = "~JZN";
        public static string HFini = "~CL";

        #region USB打印机对象操作

        /// <summary>
        /// 发送查看获取USB打印机列表函数
        /// </summary>
        /// <returns></returns>
        public static unsafe List<string> getPrinterList()
        {
            List<string> rList = new List<string>();

            // EnumUSBPrinter fills this zeroed buffer with names separated by '@' and returns how
            // many there are; a count of zero or less gives an empty list. Example: P1@P2 with
            // count 2 becomes P1, zero, P2, zero; the first read stops at the zero and yields P1,
            // the pointer moves two characters plus one past the terminator, and the second read
            // yields P2.
            byte[] deviceListNomalByte = new byte[256];
            int nomalPrnCount = -1;
            fixed (byte* deviceListNomalPoint = deviceListNomalByte)
            {
                //发送该函数 获取打印机名称
                nomalPrnCount = USB190DLL.EnumUSBPrinter(deviceListNomalPoint);
            }
            if (nomalPrnCount <= 0)
            {
                return rList;
            }

            char[] deviceListNomalChar = Encoding.Default.GetChars(deviceListNomalByte);
            // A string built from the whole char array keeps its embedded zero characters, so its
            // length is the array's length and every '@' in the buffer is visited. Turning each
            // '@' into a zero lets new string(char*) below stop at the end of one name; the
            // buffer's trailing zeros end the last name.
            for (int i = 0; i < new string(deviceListNomalChar).Length; i++)
            {
                if (deviceListNomalChar[i] == '@')
                {
                    deviceListNomalChar[i] = '\0';
                }
            }
            fixed (char* devNomMov = deviceListNomalChar)
            {
                char* devNom = devNomMov;
                for (int i = 0; i < nomalPrnCount; i++)
                {   //根据分隔符 分隔字符串，并加到数据源里  
                    rList.Add(new string(devNom));
                    devNom += new string(devNom).Length; //数据下标移动，并加1 
                    devNom++;
                }
            }
            return rList;
        }

        /// <summary>
        /// 打开USB打印机
        /// </summary>
        /// <param name="printerName">打印机名称（设备实例名）</param>
        /// <returns>设备句柄 -1：失败；1或以上：成功。</returns>
        public static unsafe int openPrinter(string printerName)
        {
            // Null or empty names skip the native call and return -1, the same value as a failed
            // open.
            int deviceHandle = -1;
            if (!string.IsNullOrEmpty(printerName))
            {
                // The name is passed with a terminating zero byte.
                byte[] deviceNameByte = new byte[Encoding.Default.GetByteCount(printerName) + 1];
                Encoding.Default.GetBytes(printerName, 0, printerName.Length, deviceNameByte, 0);
                fixed (byte* deviceNamePoint = deviceNameByte)
                {
                    deviceHandle = USB190DLL.OpenUSBPrinter(deviceNamePoint);
                }
            }
            return deviceHandle;
        }

        /// <summary>
        /// 关闭USB打印机
        /// </summary>
        /// <param name="_PList">打印机列表</param>
        /// <returns></returns>
        public static bool ClosePrinter(List<PrinterInfo> _PList)
        {
            // Closes every entry with a positive handle and reports false if any entry held zero
            // or a negative handle, without stopping early. Entries stay in the list, so callers
            // clear it themselves.
            bool bln = true;
            for (int i = 0; i < _PList.Count; i++)
            {
                if (_PList[i].DeviceHandle > 0)
                    USB190DLL.CloseUSBPrinter(_PList[i].DeviceHandle);
                else
                    bln = false;
            }
            return bln;
        }

        /// <summary>
        /// Handles arrive as decimal text. Convert.ToInt32 turns a null entry into 0, which counts
        /// as a failure; text that is not a number throws, the catch returns false, and entries
        /// after it are left open.
        /// </summary>
        public static bool ClosePrinter(List<string> _PList)
        {
            try
            {
                bool bln = true;
                for (int i = 0; i < _PList.Count; i++)
                {
                    if (Convert.ToInt32(_PList[i]) > 0)
                        USB190DLL.CloseUSBPrinter(Convert.ToInt32(_PList[i]));
                    else
                        bln = false;
                }
                return bln;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Closes one handle and discards any exception the native call raises, so the caller gets
        /// no sign of failure.
        /// </summary>
        public static void ClosePrinter(int devicehandle)
        {
            try
            {
                USB190DLL.CloseUSBPrinter(devicehandle);
            }catch(Exception ex)
            {
 
            }
        }

        /// <summary>
        /// 获得USB打印机列表，并返回执行描述。
        /// </summary>
        /// <returns></returns>
        public static string GetPrinterList1()
        {
            //先释放原连接
            if (PrinterList1!=null&&PrinterList1.Count > 0)
            {
                ClosePrinter(PrinterList1);
            }

            // After the old handles are closed, the list is emptied and refilled from a fresh
            // enumeration. An entry whose open failed is still added with DeviceHandle -1, and the
            // method returns 成功 even when no printer was found.
            PrinterList1.Clear();
            foreach (string item in getPrinterList())
            {
                PrinterInfo pinfo = new PrinterInfo();
                int devicehandle = openPrinter(item);
                pinfo.DeviceHandle = devicehandle;
                pinfo.Name = item;
                pinfo.Status = "联机";
                pinfo.WorkStatusInfo = "就绪";
                pinfo.OriginalMessage = "";
                PrinterList1.Add(pinfo);

                USB190DLL.SetSinglePrnTimeout(devicehandle, 3000, 3000);  //设置超时
                USB190DLL.SetSplitASB(devicehandle, false);  //发送和接收到信息不进行分割处理
            }
            return "成功";
        }

        /// <summary>
        /// 获得USB打印机列表，并返回执行描述。
        /// </summary>
        /// <returns></returns>
        public static string GetPrinterList2()
        {
            //先释放原连接
            if (PrinterList2 != null && PrinterList2.Count > 0)
            {
                ClosePrinter(PrinterList2);
            }

            // Unlike GetPrinterList1, no timeout or split setting is applied to these handles, and
            // the status text written into each entry differs.
            PrinterList2.Clear();
            foreach (string item in getPrinterList())
            {
                PrinterInfo pinfo = new PrinterInfo();
                int devicehandle = openPrinter(item);
                pinfo.DeviceHandle = devicehandle;
                pinfo.Name = item;
                pinfo.Status = "已插入USB连接线";
                pinfo.WorkStatusInfo = "";
                pinfo.OriginalMessage = "";
                PrinterList2.Add(pinfo);
            }

            //异常存在两台重名打印机！

            if (PrinterList2.Count > 1)
            {
                bool blnErr = false;
                // Compares every pair once; for names A, B, A the pair i=0, j=2 matches. When the
                // error text is returned, the list still keeps all entries, duplicates included.
                for (int i = 0; i < PrinterList2.Count - 1; i++)
                {
                    for (int j = i + 1; j < PrinterList2.Count; j++)
                    {
                        if (PrinterList2[i].Name == PrinterList2[j].Name) blnErr = true;
                    }
                }
                if (blnErr) return "异常：存在多台重名打印机！";
            }
            return "成功";
        }

        /// <summary>
        /// 获取USB打印机/释放原连接--A线
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string GetPrinterListA(string item)
        {
            //先释放原连接
            if (PrinterList1 != null && PrinterList1.Count > 0)
            {
                ClosePrinter(PrinterList1);
            }

            // Replaces PrinterList1 with exactly one entry for the given name, with no
            // enumeration; the result is 成功 whatever the open returned.
            PrinterList1.Clear();
            PrinterInfo pinfo = new PrinterInfo();
            int devicehandle = openPrinter(item);
            pinfo.DeviceHandle = devicehandle;
            pinfo.Name = item;
            pinfo.Status = "联机";
            pinfo.WorkStatusInfo = "就绪";
            pinfo.OriginalMessage = "";
            PrinterList1.Add(pinfo);

            USB190DLL.SetSinglePrnTimeout(devicehandle, 3000, 3000);  //设置超时
            USB190DLL.SetSplitASB(devicehandle, false);  //发送和接收到信息不进行分割处理

            return "成功";
        }
        /// <summary>
        /// 获取USB打印机/释放原连接--B线
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static string GetPrinterListB(string item)
        {
            //先释放原连接
            if (PrinterList2 != null && PrinterList2.Count > 0)
            {
                ClosePrinter(PrinterList2);
            }

            // Same as GetPrinterListA but for PrinterList2, and unlike GetPrinterList2 it applies
            // the timeout and split settings.
            PrinterList2.Clear();
            PrinterInfo pinfo = new PrinterInfo();
            int devicehandle = openPrinter(item);
            pinfo.DeviceHandle = devicehandle;
            pinfo.Name = item;
            pinfo.Status = "联机";
            pinfo.WorkStatusInfo = "就绪";
            pinfo.OriginalMessage = "";
            PrinterList2.Add(pinfo);

            USB190DLL.SetSinglePrnTimeout(devicehandle, 3000, 3000);  //设置超时
            USB190DLL.SetSplitASB(devicehandle, false);  //发送和接收到信息不进行分割处理

            return "成功";
        }

        /// <summary>
        /// 初始打印机
        /// </summary>
        /// <param name="printname"></param>
        public static string OpenAndGetDH(string printname)
        {
            // Appends to PrinterList1 without closing or clearing it, so repeated calls grow the
            // list: a printer opened second sits at index 1 for the index-based methods. A failed
            // open is still appended, with handle -1.
            PrinterInfo pinfo = new PrinterInfo();
            int devicehandle = openPrinter(printname);
            pinfo.DeviceHandle = devicehandle;
            pinfo.Name = printname;
            pinfo.Status = "联机";
            pinfo.WorkStatusInfo = "";
            pinfo.OriginalMessage = "";
            PrinterList1.Add(pinfo);

            USB190DLL.SetSinglePrnTimeout(devicehandle, 3000, 3000);  //设置超时
            USB190DLL.SetSplitASB(devicehandle, false);  //发送和接收到信息不进行分割处理

            // Only the handle decides the result; the return values of the settings calls above
            // are not checked.
            return devicehandle > 0 ? "成功" : "失败";
        }

        #endregion

        #region 发送处理USB打印机的指令及信息

        /// <summary>
        /// 发送打印指令
        /// </summary>
        /// <param name="pinfo">打印机Model</param>
        /// <param name="scriptStr">发送内容</param>
        /// <returns></returns>
        public static unsafe string SendPrintScript(PrinterInfo pinfo, string scriptStr)
        {
            string rStr = "成功";
            // A missing printer or a handle of zero or less is reported without calling the DLL.
            if (pinfo == null || pinfo.DeviceHandle<=0)
            {
                rStr = "打印机连接异常！";
            }
            else
            {
                int errCode = -1;  //返回值：-1：失败；1：成功
                uint[] lenpoint = new uint[1];
                // The script is encoded as GBK, unlike the other senders here, which use the
                // default code page or a per-character byte cast.
                byte[] ucSendDataByte = Encoding.GetEncoding("gbk").GetBytes(scriptStr);
                fixed (byte* SnedFixByte = ucSendDataByte)
                {
                    fixed (uint* LenFixpoint = lenpoint)
                    {
                        errCode = USB190DLL.WriteUSBPrinter(pinfo.DeviceHandle, SnedFixByte, (uint)ucSendDataByte.Length, LenFixpoint);
                    }
                }
                // Only the return code is checked; the byte count the DLL writes into lenpoint is
                // ignored. The failure text carries the handle and the full script.
                if (errCode <= 0)
                {
                    rStr = "发送指令失败：" + pinfo.DeviceHandle.ToString() + Environment.NewLine + scriptStr;
                }
            }
            return rStr;
        }

        /// <summary>
        /// 得到打印机状态
        /// </summary>
        /// <param name="printerIndex">打印机序号</param>
        /// <param name="returnMessage">返回的状态信息</param>
        /// <returns></returns>
        public static string GetPrinterStatus(int printerIndex, out string returnMessage)
        {
            returnMessage = "";
            // Throws ArgumentOutOfRangeException when printerIndex is not a valid position in
            // PrinterList1.
            PrinterInfo pinfo = PrinterList1[printerIndex];
            string _rMsg = "";

            _rMsg = sendCommandAndReturnBinaryMessage(printerIndex, ZPL.ControlQueryStatus, out returnMessage);
            // The entry's fields change only on success; on failure they keep their previous
            // values and the error text is returned. With isJianChe false, the reply is sixteen
            // zeros, which parses to 就绪 and yields 联机并就绪.
            if (_rMsg == "成功")
            {
                pinfo.OriginalMessage = returnMessage;
                pinfo.WorkStatusInfo = parseQueryStatusMessage(returnMessage);

                if (pinfo.WorkStatusInfo == "就绪")
                    pinfo.Status = "联机并就绪";
                else
                    pinfo.Status = "联机未就绪";
            }
            return _rMsg;
        }

        /// <summary>
        /// 发送指令并以二进制字符串返回回执信息
        /// </summary>
        /// <param name="printerIndex"></param>
        /// <param name="commandScript"></param>
        /// <param name="returnMessage"></param>
        /// <returns></returns>
        public static unsafe string sendCommandAndReturnBinaryMessage(int printerIndex,string commandScript, out string returnMessage)
        {
            PrinterInfo pinfo = PrinterList1[printerIndex];
            returnMessage = "";
            // When isJianChe is false, nothing is sent or read; the else branch reports success
            // with sixteen zero digits, which parseQueryStatusMessage reads as ready.
            if (Common.Session.isJianChe)
            {
                int errCode = -1;  //-1：失败 1：成功
                uint[] lenpoint = new uint[1];

                // Each character is cast to a byte, keeping only its low eight bits, which equals
                // its ASCII code only for ASCII characters. The extra zero byte at the end is not
                // sent, because the length passed is the command's own length.
                byte[] temByte = new byte[(commandScript.Length + 1)];
                for (int i = 0; i < commandScript.Length; i++)
                    temByte[i] = (byte)commandScript[i];

                fixed (byte* pSendData = temByte)
                {
                    fixed (uint* pLenPoint = lenpoint)
                    {
                        errCode = USB190DLL.WriteUSBPrinter(pinfo.DeviceHandle, pSendData, (uint)commandScript.Length, pLenPoint);
                    }
                }
                if (errCode <= 0)
                {
                    return "发送指令异常1：" + pinfo.DeviceHandle.ToString() + "," + errCode.ToString() + Environment.NewLine + "    发送查询状态指令执行结果异常！";
                }
                else
                {
                    byte[] revDatachar = new byte[100];
                    uint[] revLenCounts = new uint[1];
                    int readResult = -100;

                    fixed (byte* revData = revDatachar)
                    {
                        fixed (uint* revLenpoint = revLenCounts)
                        {
                            // At most 20 bytes are requested into the 100-byte buffer;
                            // revLenCounts receives how many arrived, and only a return value of
                            // exactly 1 counts as success.
                            readResult = USB190DLL.ReadUSBPrinter(pinfo.DeviceHandle, revData, 20, revLenpoint);
                        }
                    }

                    if (readResult == 1)
                    {
                        System.Text.StringBuilder sb = new StringBuilder();
                        string _stab = "";
                        // Each received byte becomes eight binary digits, most significant first,
                        // padded with leading zeros: 0x05 gives 101 and then 00000101. A two-byte
                        // reply therefore yields the sixteen digits that parseQueryStatusMessage
                        // reads.
                        for (int i = 0; i < revLenCounts[0]; i++)
                        {
                            _stab = Convert.ToString(revDatachar[i], 2);
                            // j holds the length before padding, so exactly 8 - j zeros are
                            // prefixed.
                            for (int j = _stab.Length, k = 0; k < (8 - j); k++)
                                _stab = "0" + _stab;
                            sb.Append(_stab);
                        }
                        returnMessage = sb.ToString();
                        return "成功";
                    }
                    else
                    {
                        return "读取返回信息异常：" + pinfo.DeviceHandle.ToString() + "," + readResult.ToString() + Environment.NewLine + "    读取状态信息函数执行结果异常！";
                    }
                }
            }
            else
            {
                returnMessage = "0000000000000000";
                return "成功";
            }
        }

        /// <summary>
        /// 得到打印机状态
        /// </summary>
        /// <param name="curPrinter">打印机Model</param>
        /// <param name="returnMessage">返回的状态信息</param>
        /// <returns></returns>
        public static string GetPrinterStatus(PrinterInfo curPrinter, out string returnMessage)
        {
            returnMessage = "";
            string _rMsg = "";

            // Same flow as the index overload, but it updates curPrinter directly, so it works for
            // entries of either list.
            _rMsg = sendCommandAndReturnBinaryMessage(curPrinter, ZPL.ControlQueryStatus, out returnMessage);
            if (_rMsg == "成功")
            {
                curPrinter.OriginalMessage = returnMessage;
                curPrinter.WorkStatusInfo = parseQueryStatusMessage(returnMessage);

                if (curPrinter.WorkStatusInfo == "就绪")
                    curPrinter.Status = "联机并就绪";
                else
                    curPrinter.Status = "联机未就绪";
            }
            return _rMsg;
        }

        /// <summary>
        /// 发送指令并以二进制字符串返回回执信息
        /// </summary>
        /// <param name="curPrinter"></param>
        /// <param name="commandScript"></param>
        /// <param name="returnMessage"></param>
        /// <returns></returns>
        public static unsafe string sendCommandAndReturnBinaryMessage(PrinterInfo curPrinter, string commandScript, out string returnMessage)
        {
            // Mirrors the index overload step for step, with curPrinter's handle in place of a
            // PrinterList1 lookup.
            returnMessage = "";
            if (Common.Session.isJianChe)
            {
                int errCode = -1;  //-1：失败 1：成功
                uint[] lenpoint = new uint[1];

                byte[] temByte = new byte[(commandScript.Length + 1)];
                for (int i = 0; i < commandScript.Length; i++)
                    temByte[i] = (byte)commandScript[i];

                fixed (byte* pSendData = temByte)
                {
                    fixed (uint* pLenPoint = lenpoint)
                    {
                        errCode = USB190DLL.WriteUSBPrinter(curPrinter.DeviceHandle, pSendData, (uint)commandScript.Length, pLenPoint);
                    }
                }
                if (errCode <= 0)
                {
                    return "发送指令异常1：" + curPrinter.DeviceHandle.ToString() + "," + errCode.ToString() + Environment.NewLine + "    发送查询状态指令执行结果异常！";
                }
                else
                {
                    byte[] revDatachar = new byte[100];
                    uint[] revLenCounts = new uint[1];
                    int readResult = -100;

                    fixed (byte* revData = revDatachar)
                    {
                        fixed (uint* revLenpoint = revLenCounts)
                        {
                            readResult = USB190DLL.ReadUSBPrinter(curPrinter.DeviceHandle, revData, 20, revLenpoint);
                        }
                    }

                    if (readResult == 1)
                    {
                        System.Text.StringBuilder sb = new StringBuilder();
                        string _stab = "";
                        for (int i = 0; i < revLenCounts[0]; i++)
                        {
                            _stab = Convert.ToString(revDatachar[i], 2);
                            for (int j = _stab.Length, k = 0; k < (8 - j); k++)
                                _stab = "0" + _stab;
                            sb.Append(_stab);
                        }
                        returnMessage = sb.ToString();
                        return "成功";
                    }
                    else
                    {
                        return "读取返回信息异常：" + curPrinter.DeviceHandle.ToString() + "," + readResult.ToString() + Environment.NewLine + "    读取状态信息函数执行结果异常！";
                    }
                }
            }
            else
            {
                returnMessage = "0000000000000000";
                return "成功";
            }
        }

        /// <summary>
        /// 解析查询状态返回值
        /// </summary>
        /// <param name="err"></param>
        /// <returns></returns>
        public static string parseQueryStatusMessage(string err)
        {
            StringBuilder sb = new StringBuilder();
            string _s = "";
            // An empty string and exactly sixteen zeros both mean ready. Any other value needs at
            // least sixteen characters, or Substring throws ArgumentOutOfRangeException;
            // characters after the sixteenth are ignored.
            if (err == "")
                return "就绪";
            else if (err == "0000000000000000")
                return "就绪";
            else
            {
                // Each position whose digit is 1 adds a label, with ; before every label but the
                // first. Example: 1000010000000000 gives 纸/管用尽;上盖翻起. Position 0 is the highest bit
                // of the first reply byte, and positions 1, 2, 7, 10, 11 and 15 add their own
                // number as text.
                if (err.Substring(0, 1) == "1")
                {
                    sb.Append(_s + "纸/管用尽");
                    _s = ";";
                }
                if (err.Substring(1, 1) == "1")
                {
                    sb.Append(_s + "1");
                    _s = ";";
                }
                if (err.Substring(2, 1) == "1")
                {
                    sb.Append(_s + "2");
                    _s = ";";
                }
                if (err.Substring(3, 1) == "1")
                {
                    sb.Append(_s + "色带用尽");
                    _s = ";";
                }
                if (err.Substring(4, 1) == "1")
                {
                    sb.Append(_s + "塞管微动开关");
                    _s = ";";
                }
                if (err.Substring(5, 1) == "1")
                {
                    sb.Append(_s + "上盖翻起");
                    _s = ";";
                }
                if (err.Substring(6, 1) == "1")
                {
                    sb.Append(_s + "赌管");
                    _s = ";";
                }
                if (err.Substring(7, 1) == "1")
                {
                    sb.Append(_s + "7");
                    _s = ";";
                }
                if (err.Substring(8, 1) == "1")
                {
                    sb.Append(_s + "打印头未连接或存在坏点");
                    _s = ";";
                }
                if (err.Substring(9, 1) == "1")
                {
                    sb.Append(_s + "打印机忙");
                    _s = ";";
                }
                if (err.Substring(10, 1) == "1")
                {
                    sb.Append(_s + "10");
                    _s = ";";
                }
                if (err.Substring(11, 1) == "1")
                {
                    sb.Append(_s + "11");
                    _s = ";";
                }
                if (err.Substring(12, 1) == "1")
                {
                    sb.Append(_s + "打印暂停");
                    _s = ";";
                }
                if (err.Substring(13, 1) == "1")
                {
                    sb.Append(_s + "色带认证错误");
                    _s = ";";
                }
                if (err.Substring(14, 1) == "1")
                {
                    sb.Append(_s + "贴纸认证错误");
                     _s=";";
                }
                if (err.Substring(15, 1) == "1")
                {
                    sb.Append(_s + "15");
                    _s=";";
                }

                // A value that is not all zeros but has no 1 in its first sixteen digits, such as
                // twenty-four zeros from a three-byte reply, returns an empty string, which
                // GetPrinterStatus treats as not ready.
                return sb.ToString();
            }
        }

        /// <summary>
        /// 发送继续打印指令
        /// </summary>
        /// <param name="deviceHandle">设备句柄</param>
        /// <returns></returns>
        public static unsafe string ContinuePrint(int deviceHandle)
        {
            int errCode = -1;  //-1：失败 1：成功
            string ucSendDataStr = "~PS";
            uint[] lenpoint = new uint[1];
            // ~PS is encoded with the default code page, and no reply is read.
            byte[] ucSendDataByte = System.Text.Encoding.Default.GetBytes(ucSendDataStr);
            fixed (byte* SendStrFixByte = ucSendDataByte)
            {
                fixed (uint* LenFixpoint = lenpoint)
                {
                    // Shows is set before the write, so it holds this text whether or not the
                    // write succeeds.
                    Common.Session.Shows = ">>>WriteUSBPrinter(继续打印~PS)\r\n";
                    errCode = USB190DLL.WriteUSBPrinter(deviceHandle, SendStrFixByte, (uint)ucSendDataByte.Length, LenFixpoint);
                }
            }
            if (errCode > 0)
                return "成功";
            else
                return "发送指令异常：" + deviceHandle.ToString() + Environment.NewLine + "继续打印指令";
        }

        /// <summary>
        /// 发送初始状态指令
        /// </summary>
        /// <param name="deviceHandle">设备句柄</param>
        /// <param name="SendDataStr">指令内容</param>
        /// <returns></returns>
        public static unsafe string iniStatus(int deviceHandle,string SendDataStr)
        {
            int errCode = -1;  //-1：失败 1：成功
            uint[] lenpoint = new uint[1];
            // Sends SendDataStr unchanged in the default code page and reads no reply; a positive
            // return code means success.
            byte[] ucSendDataByte = System.Text.Encoding.Default.GetBytes(SendDataStr);
            fixed (byte* SendStrFixByte = ucSendDataByte)
            {
                fixed (uint* LenFixpoint = lenpoint)
                {
                    errCode = USB190DLL.WriteUSBPrinter(deviceHandle, SendStrFixByte, (uint)ucSendDataByte.Length, LenFixpoint);
                }
            }
            if (errCode > 0)
                return "成功";
            else
                return "发送指令异常：" + deviceHandle.ToString() + Environment.NewLine + "初始状态指令";
        }

        #region _传感器冗余度 获取与设置 2017-3-3
        /// <summary>
        /// 通过耗材类型获取传感器冗余度
        /// </summary>
        /// <param name="printerIndex"></param>
        /// <param name="hcType"></param>
        /// <returns></returns>
        public static int GetQDsdByType(int printerIndex,string hcType)
        {
            string _dataSend = "";
            // Each consumable type maps to one read command; an unrecognised type leaves the
            // command empty, and the empty command is still sent with length zero.
            switch (hcType)
            {
                case "TZ1":
                    _dataSend = "~WN00@eep,r,76";
                    break;
                case "TZ2":
                    _dataSend = "~WN00@eep,r,7A";
                    break;
                case "TZ3":
                    _dataSend = "~WN00@eep,r,7B";
                    break;
                case "TG1":
                    _dataSend = "~WN00@eep,r,53";
                    break;

                case "TG2":
                    _dataSend = "~WN00@eep,r,7C";
                    break;
                case "TG3":
                    _dataSend = "~WN00@eep,r,7D";
                    break;
                case "QQ":
                    _dataSend = "~WN00@eep,r,54";
                    break;
                default:
                    break;
            }

            string _rMsg = "";
            string returnMessage;
            int returnValueInt32=0;

            bool blnNext = true;

            // The loop ends after a pass: with the value when the reply parses, else with 0 (the
            // send or read failed, or the reply is too short or not hex).
            while (blnNext)
            {
                // The command is sent three times, and only the last call's result and reply are
                // kept; earlier outcomes are overwritten.
                _rMsg = sendCommandAndReturnBinaryMessage(printerIndex, _dataSend, out returnMessage);
                _rMsg = sendCommandAndReturnBinaryMessage(printerIndex, _dataSend, out returnMessage);
                _rMsg = sendCommandAndReturnBinaryMessage(printerIndex, _dataSend, out returnMessage);
                if (_rMsg == "成功")
                {
                    try
                    {
                        // More than 17 digits means at least three bytes, yet four ASCII
                        // characters are needed below. Example: a reply of the characters 0064
                        // arrives as 32 digits, converts back to 0064 and is read as hex, giving
                        // 100. With isJianChe false, the sixteen-zero reply fails this check and
                        // the call returns 0.
                        if (returnMessage.Length > 17)
                        {
                            byte[] returnBytes = GetBytesFromBinaryString(returnMessage);
                            string returnMessageASCII = System.Text.Encoding.ASCII.GetString(returnBytes);
                            returnValueInt32 = Convert.ToInt32(returnMessageASCII.Substring(0, 4), 16);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                blnNext = false;
            }
            return returnValueInt32;
        }

        /// <summary>
        /// 按规格读取打印机配置值
        /// </summary>
        /// <param name="printerIndex"></param>
        /// <param name="gg"></param>
        /// <returns></returns>
        public static int GetTZpyByGG(int printerIndex,string gg)
        {
            string _dataSend = "";
            // Specs 0, 1 and 2 each select a read command; other values leave it empty, and the
            // empty command is still sent.
            switch (gg)
            {
                case "0":
                    _dataSend = "~WN00@eep,r,81,0,7";
                    break;
                case "1":
                    _dataSend = "~WN00@eep,r,81,8,15";
                    break;
                case "2":
                    _dataSend = "~WN00@eep,r,82,0,7";
                    break;
                default:
                    break;
            }
            string _rMsg = "";
            string returnMessage;
            int returnValueInt32 = 0;
            bool blnNext = true;
            while (blnNext)
            {
                // As in GetQDsdByType, three identical sends keep only the last result and reply.
                _rMsg = sendCommandAndReturnBinaryMessage(printerIndex, _dataSend, out returnMessage);
                _rMsg = sendCommandAndReturnBinaryMessage(printerIndex, _dataSend, out returnMessage);
                _rMsg = sendCommandAndReturnBinaryMessage(printerIndex, _dataSend, out returnMessage);
                if (_rMsg == "成功")
                {
                    try
                    {
                        // This check needs only two bytes, but Substring(0, 4) needs four
                        // characters. A shorter reply throws, and the call returns 0.
                        if (returnMessage.Length > 15)
                        {
                            // With isJianChe false, the sixteen zeros become two zero bytes,
                            // Substring(0, 4) throws, and 0 is returned.
                            byte[] returnBytes = GetBytesFromBinaryString(returnMessage);
                            string returnMessageASCII = System.Text.Encoding.ASCII.GetString(returnBytes);
                            returnValueInt32 = Convert.ToInt32(returnMessageASCII.Substring(0, 4), 16);
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                blnNext = false;
            }
            return returnValueInt32;
        }

        /// <summary>
        /// 将数据BinaryString转为byte[]
        /// </summary>
        /// <param name="binary"></param>
        /// <returns></returns>
        public static byte[] GetBytesFromBinaryString(String binary)
        {
            List<byte> list = new List<byte>();
            // Reads eight digits per byte, the inverse of the padding in
            // sendCommandAndReturnBinaryMessage: 0011000000110001 gives 0x30 and 0x31, the
            // characters 01. A length that is not a multiple of eight makes the last Substring
            // throw, and a character other than 0 or 1 makes Convert.ToByte throw.
            for (int i = 0; i < binary.Length; i += 8)
            {
                String t = binary.Substring(i, 8);
                list.Add(Convert.ToByte(t, 2));
            }
            return list.ToArray();
        }

        public static string SetQDsdByType(int printerIndex,string hcType, int _dz)
        {
            // The value is written as uppercase hex padded to four digits: 100 gives 64 and then
            // 0064. Values above 0xFFFF give more digits, and a negative value gives eight, since
            // Convert.ToString uses the two's complement form; -1 gives FFFFFFFF.
            string posi = Convert.ToString(_dz, 16).PadLeft(4, '0').ToUpper();

            StringBuilder _sb = new StringBuilder();
            switch (hcType)
            {
                case "TZ1":
                    _sb.AppendLine("~WN00@eep,w,76," + posi);
                    break;
                case "TZ2":
                    _sb.AppendLine("~WN00@eep,w,7A," + posi);
                    break;
                case "TZ3":
                    _sb.AppendLine("~WN00@eep,w,7B," + posi);
                    break;
                case "TG1":
                    _sb.AppendLine("~WN00@eep,w,53," + posi);
                    break;
                case "TG2":
                    _sb.AppendLine("~WN00@eep,w,7C," + posi);
                    break;
                case "TG3":
                    _sb.AppendLine("~WN00@eep,w,7D," + posi);
                    break;
                case "QQ":
                    _sb.AppendLine("~WN00@eep,w,54," + posi);
                    break;
            }
            // The updatecfg line is always appended after the write line, so an unrecognised type
            // sends it alone. AppendLine ends each line with Environment.NewLine.
            _sb.AppendLine("~WN1f@updatecfg");

            // The script goes through SendPrintScript, so it is GBK-encoded and targets
            // PrinterList1 only. Its result text is returned unchanged, and no reply is read to
            // confirm the write.
            string _rMsg = USBPrinterHelper.SendPrintScript(USBPrinterHelper.PrinterList1[printerIndex], _sb.ToString());
            return _rMsg;
        }


        #endregion

        #endregion

    }
}

/*
 * Drives USB printers through the native calls in USB190DLL and keeps every known printer in the
 * static PrinterList, addressed by position. GetPrinterList must fill that list first, and
 * ConnectPrinter then opens a handle. GetPrinterStatus, SendPrintScript and GetEEP reconnect by
 * themselves when no handle is held or the status is not online. Queries go through
 * sendCommandAndReturnBinaryMessage, whose reply bytes become a bit string that
 * parseQueryStatusMessage turns into status text. Public results are "成功" on success or an error
 * message, and callers compare against that exact text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LinePrint.Data;

namespace LinePrint.Logic
{
	public class USB190PrinterHelper
	{
		/// <summary>
		/// 获得当前系统打印机列表
		/// </summary>
		/// <returns></returns>
		public static string GetPrinterList()
		{
			// Rebuilding the list closes the existing handles first, and indexes can change.
			USBPrinterHelper.ClosePrinter(PrinterList);
			PrinterList.Clear();

			PrinterInfo pInfo;
			foreach (var pstr in getPrinterList())
			{
				pInfo = new PrinterInfo();

				// New entries start with handle -1, so the first status query or send goes through
				// ConnectPrinter.
				pInfo.DeviceHandle = -1;
				pInfo.Name = pstr;//"打印机名称"
                pInfo.Status = "已插入USB连接线";
				pInfo.WorkStatusInfo = "";
				pInfo.OriginalMessage = "";

				PrinterList.Add(pInfo);
			}

			// If any two printers share a name the call reports an error, but the list stays
			// filled. One printer or none returns success.
			if(PrinterList.Count>1)
			{
				// 检测是否有重名打印机(存在多台打印机的情况下进行判断)
				bool sameNamePrint = false;
				for(int i=0;i<PrinterList.Count-1;i++)
				{
					for(int j=i+1;j<PrinterList.Count;j++)
					{
						if(PrinterList[i].Name==PrinterList[j].Name)
							sameNamePrint = true;
					}
				}
				if(sameNamePrint)
					return "异常：存在多台重名打印机！";
			}
			
			return "成功";
		}

		/// <summary>
		/// 建立打印机连接
		/// </summary>
		/// <param name="printerIndex">打印机在打印机列表列表集合中的索引值</param>
		/// <returns>成功或连接异常信息</returns>
		public static string ConnectPrinter(int printerIndex)
		{
			string retValue = "成功";

			// Only the upper bound is checked. An index at or past Count, which includes every
			// index when the list is empty, returns an error without touching a device.
			if(printerIndex>=PrinterList.Count)
				return "联机异常，未获取打印机列表或当前索引无效，函数无法正确调用！";

			PrinterInfo printerInfo = PrinterList[printerIndex];

			// An existing handle is reused only if it still answers a status query; otherwise it is
			// closed and the printer is opened again.
			if (printerInfo.DeviceHandle > 0)
			{
				//验证打印句柄是否有效
				string temp="",errMsg="";
				errMsg= sendCommandAndReturnBinaryMessage(printerIndex, Data.ZPL.ControlQueryStatus, out temp);
				if (errMsg == "成功")
					return "成功";
				USB190DLL.CloseUSBPrinter(printerInfo.DeviceHandle);
			}

			// A fresh handle comes from opening the printer by its listed name.
			int iRet = openPrinter(printerIndex);

			// On -1 the entry goes offline with an unknown work status, and the handle stays -1 so
			// later calls try to connect again.
			if (iRet == -1)
			{
				printerInfo.DeviceHandle = iRet;
				printerInfo.Status = "脱机";
				printerInfo.WorkStatusInfo = "未知";
				printerInfo.OriginalMessage = "";
				retValue = "联机异常，OpenUSBPrinter函数调用异常！";
			}
			else
			{
				printerInfo.DeviceHandle = iRet;
				printerInfo.Status = "联机";
				printerInfo.WorkStatusInfo = "未知";
				printerInfo.OriginalMessage = "";
				// Reads and writes on the new handle each time out after 1000 ms.
				USB190DLL.SetSinglePrnTimeout(iRet, 1000, 1000);    //设置读取返回信息超时时间：1000毫秒
			}
			return retValue;
		}

		/// <summary>
		/// 断开打印机链接
		/// </summary>
		/// <param name="printerIndex">打印句柄</param>
		public static void DisconnectPrinter(int printerIndex)
		{
			// An index of -1 is ignored; any other index must be in range.
			if (printerIndex == -1)
				return;

			PrinterInfo printer = PrinterList[printerIndex];
			USB190DLL.CloseUSBPrinter(printer.DeviceHandle);
			// Resetting the handle to -1 and the status to offline makes the next status query or
			// send reconnect.
			printer.DeviceHandle = -1;
			printer.Status = "脱机";
			printer.OriginalMessage = "";
			printer.WorkStatusInfo = "未知";
		}

		/// <summary>
		/// 获得打印机状态
		/// </summary>
		/// <param name="printerIndex">打印机在打印机列表中的索引</param>
		/// <returns>成功或异常信息</returns>
		public static string GetPrinterStatus(int printerIndex)
		{
			PrinterInfo printerInfo = PrinterList[printerIndex];
			string errMsg;

			// A reconnect happens when no handle is held or the status no longer starts with "联机",
			// the prefix shared by all the online states.
			if ((printerInfo.DeviceHandle <= 0) || !printerInfo.Status.StartsWith("联机"))
            {
				errMsg = ConnectPrinter(printerIndex);
				if (errMsg != "成功")
					return errMsg;
			}
            
			string returnMessage="";
			errMsg = sendCommandAndReturnBinaryMessage(printerIndex, Data.ZPL.ControlQueryStatus, out returnMessage);
			if (errMsg == "成功")
			{
                // The raw bit string is kept in OriginalMessage. Only the exact result "就绪" makes
                // the printer online and ready; anything else leaves it online but not ready.
                printerInfo.OriginalMessage = returnMessage;
                printerInfo.WorkStatusInfo = parseQueryStatusMessage(returnMessage);
                if (printerInfo.WorkStatusInfo == "就绪")
                    printerInfo.Status = "联机并就绪";
                else
                    printerInfo.Status = "联机未就绪";
            }
			else
			{
				// A failed query drops the connection, so the next call starts with a fresh open.
				DisconnectPrinter(printerIndex);
			}	     
			return errMsg;
		}
        public static String SendPrintScript(int printerIndex, String scriptText)
        {
            PrinterInfo printerInfo = PrinterList[printerIndex];
            string errMsg;
            if ((printerInfo.DeviceHandle <= 0) || !printerInfo.Status.StartsWith("联机"))
            {
               
                errMsg = ConnectPrinter(printerIndex);
                if (errMsg != "成功")
                    return errMsg;
            }
            unsafe
            {
                int iRet = -1;
			    uint[] written = new uint[1];
			    // The script is encoded with the system default code page, and characters that
			    // code page cannot represent are not sent as written.
			    byte[] myData = System.Text.Encoding.Default.GetBytes(scriptText);
			    fixed (byte* pBuffer = myData)
			    {
				    fixed (uint* pCount = written)
				    {
					    iRet = USB190DLL.WriteUSBPrinter(printerInfo.DeviceHandle, pBuffer, (uint)myData.Length, pCount);
				    }
			    }
			    // Success depends only on WriteUSBPrinter returning above 0. The failure message
			    // includes the whole script.
			    if (iRet > 0)
			    {
				    return "成功";
			    }
			    else
			    {
				    return "发送指令异常：" + Environment.NewLine + scriptText;
			    }

            }

		}

        /// <summary>
        /// Sends QueryEEP with "64" to "67" for nameIndex 0 to 3, then handles the reply exactly as
        /// GetPrinterStatus does, updating the stored status fields.
        /// </summary>
        public static string GetEEP(int printerIndex, int nameIndex)
        {
            PrinterInfo printerInfo = PrinterList[printerIndex];
            string errMsg;

            if ((printerInfo.DeviceHandle <= 0) || !printerInfo.Status.StartsWith("联机"))
            {
                errMsg = ConnectPrinter(printerIndex);
                if (errMsg != "成功")
                    return errMsg;
            }

            string tempScript = "";
            if (nameIndex == 0)
                tempScript=string.Format(Data.ZPL .QueryEEP ,"64");
            else if (nameIndex == 1)
                tempScript = string.Format(Data.ZPL.QueryEEP, "65");
            else if (nameIndex == 2)
                tempScript = string.Format(Data.ZPL.QueryEEP, "66");
            else if (nameIndex == 3)
                tempScript = string.Format(Data.ZPL.QueryEEP, "67");

            string returnMessage = "";
            errMsg = sendCommandAndReturnBinaryMessage(printerIndex, tempScript, out returnMessage);
            if (errMsg == "成功")
            {
                printerInfo.OriginalMessage = returnMessage;
                printerInfo.WorkStatusInfo = parseQueryStatusMessage(returnMessage);
                if (printerInfo.WorkStatusInfo == "就绪")
                    printerInfo.Status = "联机并就绪";
                else
                    printerInfo.Status = "联机未就绪";
            }
            else
            {
                DisconnectPrinter(printerIndex);
            }
            return errMsg;
        }

		/// <summary>
		/// 获得USB打印机列表
		/// </summary>
		/// <returns>USB打印机列表集合</returns>
		private static unsafe List<string> getPrinterList()
		{
			// EnumUSBPrinter fills a 256-byte buffer with names separated by '@' and returns their
			// count. A count of zero or below gives an empty list.
			List<string> printerList=new List<string>();
			
			byte[] lpBuf = new byte[256];
			int iRet = -1;
			fixed (byte* pBuffer = lpBuf)
			{
				iRet = USB190DLL.EnumUSBPrinter(pBuffer);
			}
            
			if (iRet <= 0)
				return printerList;

			char[] myChar = Encoding.Default.GetChars(lpBuf);

			// Each '@' becomes a NUL so every name ends with its own terminator; the zero-filled
			// buffer ends the last name.
			for (int i = 0; i < new string(myChar).Length; i++)
			{
				if (myChar[i] == '@')
					myChar[i] = '\0';
			}
			fixed (char* pfApp = myChar)
			{
				char* pfTemp = pfApp;
				// The loop walks iRet names: new string(char*) reads up to the next NUL, then the
				// pointer skips the name and its NUL. Example: "A@BC" with count 2 gives "A" and
				// "BC".
				for (int i = 0; i < iRet; i++)
				{
					printerList.Add(new string(pfTemp));
					pfTemp += new string(pfTemp).Length;
					pfTemp += 1;
				}
			}
            
			return printerList;
		}

		/// <summary>
		/// 打开USB打印机
		/// </summary>
		/// <param name="printerIndex">打印机在打印机集合集中的索引值</param>
		/// <returns>打印句柄</returns>
		private static unsafe int openPrinter(int printerIndex)
		{
			PrinterInfo printerInfo = PrinterList[printerIndex];
			int iRet;
			string name = printerInfo.Name;
			// The buffer is one byte longer than the encoded name, so the last byte stays zero and
			// ends the string for the native call.
			byte[] lpBuf = new byte[Encoding.Default.GetByteCount(name) + 1];
			Encoding.Default.GetBytes(name, 0, name.Length, lpBuf, 0);

			fixed (byte* pBuffer = lpBuf)
			{
				iRet = USB190DLL.OpenUSBPrinter(pBuffer);
			}
            return iRet;
		}
        
		/// <summary>
		/// 发送查询打印机状态指令，并返回
		/// </summary>
		/// <param name="printerIndex">打印机在打印机列表中集合中的索引值</param>
		/// <param name="commandScript">指令内容，以ZPL格式书写</param>
		/// <param name="returnMessage">返回的16位二进制状态信息</param>
		/// <returns>成功或查询指令发送执行结果异常信息</returns>
		public static unsafe string sendCommandAndReturnBinaryMessage(int printerIndex, string commandScript, out string returnMessage)
		{
            // The stored handle is used as it is; every caller here has checked or opened it
            // first.
            PrinterInfo printerInfo = PrinterList[printerIndex];
            returnMessage = "";
            // 单次读取状态信息(对Split ASB处理进行规避)
			USB190DLL.SetSplitASB(printerInfo.DeviceHandle,false);

            // 发送状态查询命令
			int actWrite = -1;
			uint[] written = new uint[1];
			// Each character is cast to one byte, so commands must be plain ASCII. The extra zero
			// byte is not counted in the length written.
			byte[] myData = new byte[commandScript.Length + 1];
			for (int i = 0; i < commandScript.Length; i++)
				myData[i] = (byte)commandScript[i];
			fixed (byte* pBuffer = myData)
			{
				fixed (uint* pCount = written)
				{
                    actWrite = USB190DLL.WriteUSBPrinter(printerInfo.DeviceHandle, pBuffer, (uint)commandScript.Length, pCount);
				}
			}
			
			if (actWrite <= 0)
                return "发送指令异常：" + Environment.NewLine + "    发送查询状态指令执行结果异常！";

			byte[] lpBuf = new byte[100];
			uint[] size = new uint[1];
			int iRet = -1;
			fixed (byte* pBuffer = lpBuf)
			{
				fixed (uint* pCount = size)
				{
                    // At most 20 bytes are read, and the count actually read ends up in size[0].
                    iRet = USB190DLL.ReadUSBPrinter(printerInfo.DeviceHandle, pBuffer, 20, pCount);
				}
			}

			// 删除单次读取状态信息(对Split ASB处理进行规避)
			USB190DLL.SetSplitASB(printerInfo.DeviceHandle,true);

			// Only a return value of 1 counts as a successful read.
			if (iRet == 1)
			{
                StringBuilder sb = new StringBuilder();
				string temp = "";
				// Each byte becomes eight binary digits, high bit first, so 0x05 gives "00000101".
				// A two-byte reply yields the 16 characters that parseQueryStatusMessage expects.
				for (int i = 0; i < size[0]; i++)
				{
					temp = Convert.ToString(lpBuf[i], 2);
					for (int j = temp.Length; j < 8; j++)
						temp = "0" + temp;
					sb.Append(temp);
				}
                returnMessage= sb.ToString();
                return "成功";
			}
			else
			{
                return "读取返回信息异常：" + Environment.NewLine + "    读取状态信息函数执行结果异常！";
			}
		}

		/// <summary>
		/// 按位解析16位状态信息的说明
		/// </summary>
		/// <param name="err">返回的16位二进制状态信息</param>
		/// <returns>解析出传递的16位二进制状态信息对应的描述信息</returns>
		private static string parseQueryStatusMessage(string err)
		{
			StringBuilder sb=new StringBuilder();
			string split="";
			// A string of sixteen zeros means ready. Otherwise each '1', first character first,
			// adds its message, and the messages are joined with ';'. Example: "0100000000000001"
			// gives the messages for positions 1 and 15.
			if(err=="0000000000000000")
				return "就绪";

            // Only the first 16 characters are examined, and a shorter string makes Substring
            // throw.
            if (err.Substring(0, 1) == "1") { sb.Append(split + "贴纸将尽"); split = ";"; }
			if (err.Substring(1, 1) == "1") { sb.Append(split + "贴纸、套管等耗材用尽"); split = ";"; }
			if (err.Substring(2, 1) == "1") { sb.Append(split + "指令错误"); split = ";"; }
			if (err.Substring(3, 1) == "1") { sb.Append(split + "碳带将尽"); split = ";"; }
			if (err.Substring(4, 1) == "1") { sb.Append(split + "碳带用尽"); split = ";"; }
			if (err.Substring(5, 1) == "1") { sb.Append(split + "上盖翻起"); split = ";"; }
			if (err.Substring(6, 1) == "1") { sb.Append(split + "堵管"); split = ";"; }
			if (err.Substring(7, 1) == "1") { sb.Append(split + "打印机忙"); split = ";"; }
			if (err.Substring(8, 1) == "1") { sb.Append(split + "打印头未连接或存在坏点"); split = ";"; }
			if (err.Substring(9, 1) == "1") { sb.Append(split + "打印头温度异常"); split = ";"; }
			if (err.Substring(10, 1) == "1") { sb.Append(split + "打印头抬起压下及切刀机构异常"); split = ";"; }
			if (err.Substring(11, 1) == "1") { sb.Append(split + "保留位错误"); split = ";"; }
			if (err.Substring(12, 1) == "1") { sb.Append(split + "保留位错误"); split = ";"; }
			if (err.Substring(13, 1) == "1") { sb.Append(split + "打印机暂停"); split = ";"; }
			if (err.Substring(14, 1) == "1") { sb.Append(split + "碳带盒认证错误"); split = ";"; }
			if (err.Substring(15, 1) == "1") { sb.Append(split + "贴纸盒认证错误"); split = ";"; }

			return sb.ToString();
		}

		/// <summary>
		/// Shared state for every method here; each printerIndex argument is a position in this
		/// list.
		/// </summary>
		public static List<PrinterInfo> PrinterList = new List<PrinterInfo>();
        public static bool IsQueryStatus = false;  //判断用户状态轮询时的状态查询状态（线程保护）
        public static bool IsReturnMessage = false;   //判断用户状态轮询时的状态查询状态（线程保护）

    }
}

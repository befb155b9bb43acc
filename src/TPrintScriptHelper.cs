/*
 * Builds a printer command script as one string and hands it to
 * TRawPrintHelper.SendStringToPrinter, which sends it as raw bytes. BuildItemScript turns each
 * print item (TPrintItemStyle) into a run of ESC-prefixed commands by calling BuildSingleScript
 * once per setting. Item text goes through ParseSpecialText, which turns backslash escapes into
 * ESC commands. A full script starts with a clear-memory command, then lists the items, then may
 * end with a trailer from BuildDocScript holding material, diameter and copy count. The public
 * PrintDoc methods differ in which of these parts they include, and PrintDoc2 and PrintDoc3 keep
 * the script they last built in the static PrScript.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using LinePrint.Data;

namespace LinePrint.Logic
{
    public class TPrintScriptHelper
    {
        /// <summary>
        /// Shared by PrintDoc2 and PrintDoc3: every branch assigns it afresh before sending, so
        /// nothing left from an earlier call reaches the printer.
        /// </summary>
        private static string PrScript = "";
        /// <summary>
        /// BuildSingleScript writes these letters after an ESC (0x1b) byte; the letter selects the
        /// command and any characters after it are its argument.
        /// </summary>
        private const char COMMAND_DELETEALL = 'D';   //清除打印机所有记忆
        private const char COMMAND_PRINTTXT = 'I';    //打印出已记忆的物料标签

        private const char COMMAND_PRINTPIC = 'B';    //打印图片

        private const char COMMAND_NEWPAGE = 'E';     //换新页

        private const char COMMAND_LINES = 'G';       //标签行数设定

        private const char COMMAND_DIRECTION = 'F';   //标签显示方向设定("水平/水平","垂直/垂直","垂直/水平")

        private const char COMMAND_BORDER = 'K';      //边框线风格设定("无","方框","圆框","尖框","左尖框","右尖框")

        private const char COMMAND_CHARSIZE = 'S';    //字符大小设定("2mm半角","2mm全角","3mm半角","3mm全角","6mm半角","6mm全角","1.3mm全角")

        private const char COMMAND_INTERVAL = 'P';    //字距的设定("小","中","大")

        private const char COMMAND_ALIGNAUTO = 'Y'; //标签长度自动字间指定(单位毫米,标签的长度,精确到0.01mm)

        private const char COMMAND_ALIGNCENTER = 'N'; //标签长度中央指定(单位毫米,标签的长度,精确到0.01mm)

        private const char COMMAND_ALIGNLEFT = 'L';   //标签长度左侧指定(单位毫米,标签的长度,精确到0.01mm)

        private const char COMMAND_COUNT = 'R';       //指定重复打印数(000-999)

        private const char COMMAND_NEXTLINE = 'C';    //换行（\n或换行符)

        private const char COMMAND_SPECIFY = 'V';     //指定打印字符（\v）

        private const char COMMAND_DECIMAL = 'A';     //指定按10进键的ASCII码指定的打印字符（\an）

        private const char COMMAND_HEX = 'H';         //指定按16进键的ASCII码指定的打印字符（\hn）

        private const char COMMAND_ATOZ = 'W';        //字母大小写，排序\wn

        private const char COMMAND_AreaExtension = 'T';//\T 扩展 区域扩展多个换行\Tn

        private const char COMMAND_IsMulitLine = 'U';//是否增加多行打印\U多个换行\Un

        private const char COMMAND_TXT = '\x00';      //COMMAND_TXT识别标志

        private const char COMMAND_PICDATA = '\x01';  //COMMAND_PICDATA识别标志

        private const char COMMAND_COMMEND = '\x1A';  //COMMAND_COMMEND识别标志

        private const int PRINT_DPI = 300;            //打印分辨率300DPI

        private const char CHINESEBEGIN = '\x0081';   //中文字符的起始码

        //处理脚本文字里的特殊字符：\n,\a,\h,\v,\w等
        private static string ParseSpecialText(string param)
        {
            // Each check below looks only at the first occurrence of its marker, but Replace then
            // rewrites every occurrence of that two-character marker. For example, "A\\nB" becomes
            // "A", ESC, 'C', "B".
            int loc = -1;
            string sParam = param, sTemp = "";
            loc = sParam.IndexOf("\\n");
            if (loc > -1)
            {
                sTemp = "";
                sTemp += (char)0x1b;
                sTemp += COMMAND_NEXTLINE;
                sParam = sParam.Replace("\\n", sTemp);
            }

            loc = sParam.IndexOf("\\a");
            // The \a marker is converted only when at least five characters follow it and the
            // first of them is 0, 1 or 2. Only the backslash and letter become ESC 'A'; the digits
            // stay in place as the argument.
            if (loc > -1 && (sParam.Length - loc) > 6)
            {
                char end1 = sParam[loc + 2];
                string end2 = sParam.Substring(loc + 3, 4);
                if (end1 == '0' || end1 == '1' || end1 == '2')
                {
                    sTemp = "";
                    sTemp += (char)0x1b;
                    sTemp += COMMAND_DECIMAL;
                    sParam = sParam.Replace("\\a", sTemp);
                }
            }

            loc = sParam.IndexOf("\\h");
            // Same length and first-digit rule as \a, producing ESC 'H'.
            if (loc > -1 && (sParam.Length - loc) > 6)
            {
                char end1 = sParam[loc + 2];
                string end2 = sParam.Substring(loc + 3, 4);
                if (end1 == '0' || end1 == '1' || end1 == '2')
                {
                    sTemp = "";
                    sTemp += (char)0x1b;
                    sTemp += COMMAND_HEX;
                    sParam = sParam.Replace("\\h", sTemp);
                }
            }

            loc = sParam.IndexOf("\\w");
            // The \w marker needs at least two characters after it before it becomes ESC 'W'.
            if (loc > -1 && (sParam.Length - loc) > 3)
            {
                sTemp = "";
                sTemp += (char)0x1b;
                sTemp += COMMAND_ATOZ;
                sParam = sParam.Replace("\\w", sTemp);
            }

            loc = sParam.IndexOf("\\v");
            // The \v marker is converted with no length check.
            if (loc > -1)
            {
                sTemp = "";
                sTemp += (char)0x1b;
                sTemp += COMMAND_SPECIFY;
                sParam = sParam.Replace("\\v", sTemp);
            }

            return sParam;
        }

        //处理（单个）脚本参数
        private static string BuildSingleScript(string command, string param)
        {
            StringBuilder sb = new StringBuilder();
            // 图形 and 注释 have no case in the switch below, so they yield an empty string. Any other
            // unknown command name yields a lone ESC.
            if (command != "文字" && command != "图形" && command != "注释")   //如果是文本或者图形或者注释，则不需要开始命令字符
                sb.Append((char)0x1b);

            switch (command)
            {
                case "方向":
                    sb.Append(COMMAND_DIRECTION);
                    // A value matching none of the listed names writes the command letter with no
                    // digit; the border, size and interval cases behave the same way.
                    if (param == "水平/水平")
                    {
                        sb.Append('0');
                    }
                    else if (param == "垂直/垂直")
                    {
                        sb.Append('1');
                    }
                    else if (param == "垂直/水平")
                    {
                        sb.Append('2');
                    }
                    break;
                case "长度":
                    int lenth1 = 0;
                    // 自动 writes only the letter with no digits. A value that is neither 自动 nor
                    // contains 居中 or 居左 leaves just the ESC.
                    if (param == "自动")
                    {
                        sb.Append(COMMAND_ALIGNAUTO);
                    }
                    else if (param.IndexOf("居中") > -1)  //长度：居中10.5
                    {
                        sb.Append(COMMAND_ALIGNCENTER);

                        // The value after the two-character "居中" prefix is padded to three integer
                        // digits and two fraction digits and written without its decimal point. For
                        // example, "居中10.5" becomes "01050" and "居中10" becomes "01000". An integer
                        // part longer than three digits is not trimmed.
                        string paramTemp = param.Substring(2);
                        string[] aLength = paramTemp.Split('.');
                        lenth1 = aLength[0].Length;

                        for (int k = 0; k < (3 - lenth1); k++)
                            aLength[0] = "0" + aLength[0];

                        if (aLength.Length == 1)
                        {
                            aLength[0] = aLength[0] + "00";
                            sb.Append(aLength[0]);
                        }
                        else
                        {
                            // The fraction is right-padded to two digits but not trimmed, so
                            // "居中10.125" gives "010125".
                            sb.Append(aLength[0] + aLength[1].PadRight(2, '0'));
                        }
                    }
                    else if (param.IndexOf("居左") > -1)
                    {
                        sb.Append(COMMAND_ALIGNLEFT);

                        // The two-character prefix and the last character are removed first. That
                        // last character is then appended after the digits, so "居左10.5X" yields
                        // "01050X".
                        string paramTemp = param.Substring(2, param.Length - 3);

                        string[] aLength = paramTemp.Split('.');
                        lenth1 = aLength[0].Length;

                        for (int k = 0; k < (3 - lenth1); k++)
                            aLength[0] = "0" + aLength[0];

                        if (aLength.Length == 1)
                        {
                            aLength[0] = aLength[0] + "00";
                            paramTemp = aLength[0];
                        }
                        else
                        {
                            paramTemp = aLength[0] + aLength[1].PadRight(2, '0');
                        }
                        paramTemp = paramTemp + param.Substring(param.Length - 1);

                        sb.Append(paramTemp);
                    }
                    break;
                case "边框线":
                    sb.Append(COMMAND_BORDER);
                    if (param == "无")
                    {
                        sb.Append('0');
                    }
                    else if (param == "方框")
                    {
                        sb.Append('1');
                    }
                    else if (param == "圆框")
                    {
                        sb.Append('2');
                    }
                    else if (param == "尖框")
                    {
                        sb.Append('3');
                    }
                    else if (param == "左尖框")
                    {
                        sb.Append('4');
                    }
                    else if (param == "右尖框")
                    {
                        sb.Append('5');
                    }
                    break;
                case "字号":
                    sb.Append(COMMAND_CHARSIZE);
                    if (param == "2mm半角")
                    {
                        sb.Append('0');
                    }
                    else if (param == "2mm全角")
                    {
                        sb.Append('1');
                    }
                    else if (param == "3mm半角")
                    {
                        sb.Append('2');
                    }
                    else if (param == "3mm全角")
                    {
                        sb.Append('3');
                    }
                    else if (param == "6mm半角")
                    {
                        sb.Append('4');
                    }
                    else if (param == "6mm全角")
                    {
                        sb.Append('5');
                    }
                    else if (param == "1.3mm全角")
                    {
                        sb.Append('6');
                    }
                    break;
                case "行数":
                    // The line count is copied verbatim, with no padding or check.
                    sb.Append(COMMAND_LINES);
                    sb.Append(param);
                    break;
                case "字距":
                    sb.Append(COMMAND_INTERVAL);
                    if (param == "小")
                    {
                        sb.Append('0');
                    }
                    else if (param == "中")
                    {
                        sb.Append('1');
                    }
                    else if (param == "大")
                    {
                        sb.Append('2');
                    }
                    break;
                case "重复":
                    sb.Append(COMMAND_COUNT);
                    string temp = param;
                    // Pads to three digits, so "5" becomes "005". The loop bound uses the original
                    // length, and longer values are written untrimmed.
                    for (int i = 0; i < 3 - param.Length; i++) temp = "0" + temp;
                    sb.Append(temp);
                    break;
                case "文字":
                    // Text gets no ESC prefix; its escapes are expanded into embedded ESC
                    // commands.
                    sb.Append(ParseSpecialText(param));
                    break;
                case "区域":   //\T 扩展 区域扩展多个换行\Tn
                    // Writes ESC, the letter, then the parameter after escape processing;
                    // BuildItemScript always passes "0" here and for 多行.
                    sb.Append(COMMAND_AreaExtension);
                    sb.Append(ParseSpecialText(param));
                    break;
                case "多行":    //\U多个换行\Un
                    sb.Append(COMMAND_IsMulitLine);
                    sb.Append(ParseSpecialText(param));
                    break;
                case "新页":
                    sb.Append(COMMAND_NEWPAGE);
                    break;
                case "材质直径份数":
                    // The parameter is the four characters built by BuildDocScript, placed after
                    // ESC 'I'.
                    sb.Append(COMMAND_PRINTTXT);
                    sb.Append(param);
                    break;
                case "清空打印机":
                    // ESC 'D' alone; BuildScript, BStop and PrintDoc3 put it at the very start of
                    // a script.
                    sb.Append(COMMAND_DELETEALL);
                    break;
                default:
                    break;
            }

            return sb.ToString();
        }

        //处理打印项数据
        private static string BuildItemScript(TPrintItemStyle isdData)
        {
            // Settings are written in a fixed order before the text, and the item ends with ESC
            // 'E', so each item closes its own page.
            StringBuilder sb = new StringBuilder();

            sb.Append(BuildSingleScript("方向", isdData.Direction));

            sb.Append(BuildSingleScript("长度", isdData.Length));

            sb.Append(BuildSingleScript("边框线", isdData.BorderStyle));

            sb.Append(BuildSingleScript("行数", isdData.LineCount));

            sb.Append(BuildSingleScript("字号", isdData.FontSize));

            sb.Append(BuildSingleScript("字距", isdData.CharInterval));

            // Area extension and multi-line are always sent as 0 rather than taken from the item.
            sb.Append(BuildSingleScript("区域", "0"));

            sb.Append(BuildSingleScript("多行", "0"));

            sb.Append(BuildSingleScript("重复", isdData.RepeatCount));

            sb.Append(BuildSingleScript("文字", isdData.Content));

            sb.Append(BuildSingleScript("新页", ""));
            return sb.ToString();
        }

        //处理打印文件参数
        private static string BuildDocScript(TPrintDocParams docParams)
        {
            // The trailer starts with two characters whose codes equal the material and diameter
            // indexes, then a two-digit copy count. For example, a count of 7 gives "07", 42 gives
            // "42", and anything above 99 falls back to "01". The whole is then wrapped as ESC 'I'
            // plus these four characters.
            StringBuilder sb = new StringBuilder();
            //第一字：材质ASCII码
            sb.Append((char)docParams.MaterialIndex);
            //第二字：直径ASCII码
            sb.Append((char)docParams.DiameterIndex);
            //第三、四字：份数
            if (docParams.PrintTimes < 10)
                sb.Append("0" + docParams.PrintTimes.ToString());
            else if (docParams.PrintTimes <= 99)
                sb.Append(docParams.PrintTimes.ToString());
            else
                sb.Append("01");

            return BuildSingleScript("材质直径份数", sb.ToString());
        }

        //处理脚本数据
        private static string BuildScript(Hashtable idsHT, TPrintDocParams docParams)
        {
            // The clear command comes first so earlier printer memory does not mix with the new
            // items. The items follow in key order, so the table's keys must be comparable with
            // one another for the sort.
            StringBuilder sb = new StringBuilder();
            //清空打印机记忆
            sb.Append(BuildSingleScript("清空打印机", ""));
            //处理每一个打印项数据（按键值顺序）
            foreach (DictionaryEntry item in idsHT.Cast<DictionaryEntry>().OrderBy(e => e.Key))
            {
                sb.Append(BuildItemScript((TPrintItemStyle)item.Value));
            }
            //处理加在文件末尾的参数数据
            if (!docParams.OnlySendData)
            {
                // The document trailer is appended only when OnlySendData is false.
                sb.Append(BuildDocScript(docParams));
            }
            return sb.ToString();
        }

        //停止
        private static string BStop()
        {
            // Produces only ESC 'D'; PrintDoc2 and PrintDoc3 place it first to clear printer
            // memory before the items.
            return BuildSingleScript("清空打印机", "");
        }

        //按序号生成所有打印项的脚本字符串
        private static string BShxjb(Hashtable idsHT)
        {
            // Unlike BuildScript, entries are looked up by the integer keys 1 through Count rather
            // than sorted. A missing key, or a value that is not a TPrintItemStyle, gives null,
            // and BuildItemScript then throws when it reads the item's fields.
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i <= idsHT.Count; i++)
            {
                TPrintItemStyle isdData = idsHT[i] as TPrintItemStyle;
                sb.Append(BuildItemScript(isdData));
            }
            return sb.ToString();
        }

        //打印处理
        static public void PrintDoc(string strPrinterName, Hashtable idsHT, TPrintDocParams docParams)
        {
            // Sends the clear command, all items sorted by key and, unless OnlySendData, the
            // trailer, all in one job.
            TRawPrintHelper.SendStringToPrinter(strPrinterName, BuildScript(idsHT, docParams));
        }

        //打印处理
        static public void PrintDoc2(string strPrinterName, Hashtable idsHT, int fdzt, TPrintDocParams docParams)
        {
            // A value of 0 sends clear plus items, 1 sends items only, and any other value sends
            // items plus the trailer unless OnlySendData is set; only mode 0 clears printer memory
            // first.
            if (fdzt == 0)   //如果为0的时候才，需要数据清0
            {
                //在头部增加清空打印机命令
                PrScript = BStop();//软清机
                PrScript = PrScript + BShxjb(idsHT);
                TRawPrintHelper.SendStringToPrinter(strPrinterName, PrScript);
            }
            else if (fdzt == 1)//如果是第一次付打印
            {
                // No clear command and no trailer here, so the items are added to whatever the
                // printer already holds.
                PrScript = BShxjb(idsHT);//只发送打印数据
                TRawPrintHelper.SendStringToPrinter(strPrinterName, PrScript);
            }
            else//其他情况发送打印数据并附加文件参数
            {
                // Items in key order 1..Count, with the trailer added after them unless
                // OnlySendData is set.
                PrScript = BShxjb(idsHT);
                if (!docParams.OnlySendData)
                {
                    //处理加在文件末尾的参数数据
                    PrScript = PrScript + BuildDocScript(docParams);
                }
                TRawPrintHelper.SendStringToPrinter(strPrinterName, PrScript);
            }
        }

        //读取后点击打印按钮专用
        static public void PrintDoc3(string strPrinterName, Hashtable idsHT, TPrintDocParams docParams)
        {
            //在头部增加清空打印机命令
            PrScript = BStop();//软清机
            // Same as PrintDoc2 mode 0, with the trailer also added unless OnlySendData is set, so
            // clear, items and trailer go out together in one job.
            PrScript = PrScript + BShxjb(idsHT);
            if (!docParams.OnlySendData)
            {
                //处理加在文件末尾的参数数据
                PrScript = PrScript + BuildDocScript(docParams);
            }
            // The send's bool result is discarded, so callers receive no success or failure from
            // this method.
            TRawPrintHelper.SendStringToPrinter(strPrinterName, PrScript);
        }
    }
}

/*
 * Turns a Document into one printer command string and sends it to a USB printer. BuildDocScript
 * writes the document-wide settings from the material and printer info, calls BuildPageScript for
 * each page, and ends with the over-cut command. BuildPageScript writes one page block per serial
 * value in the page's range and puts that value into each paragraph's placeholder. It relies on
 * ZPLHelper for the per-paragraph commands. PrintDoc connects through USB190PrinterHelper,
 * requires an online and ready status, then sends the whole script and disconnects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using LinePrint.Data;

namespace LinePrint.Logic
{
    public class PrintScriptHelper
    {
        /// <summary>
        /// Sets where BuildFixLenStr puts its padding: Forward puts it before the text, Backward
        /// after it.
        /// </summary>
        private enum TDirection
        {
            Forward,
            Backward
        }

        // 打印文件参数类实例对象
        public Data.Document PrintDocParams;

        // 打印页结构集合
        public List<Data.PageInfo> PrintItemStyleList;

        private StringBuilder sbPrint = new StringBuilder();

        /// <summary>
        /// 生成打印文件指令字符串
        /// </summary>
        /// <param name="doc">打印文件参数</param>
        /// <returns>ZPL打印指令</returns>
        public static string BuildDocScript(Document doc)
        {
            StringBuilder sb = new StringBuilder(1024);

            // 生成材料基本信息假批指令
            sb.AppendLine(ZPLHelper.GenMaterialScript(doc.Material.NameIndex) );
            sb.AppendLine(Data.ZPL.ControlResumeStatus);

            // 生成打印基本信息假批指令
            sb.AppendLine(ZPLHelper.GenEncryptScript(doc.Material.NameIndex));  //是否进行加密打印
            sb.AppendLine(string.Format(Data.ZPL.ControlDarkness, doc.PrinterInfo.Darkness));  //深浅度
            sb.AppendLine(ZPLHelper.GenCutModeScript(doc.PrinterInfo.CutMode));   //走刀模式
            sb.AppendLine(ZPLHelper.GenPrintSpeedScript(doc.PrinterInfo.PrintSpeed)); //打印速度
            // Only the exact text "无" turns the 6/9 underline off; any other value, including an
            // empty one, sends Y.
            if (doc.PrinterInfo.IsMark69 == "无")
                sb.AppendLine(string.Format(Data.ZPL.Control69UnderLine, "N"));  //进行6/9加下划线
            else
                sb.AppendLine(string.Format(Data.ZPL.Control69UnderLine, "Y"));

            // 生成页打印假批指令
            for (int i = 0; i < doc.PageList.Count; i++)
            {
                // Each page adds the page blocks for its whole serial range, in PageList order.
                sb.AppendLine(BuildPageScript(doc.PageList[i].PageData ));
            }
            sb.AppendLine(Data.ZPL.ControlOverCut); //过切指令
            return sb.ToString();
        }

        /// <summary>
        /// 生成打印页指令字符串
        /// </summary>
        /// <param name="pd">页打印件参数类</param>
        /// <returns>ZPL打印指令</returns>
        public static string BuildPageScript(Data.PageData pd)
        {
            // 取序列号开始及结束编号值
            int startIndex=0, endIndex=0;
            // Serial type 0 prints once with no substitution. Types 1 and 2 read decimal text,
            // types 3 and 4 take the character code of the first character, and any other type
            // reads hex. Example: type 3 with "A" to "C" gives 65 to 67; type 5 with "0A" to "0C"
            // gives 10 to 12.
            if (pd.SerialTypeIndex == 0)
            {
                startIndex = 0;
                endIndex = 0;
            }
            else
            {
                if (pd.SerialTypeIndex == 1 || pd.SerialTypeIndex == 2)
                {
                    // int.Parse throws on text that is not a decimal integer, so bad serial input
                    // fails the whole build.
                    startIndex = int.Parse( pd.SerialStart);
                    endIndex = int.Parse(pd.SerialEnd);
                }
                else if (pd.SerialTypeIndex == 3 || pd.SerialTypeIndex == 4)
                {
                    // Only the first character counts, and an empty SerialStart or SerialEnd
                    // throws.
                    startIndex = System.Convert.ToInt16(pd.SerialStart[0]);
                    endIndex = System.Convert.ToInt16(pd.SerialEnd[0]);
                }
                else
                {
                	startIndex = System.Convert.ToInt32(pd.SerialStart , 16);
                	endIndex = System.Convert.ToInt32(pd.SerialEnd , 16);
                }
            }

            // This local builder is separate from the instance field of the same name, and it
            // collects every page block in the range.
            StringBuilder sbPrint = new StringBuilder(256);
            string str = "";
            string inTemp = "";
            string upDnText = JiaXiaoHe.UpDn.ToString();
            
            // The range includes both ends. If start exceeds end, no page block is written and an
            // empty string is returned.
            for (int index = startIndex; index <= endIndex; index++)
            {
                sbPrint.AppendLine("");
                sbPrint.AppendLine(Data.ZPL.PageBegin);  //打印内容起始指令
                sbPrint.AppendLine(string.Format(Data.ZPL.PageDirection, "I")); //打印页镜像指令
                int lastMatchLength = 0;
                // Type 1 numbers are not zero-padded, so the width shrinks by one English
                // character width for each digit below three. Example: Width 300 and EnFontWidth
                // 30 give 240 for index 7 and 270 for index 42; an index of 100 keeps 300.
                if (pd.SerialTypeIndex == 1)
                {
                    if (index.ToString().Length == 1)
                        lastMatchLength = pd.FontStyle.EnFontWidth * 2;
                    else if (index.ToString().Length == 2)
                        lastMatchLength = pd.FontStyle.EnFontWidth;
                }
                sbPrint.AppendLine(string.Format(Data.ZPL.PageLength, pd.Width-lastMatchLength)); //打印页宽度指令
                sbPrint.AppendLine(string.Format(Data.ZPL.PageWidth, Data.PrinterInfo.PrinterHeaderHeight)); //打印页长度指令
                // When HCXH is 1, UpDn follows a plus sign as the landscape offset, so UpDn 5
                // gives "+5". Any other HCXH value sends "+000".
                if (JiaXiaoHe.HCXH == 1)
                {
                    sbPrint.AppendLine(string.Format(Data.ZPL.PageLandscapeOffset, '+' + upDnText)); //横向偏移调整指令
                }
                else
                {
                    sbPrint.AppendLine(string.Format(Data.ZPL.PageLandscapeOffset, '+'+"000")); //横向偏移调整指令
                }

                // 绘图打印外边框起始点坐标
                int frameLeftOffset = 0;
                // Only Underline and Frame draw anything; any other border style goes straight to
                // the text.
                int frameTopOffset = 0;

                // 绘图打印外边框
                if (pd.BorderStyle == BorderStyle.Underline )
                {
                    frameLeftOffset = 0;
                    // The underline is a bar ContentWidth long, with height and thickness both
                    // UnderLineWidth, placed at ContentOffsetY minus UnderLineOffset and at
                    // ContentOffsetX.
                    frameTopOffset = pd.FontStyle.UnderLineOffset;   //下划线与文字顶部的距离；
                    int frameWidth = pd.ContentWidth;
                    int frameHeight = pd.FontStyle.UnderLineWidth;
                    int frameThickness = pd.FontStyle.UnderLineWidth; //下划线粗细
                    int frameMargin = 0;
                    // RegionLeftTop takes the vertical value first. It is appended without a line
                    // break, so the frame command follows on the same line.
                    sbPrint.AppendFormat(Data.ZPL.RegionLeftTop, pd.ContentOffsetY - frameTopOffset, pd.ContentOffsetX);
                    sbPrint.AppendLine(string.Format(Data.ZPL.DrawFrame, frameHeight, frameWidth, frameThickness, frameMargin));
                }
                else if (pd.BorderStyle == Data.BorderStyle.Frame)
                {
                    frameLeftOffset = pd.FontStyle.FrameMarginLeft;   //外框左边距离打印内容框左边距离
                    frameTopOffset = pd.FontStyle.FrameMarginTop;   //外框下边距离打印内容框下边距离
                    // The frame grows by its margin on both sides, and its origin moves back one
                    // margin. Example: ContentWidth 200 and FrameMarginLeft 5 give width 210,
                    // starting 5 left of ContentOffsetX.
                    int frameWidth = pd.ContentWidth + frameLeftOffset * 2;
                    int frameHeight = pd.ContentHeight + frameTopOffset * 2;
                    int frameThickness = pd.FontStyle.FrameThickness;
                    int frameMargin = 0;
                    sbPrint.AppendFormat(Data.ZPL.RegionLeftTop, pd.ContentOffsetY - frameTopOffset, pd.ContentOffsetX - frameLeftOffset);
                    sbPrint.AppendLine(string.Format(Data.ZPL.DrawFrame, frameHeight, frameWidth, frameThickness, frameMargin));
                }

                for (int linei = 0; linei < pd.LineList.Count; linei++)
                {
                    Data.LineData ld = pd.LineList[linei];
                    for (int pgdi = 0; pgdi < ld.ParagraphList.Count; pgdi++)
                    {
                        Data.ParagraphData pgd = ld.ParagraphList[pgdi];
                        FontStyle fs;
                        // Content paragraphs use their own font; other paragraphs use the
                        // configured font found by MarkFontName.
                        if (pgd.ParagraphStyle == ParagraphStyle.Content)
                            fs = pgd.FontStyle;
                        else
                            fs = FontStyleConfigList.Items(pgd.FontStyle.MarkFontName);
                        
                        sbPrint.Append(ZPLHelper.GenLocationScript(ld.ParagraphList[pgdi], ld.ParagraphList[pgdi].Bottom, ld.ParagraphList[pgdi].Left));

                        // On a vertical page, non-content paragraphs get a horizontal direction
                        // command, but the font command below still uses the paragraph's own
                        // direction.
                        if (pd.Direction == Direction.Vertical && pgd.ParagraphStyle != ParagraphStyle.Content)
                            sbPrint.Append(ZPLHelper.GenDirectionScript(Direction.Horizontal, fs.CharSpace));
                        else
                            sbPrint.Append(ZPLHelper.GenDirectionScript(pgd.Direction, fs.CharSpace));
                        sbPrint.Append(ZPLHelper.GenFontScript(pgd.Direction, fs, ld.ParagraphList[pgdi].Language));
                        
                        // str is reset from the paragraph text each time, so a substitution never
                        // carries over between paragraphs or serial values.
                        str = pgd.Content;
                        if (pd.SerialTypeIndex == 1)
                        {
                            ///////带分隔符数字序列号（带###）
                            inTemp = index.ToString();
                            // The target length equals the number's own length, so no padding is
                            // added: 7 gives "7".
                            str = str.Replace("###", BuildFixLenStr(inTemp, inTemp.Length, "", TDirection.Forward));
                        }
                        else if (pd.SerialTypeIndex == 2)
                        {
                            ///////不带分隔符数字序列号（带###）
                            inTemp = index.ToString();
                            // The value is zero-padded to three digits: 7 gives "007", while 1234
                            // stays "1234".
                            str = str.Replace("###", BuildFixLenStr(inTemp, 3, "0", TDirection.Forward));
                        }
                        else if (pd.SerialTypeIndex == 3 || pd.SerialTypeIndex == 4)
                        {
                            //ASCII
                            inTemp = ((char)index).ToString();
                            // Every single "#" becomes the character whose code is the current
                            // value.
                            str=str.Replace("#", inTemp);
                        }
                        else if (pd.SerialTypeIndex == 5)
                        {
                        	////Hex
                            inTemp = string.Format("{0:X}", index);
                            // Hex is upper case and zero-padded to two digits, so 10 gives "0A".
                            // Only "##" is replaced.
                            str=str.Replace("##", BuildFixLenStr(inTemp, 2, "0", TDirection.Forward));
                        }
                        sbPrint.Append(ZPLHelper.GenContentScript(str));
                        sbPrint.AppendLine("");
                    }
                }
                // RepeatCount copies of this page block are requested before the block is closed.
                sbPrint.AppendLine(string.Format(Data.ZPL.PagePrintCopies, pd.RepeatCount));   //打印份数
                sbPrint.AppendLine(Data.ZPL.PageEnd); //打印页结束指令
            }
            return sbPrint.ToString();
        }
        /// <summary>
        /// Adds copies of addChar before or after the text of srcObj until it reaches length
        /// characters. Text that is already that long comes back unchanged and is never cut.
        /// Example: ("7", 3, "0", Forward) gives "007"; an empty addChar adds nothing.
        /// </summary>
        private static string BuildFixLenStr(object srcObj, int length, string addChar, TDirection direction)
        {
            string srcString = Convert.ToString(srcObj);
            string tempStr = "";
            int padCount = length - srcString.Length;
            if (padCount > 0)
            {
                for (int i = 0; i < padCount; i++)
                    tempStr = tempStr + addChar;
                if (direction == TDirection.Backward)
                    srcString = srcString + tempStr;
                else
                    srcString = tempStr + srcString;
                return srcString;
            }
            else
                return srcString;
        }
        /// <summary>
        /// 发送打印数据到打印机
        /// </summary>
        /// <param name="doc">打印文件参数</param>
        public static string PrintDoc(Document doc,int printerIndex,ref PrinterInfo printerInfo)
        {
            // Each step returns "成功" on success; any other text is an error message that is passed
            // straight back.
            string res = USB190PrinterHelper.ConnectPrinter(printerIndex);
            if (res != "成功")
                return res;

            res = USB190PrinterHelper.GetPrinterStatus(printerIndex);
            PrinterInfo printer = USB190PrinterHelper.PrinterList[printerIndex];
            // AssignDeviceInfo is called with the listed printer before the status result is
            // checked, so it runs even when the query failed.
            printerInfo.AssignDeviceInfo(printer);

            // The script is sent only when the query succeeded and the status is exactly "联机并就绪";
            // otherwise the parsed work status is returned.
            if (res != "成功")
                return res;
            else if (printer.Status != "联机并就绪")
                return printer.WorkStatusInfo;

            res= USB190PrinterHelper.SendPrintScript(printerIndex, BuildDocScript(doc));
            // The printer is disconnected after every send, whatever the result.
            USB190PrinterHelper.DisconnectPrinter(printerIndex);
            return res;
        }



        /// <summary>
        /// Sends two fixed test labels to printer 0, each starting with the loop counter, then one
        /// more fixed command string, and disconnects. The result of every call is ignored.
        /// </summary>
        public static void testPrintDoc()
        {
            USB190PrinterHelper.ConnectPrinter(0);
            StringBuilder sb;
            for (int i = 0; i < 2; i++)
            {
                sb= new StringBuilder();
                sb.Append(@"~CL~ECN");
                sb.Append(@"~CH0,0");
                sb.Append(@"~SD15"); //一般模式；
                sb.Append(@"~PR40,25,40");
                sb.Append(@"~CAN");
                sb.Append(@"~ULN");
                sb.Append(@"^XA");
                sb.Append(@"^POI");
                sb.Append(@"^LL300^PW96^LS+000");
                sb.Append(@"^FT0,28^FPH,5^AER,48,30^FH^FD"+i.ToString()+@"C-190T^FS^PQ1,0,0,N^XZ");
                USB190PrinterHelper.SendPrintScript(0, sb.ToString ());
            }
            sb= new StringBuilder();
            sb.Append(@"^XA^CN1^XZ");
            USB190PrinterHelper.SendPrintScript(0, sb.ToString());
            USB190PrinterHelper.DisconnectPrinter(0);
        }
    }
}

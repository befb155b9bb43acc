/*
 * Command-line example that prints its first argument. It fills the USB190 printer list and, when
 * a printer is found, prints a one-page document from TextDocument on the first printer through
 * PrintScriptHelper.PrintDoc. With a second argument it also sends the same text as one label item
 * to that spooler printer through TPrintScriptHelper.PrintDoc3. Print results are only written to
 * the console, and the exit code is 1 only when the text argument is missing.
 */
using System;
using System.Collections;
using LinePrint.Data;
using LinePrint.Logic;

namespace LinePrint.Example
{
    /// <summary>
    /// 示例：调用程序的一方。用法：Example.exe &lt;text&gt; [spooler printer]
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.WriteLine("Usage: Example.exe <text> [spooler printer]");
                return 1;
            }

            // USB190打印机：获取打印机列表，在第一台上打印一页
            string res = USB190PrinterHelper.GetPrinterList();
            Console.WriteLine("USB190 printers: " + USB190PrinterHelper.PrinterList.Count + " (" + res + ")");
            // PrinterList is filled by the GetPrinterList call just above, so that call must come
            // first; index 0 below is the first entry of that list.
            if (USB190PrinterHelper.PrinterList.Count > 0)
            {
                PrinterInfo info = new PrinterInfo();
                res = PrintScriptHelper.PrintDoc(TextDocument(args[0]), 0, ref info);
                Console.WriteLine("PrintDoc: " + res);
                // info was passed by ref, so the device name and status printed here are the ones
                // PrintDoc wrote into it.
                Console.WriteLine(info.Name + ": " + info.Status + " " + info.WorkStatusInfo);
            }

            // 标签打印机：以一个打印项打印
            if (args.Length > 1)
            {
                Hashtable items = new Hashtable();
                items.Add(1, new TPrintItemStyle { Direction = "水平/水平", Length = "自动", BorderStyle = "无", LineCount = "1",
                    FontSize = "3mm半角", CharInterval = "中", RepeatCount = "1", Content = args[0] });
                // MaterialIndex and DiameterIndex are int fields, so the char '1' stores its
                // character code 49, not 1.
                TPrintScriptHelper.PrintDoc3(args[1], items, new TPrintDocParams { MaterialIndex = '1', DiameterIndex = '1', PrintTimes = 1 });
                Console.WriteLine("PrintDoc3: sent to " + args[1]);
            }
            return 0;
        }

        // 一页、一行、一段的打印文件
        static Document TextDocument(string text)
        {
            FontStyle fs = FontStyleConfigList.Items("3mm");
            ParagraphData paragraph = new ParagraphData { ParagraphStyle = ParagraphStyle.Content, FontStyle = fs,
                Direction = Direction.Horizontal, Language = Language.English, Left = 0, Bottom = 40, Content = text };
            LineData line = new LineData();
            line.ParagraphList.Add(paragraph);
            PageData page = new PageData { FontStyle = fs, Width = 300, RepeatCount = 1 };
            page.LineList.Add(line);

            Document doc = new Document { Material = new Material { NameIndex = 0 },
                PrinterInfo = new PrinterInfo { Darkness = 15, CutMode = "标准", PrintSpeed = "中", IsMark69 = "无" } };
            doc.PageList.Add(new PageInfo { PageData = page });
            return doc;
        }
    }
}

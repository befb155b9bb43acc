/*
 * Tests the USB printer helpers through StandInFolder, whose constructor lists the plugged-in
 * printer names and whose .prn files collect what is written to each printer; SetStatus sets the
 * hex status word a printer reports. USB190PrinterTests covers USB190PrinterHelper's static
 * PrinterList and PrintScriptHelper.PrintDoc. USBPrinterTests covers USBPrinterHelper's
 * PrinterList1 and PrinterList2, handle lists, status parsing and values stored in EEP items. The
 * lists and Session's flags are static, so the tests refill a list before using it and reset any
 * flag they change.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using LinePrint.Common;
using LinePrint.Data;
using LinePrint.Logic;
using Xunit;

namespace LinePrint.Tests
{
    /// <summary>
    /// Jobs 4 to 9: the USB190 printer through PrintScriptHelper and USB190PrinterHelper.
    /// </summary>
    public class USB190PrinterTests
    {
        private static Document OnePageDoc()
        {
            return ScriptTests.Doc(ScriptTests.Page(0, "", "", ScriptTests.Paragraph("A")));
        }

        [Fact]
        public void PrintDoc_SendsTheScriptWhenReadyAndCopiesTheState()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                USB190PrinterHelper.GetPrinterList();
                Document doc = OnePageDoc();
                PrinterInfo info = new PrinterInfo();

                // 成功 means success; the list must be filled first, since PrintDoc looks the
                // printer up by index.
                Assert.Equal("成功", PrintScriptHelper.PrintDoc(doc, 0, ref info));

                Assert.Equal("P1", info.Name);
                Assert.Equal("联机并就绪", info.Status);
                // The printer received one ~HS status query and then exactly the BuildDocScript
                // output, so the status check comes before the document.
                Assert.Equal("~HS" + PrintScriptHelper.BuildDocScript(doc), folder.Printed("P1"));
                // After printing, the list entry holds handle -1, so PrintDoc leaves the printer
                // disconnected while info keeps the copied name and status.
                Assert.Equal(-1, USB190PrinterHelper.PrinterList[0].DeviceHandle);
            }
        }

        [Fact]
        public void PrintDoc_RefusesWhenNotReadyOrPastTheList()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                // The hex 4000 gives 0100000000000000, a single set bit. PrintDoc returns that
                // bit's description in place of 成功, writes only the status query, and sets the
                // status to 联机未就绪.
                folder.SetStatus("P1", "4000");
                USB190PrinterHelper.GetPrinterList();
                PrinterInfo info = new PrinterInfo();

                Assert.Equal("贴纸、套管等耗材用尽", PrintScriptHelper.PrintDoc(OnePageDoc(), 0, ref info));
                Assert.Equal("联机未就绪", info.Status);
                Assert.Equal("~HS", folder.Printed("P1"));

                // Index 1 is past the one-printer list and gives a fixed error text.
                Assert.Equal("联机异常，未获取打印机列表或当前索引无效，函数无法正确调用！", PrintScriptHelper.PrintDoc(OnePageDoc(), 1, ref info));
            }
        }

        [Fact]
        public void TestPrintDoc_PrintsTwoLabelsAndOneOverCut()
        {
            using (StandInFolder folder = new StandInFolder("P1", "P2"))
            {
                USB190PrinterHelper.GetPrinterList();

                PrintScriptHelper.testPrintDoc();

                string printed = folder.Printed("P1");
                // The first label is followed by ~CL, and only one over-cut ends the output. Every
                // label goes to the first printer, so P2 gets nothing.
                Assert.Contains("^FD0C-190T^FS^PQ1,0,0,N^XZ~CL", printed);
                Assert.EndsWith("^FD1C-190T^FS^PQ1,0,0,N^XZ^XA^CN1^XZ", printed);
                Assert.Equal("", folder.Printed("P2"));
            }
        }

        [Fact]
        public void PrinterList_ConnectsAndDisconnects()
        {
            using (new StandInFolder("P1", "P2"))
            {
                Assert.Equal("成功", USB190PrinterHelper.GetPrinterList());
                Assert.Equal(new[] { "P1", "P2" }, USB190PrinterHelper.PrinterList.Select(p => p.Name));

                Assert.Equal("成功", USB190PrinterHelper.ConnectPrinter(1));
                PrinterInfo printer = USB190PrinterHelper.PrinterList[1];
                int handle = printer.DeviceHandle;
                // Writes sends ~CL on the handle, so it also adds to that printer's output.
                Assert.True(USBPrinterTests.Writes(handle));
                Assert.Equal("联机", printer.Status);

                USB190PrinterHelper.DisconnectPrinter(1);
                Assert.False(USBPrinterTests.Writes(handle));
                Assert.Equal(-1, printer.DeviceHandle);
                Assert.Equal("脱机", printer.Status);

                USB190PrinterHelper.ConnectPrinter(0);
                handle = USB190PrinterHelper.PrinterList[0].DeviceHandle;
                // Refilling the list is expected to close handles opened from the old list.
                USB190PrinterHelper.GetPrinterList();
                Assert.False(USBPrinterTests.Writes(handle));
            }
        }

        [Fact]
        public void GetPrinterLists_ReportDuplicateNames()
        {
            using (new StandInFolder("P1", "P1"))
            {
                // Both list builders report duplicate names but still keep both entries.
                Assert.Equal("异常：存在多台重名打印机！", USB190PrinterHelper.GetPrinterList());
                Assert.Equal(2, USB190PrinterHelper.PrinterList.Count);
                Assert.Equal("异常：存在多台重名打印机！", USBPrinterHelper.GetPrinterList2());
                Assert.Equal(2, USBPrinterHelper.PrinterList2.Count);
            }
        }

        [Fact]
        public void ConnectPrinter_ReusesAnOpenHandleOnlyWhileItAnswers()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                USB190PrinterHelper.GetPrinterList();
                USB190PrinterHelper.ConnectPrinter(0);
                int handle = USB190PrinterHelper.PrinterList[0].DeviceHandle;

                // Reconnecting to a handle that still answers keeps the same handle number.
                Assert.Equal("成功", USB190PrinterHelper.ConnectPrinter(0));
                Assert.Equal(handle, USB190PrinterHelper.PrinterList[0].DeviceHandle);
                // Across both connects, only one ~HS was written: the check that the open handle
                // still answers.
                Assert.Equal("~HS", folder.Printed("P1"));

                USBPrinterHelper.ClosePrinter(handle);
                // Once the handle is closed outside the list, the check fails and ConnectPrinter
                // opens a new handle with a different number.
                Assert.Equal("成功", USB190PrinterHelper.ConnectPrinter(0));
                Assert.NotEqual(handle, USB190PrinterHelper.PrinterList[0].DeviceHandle);
            }
        }

        [Fact]
        public void ConnectPrinter_FailsForAPrinterNoLongerPluggedIn()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                USB190PrinterHelper.GetPrinterList();
                File.WriteAllText(folder.File("printers"), "");

                // The printer was removed from the printers file after the list was read, so
                // opening it fails and the entry is marked 脱机.
                Assert.Equal("联机异常，OpenUSBPrinter函数调用异常！", USB190PrinterHelper.ConnectPrinter(0));
                Assert.Equal("脱机", USB190PrinterHelper.PrinterList[0].Status);
            }
        }

        [Fact]
        public void GetPrinterStatus_DescribesFaultBits()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                // The hex 8005 gives 1000000000000101, so three bits are set and three
                // descriptions are expected, joined by ';' from the left.
                folder.SetStatus("P1", "8005");
                USB190PrinterHelper.GetPrinterList();

                Assert.Equal("成功", USB190PrinterHelper.GetPrinterStatus(0));

                PrinterInfo printer = USB190PrinterHelper.PrinterList[0];
                Assert.Equal("1000000000000101", printer.OriginalMessage);
                Assert.Equal("贴纸将尽;打印机暂停;贴纸盒认证错误", printer.WorkStatusInfo);
                Assert.Equal("联机未就绪", printer.Status);
            }
        }

        [Fact]
        public void GetPrinterStatus_OnAClosedHandleFailsAndDisconnects()
        {
            using (new StandInFolder("P1"))
            {
                USB190PrinterHelper.GetPrinterList();
                USB190PrinterHelper.ConnectPrinter(0);
                USBPrinterHelper.ClosePrinter(USB190PrinterHelper.PrinterList[0].DeviceHandle);

                // A failed status query on a closed handle also resets the entry's handle to -1.
                Assert.StartsWith("发送指令异常：", USB190PrinterHelper.GetPrinterStatus(0));
                Assert.Equal(-1, USB190PrinterHelper.PrinterList[0].DeviceHandle);
            }
        }

        [Fact]
        public void SendPrintScript_WritesTheScript()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                USB190PrinterHelper.GetPrinterList();

                // Printed decodes with ReadAllText, so the test expects the Chinese text to come
                // back unchanged.
                Assert.Equal("成功", USB190PrinterHelper.SendPrintScript(0, "^XA^FD中文^FS^XZ"));
                Assert.Equal("^XA^FD中文^FS^XZ", folder.Printed("P1"));
            }
        }

        [Fact]
        public void GetEEP_QueriesItemsFrom64()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                USB190PrinterHelper.GetPrinterList();
                // Item 65 is written first so that GetEEP(0, 1) reads it back: 64 plus 1 gives 65.
                USB190PrinterHelper.SendPrintScript(0, "~WN00@eep,w,65,12AB\n");

                Assert.Equal("成功", USB190PrinterHelper.GetEEP(0, 1));

                Assert.EndsWith("~WN00@eep,r,65", folder.Printed("P1"));
                // Each character of 12AB becomes its 8-bit ASCII code: '1' is 00110001, '2' is
                // 00110010, 'A' is 01000001 and 'B' is 01000010.
                Assert.Equal("00110001001100100100000101000010", USB190PrinterHelper.PrinterList[0].OriginalMessage);
            }
        }
    }

    /// <summary>
    /// Jobs 10 to 13: the line A and line B printers through USBPrinterHelper.
    /// </summary>
    public class USBPrinterTests
    {
        /// <summary>Whether the stand-in still takes writes on this handle.</summary>
        internal static bool Writes(int handle)
        {
            // The result is 成功 only when the handle accepts the write.
            return USBPrinterHelper.iniStatus(handle, "~CL") == "成功";
        }

        [Fact]
        public void LineLists_OpenAllAndOneByName()
        {
            using (new StandInFolder("P1", "P2"))
            {
                Assert.Equal("成功", USBPrinterHelper.GetPrinterList1());
                Assert.Equal(new[] { "P1", "P2" }, USBPrinterHelper.PrinterList1.Select(p => p.Name));
                Assert.True(USBPrinterHelper.PrinterList1.All(p => Writes(p.DeviceHandle)));
                int firstHandle = USBPrinterHelper.PrinterList1[0].DeviceHandle;

                // GetPrinterListA is expected to close the earlier handles and keep only the named
                // printer, freshly opened.
                Assert.Equal("成功", USBPrinterHelper.GetPrinterListA("P2"));
                Assert.False(Writes(firstHandle));
                Assert.Equal("P2", USBPrinterHelper.PrinterList1.Single().Name);
                Assert.True(Writes(USBPrinterHelper.PrinterList1[0].DeviceHandle));

                Assert.Equal("成功", USBPrinterHelper.GetPrinterListB("P1"));
                Assert.Equal("P1", USBPrinterHelper.PrinterList2.Single().Name);
                Assert.True(Writes(USBPrinterHelper.PrinterList2[0].DeviceHandle));

                // OpenAndGetDH appends to PrinterList1 instead of replacing it, and returns 失败 for
                // a name that is not plugged in.
                Assert.Equal("成功", USBPrinterHelper.OpenAndGetDH("P1"));
                Assert.Equal(new[] { "P2", "P1" }, USBPrinterHelper.PrinterList1.Select(p => p.Name));
                Assert.Equal("失败", USBPrinterHelper.OpenAndGetDH("P9"));
            }
        }

        [Fact]
        public void ClosePrinter_ByListHandleStringsAndHandle()
        {
            using (new StandInFolder("P1", "P2"))
            {
                USBPrinterHelper.GetPrinterList1();
                List<PrinterInfo> list = USBPrinterHelper.PrinterList1.ToList();
                // The list overload returns true once every handle is closed; a list holding
                // handle -1 gives false.
                Assert.True(USBPrinterHelper.ClosePrinter(list));
                Assert.DoesNotContain(list, p => Writes(p.DeviceHandle));
                Assert.False(USBPrinterHelper.ClosePrinter(new List<PrinterInfo> { new PrinterInfo { DeviceHandle = -1 } }));

                USBPrinterHelper.GetPrinterList1();
                int first = USBPrinterHelper.PrinterList1[0].DeviceHandle, second = USBPrinterHelper.PrinterList1[1].DeviceHandle;
                Assert.True(USBPrinterHelper.ClosePrinter(new List<string> { first.ToString() }));
                Assert.False(Writes(first));
                // An entry that does not parse as a number fails the whole call, and the valid
                // handle after it is left open.
                Assert.False(USBPrinterHelper.ClosePrinter(new List<string> { "x", second.ToString() }));
                Assert.True(Writes(second));

                USBPrinterHelper.ClosePrinter(second);
                Assert.False(Writes(second));
            }
        }

        [Fact]
        public void SendPrintScript_ContinuePrintAndIniStatusWriteToTheHandle()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                USBPrinterHelper.GetPrinterListA("P1");
                PrinterInfo printer = USBPrinterHelper.PrinterList1[0];

                // SendPrintScript writes the text as GBK bytes with nothing added, as the byte
                // check below expects.
                Assert.Equal("成功", USBPrinterHelper.SendPrintScript(printer, "中文"));
                Assert.Equal("成功", USBPrinterHelper.ContinuePrint(printer.DeviceHandle));
                // Session.Shows holds exactly the ContinuePrint entry at this point.
                Assert.Equal(">>>WriteUSBPrinter(继续打印~PS)\r\n", Session.Shows);
                Assert.Equal("成功", USBPrinterHelper.iniStatus(printer.DeviceHandle, USBPrinterHelper.YCini));
                Assert.Equal("成功", USBPrinterHelper.iniStatus(printer.DeviceHandle, USBPrinterHelper.HFini));

                // Tracing the expected bytes: ContinuePrint writes ~PS, YCini writes ~JZN and
                // HFini writes ~CL, all with no line breaks.
                byte[] expected = Encoding.GetEncoding("gbk").GetBytes("中文").Concat(Encoding.ASCII.GetBytes("~PS~JZN~CL")).ToArray();
                Assert.Equal(expected, File.ReadAllBytes(folder.File("P1.prn")));
            }
        }

        [Fact]
        public void Sends_FailWithoutAnOpenHandle()
        {
            // These run without StandInFolder and expect errors that carry the handle, rather than
            // exceptions.
            Assert.Equal("打印机连接异常！", USBPrinterHelper.SendPrintScript(null, "x"));
            Assert.Equal("打印机连接异常！", USBPrinterHelper.SendPrintScript(new PrinterInfo { DeviceHandle = -1 }, "x"));
            Assert.StartsWith("发送指令失败：999", USBPrinterHelper.SendPrintScript(new PrinterInfo { DeviceHandle = 999 }, "x"));
            Assert.StartsWith("发送指令异常：-1", USBPrinterHelper.ContinuePrint(-1));
            Assert.StartsWith("发送指令异常：-1", USBPrinterHelper.iniStatus(-1, USBPrinterHelper.HFini));
            Assert.StartsWith("发送指令异常1：-1,-1", USBPrinterHelper.GetPrinterStatus(new PrinterInfo { DeviceHandle = -1 }, out _));
        }

        [Fact]
        public void GetPrinterStatus_ByIndexAndByPrinter()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                // The hex 8400 gives 1000010000000000, two set bits, which are described as 纸/管用尽
                // and 上盖翻起.
                folder.SetStatus("P1", "8400");
                USBPrinterHelper.GetPrinterListA("P1");
                PrinterInfo printer = USBPrinterHelper.PrinterList1[0];

                Assert.Equal("成功", USBPrinterHelper.GetPrinterStatus(0, out string message));
                Assert.Equal("1000010000000000", message);
                Assert.Equal("纸/管用尽;上盖翻起", printer.WorkStatusInfo);
                Assert.Equal("联机未就绪", printer.Status);

                folder.SetStatus("P1", "0000");
                Assert.Equal("成功", USBPrinterHelper.GetPrinterStatus(printer, out message));
                Assert.Equal("0000000000000000", printer.OriginalMessage);
                Assert.Equal("联机并就绪", printer.Status);
            }
        }

        [Fact]
        public void ParseQueryStatusMessage_DescribesEachSetBit()
        {
            // Empty input and all-zero input both read as 就绪.
            Assert.Equal("就绪", USBPrinterHelper.parseQueryStatusMessage(""));
            Assert.Equal("就绪", USBPrinterHelper.parseQueryStatusMessage("0000000000000000"));
            // Bits 1, 3, 4, 6, 9, 12 and 15, counted from the left from 0, are set, giving seven
            // descriptions; positions 1 and 15 appear as bare numbers.
            Assert.Equal("1;色带用尽;塞管微动开关;赌管;打印机忙;打印暂停;15", USBPrinterHelper.parseQueryStatusMessage("0101101001001001"));
        }

        [Fact]
        public void GetPrinterStatus_WithoutJianCheAnswersReadyWithoutAsking()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                folder.SetStatus("P1", "4000");
                USBPrinterHelper.GetPrinterListA("P1");
                // With checking off, GetPrinterStatus reports sixteen zero bits and a ready
                // printer without writing anything, even though the status word is 4000.
                Session.isJianChe = false;
                try
                {
                    Assert.Equal("成功", USBPrinterHelper.GetPrinterStatus(0, out string message));
                    Assert.Equal("0000000000000000", message);
                    Assert.Equal("联机并就绪", USBPrinterHelper.PrinterList1[0].Status);
                    Assert.Equal("", folder.Printed("P1"));
                }
                finally
                {
                    Session.isJianChe = true;
                }
            }
        }

        [Fact]
        public void SensorRedundancy_IsWrittenAndReadBack()
        {
            using (StandInFolder folder = new StandInFolder("P1"))
            {
                USBPrinterHelper.GetPrinterListA("P1");

                // Tracing the printed output: 75 is written as the four hex digits 004B into item
                // 7A, followed by an updatecfg command.
                Assert.Equal("成功", USBPrinterHelper.SetQDsdByType(0, "TZ2", 75));
                Assert.Contains("~WN00@eep,w,7A,004B\n~WN1f@updatecfg\n", folder.Printed("P1").Replace("\r\n", "\n"));
                Assert.Equal(75, USBPrinterHelper.GetQDsdByType(0, "TZ2"));
                Assert.Equal(0, USBPrinterHelper.GetQDsdByType(0, "QQ"));

                USBPrinterHelper.SendPrintScript(USBPrinterHelper.PrinterList1[0], "~WN00@eep,w,81,0020\n");
                // Item 81 holds 0020, which is 32.
                Assert.Equal(32, USBPrinterHelper.GetTZpyByGG(0, "1"));
                Assert.EndsWith("~WN00@eep,r,81,8,15", folder.Printed("P1"));

                // No value comes: checking off (sixteen zero bits), then a closed handle.
                Session.isJianChe = false;
                try
                {
                    // With no value coming back, the reads are expected to return 0 and not hang.
                    Assert.Equal(0, Returns(() => USBPrinterHelper.GetQDsdByType(0, "TZ2")));
                    Assert.Equal(0, Returns(() => USBPrinterHelper.GetTZpyByGG(0, "1")));
                }
                finally
                {
                    Session.isJianChe = true;
                }
                // Closing the live list leaves every entry's handle closed, so the next read has
                // no printer to ask.
                USBPrinterHelper.ClosePrinter(USBPrinterHelper.PrinterList1);
                Assert.Equal(0, Returns(() => USBPrinterHelper.GetQDsdByType(0, "TZ2")));
            }
        }

        /// <summary>The call's result; fails when the call has not returned within five seconds.</summary>
        private static int Returns(Func<int> call)
        {
            // Wait returns false after 5000 ms, which fails the assert, so Result is read only
            // once the call has finished.
            Task<int> task = Task.Run(call);
            Assert.True(task.Wait(5000), "the call did not return");
            return task.Result;
        }
    }
}

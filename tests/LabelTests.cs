/*
 * Tests the ESC label scripts that TPrintScriptHelper and TRawPrintHelper send to a spooler
 * printer. StandInFolder points WINSPOOL_DIR at a temporary folder, and the tests expect each job
 * for printer L1 to appear there as L1/1.prn, L1/2.prn and so on, numbered in send order. Expected
 * scripts are written with '|' for ESC.
 */
using System.Collections;
using System.IO;
using LinePrint.Data;
using LinePrint.Logic;
using Xunit;

namespace LinePrint.Tests
{
    /// <summary>
    /// Jobs 14 and 15: ESC label scripts sent through the spooler stand-in.
    /// </summary>
    public class LabelTests
    {
        /// <summary>The expected script, with '|' standing for ESC.</summary>
        private static string E(string script)
        {
            // Only the '|' character is replaced, so an expected script cannot hold a literal '|'.
            return script.Replace('|', '\x1b');
        }

        private static TPrintItemStyle Item(string content, string direction = "水平/水平", string length = "居中10.5", string border = "方框",
            string fontSize = "2mm半角", string interval = "小", string repeat = "5")
        {
            return new TPrintItemStyle { Direction = direction, Length = length, BorderStyle = border, LineCount = "1",
                FontSize = fontSize, CharInterval = interval, RepeatCount = repeat, Content = content };
        }

        private static Hashtable Items(params TPrintItemStyle[] items)
        {
            Hashtable ht = new Hashtable();
            for (int i = 0; i < items.Length; i++)
                ht.Add(i + 1, items[i]);
            return ht;
        }

        private static TPrintDocParams Params(bool onlySendData, int copies = 5)
        {
            // The trailer expected below is |I1205: the characters '1' and '2' from these two
            // fields, followed by the copy count, with 5 written as 05 and 99 as 99.
            return new TPrintDocParams { MaterialIndex = '1', DiameterIndex = '2', PrintTimes = copies, OnlySendData = onlySendData };
        }

        /// <summary>
        /// This is the script for Item("AB") with its defaults. |F0 is horizontal/horizontal,
        /// |N01050 is centred length 10.5 times 100 in five digits, |K1 is the square frame, |G1 is
        /// one line, |S0 is the 2mm half-width font, |P0 is small spacing, and |R005 is repeat 5 in
        /// three digits, followed by the text and |E.
        /// </summary>
        private const string ItemAB = "|F0|N01050|K1|G1|S0|P0|T0|U0|R005AB|E";

        [Fact]
        public void PrintDoc3_SendsClearItemsAndTrigger()
        {
            using (StandInFolder folder = new StandInFolder())
            {
                Directory.CreateDirectory(folder.File("L1"));
                TPrintItemStyle second = Item("中文", "垂直/垂直", "自动", "无", "3mm全角", "大", "12");
                second.LineCount = "2";

                TPrintScriptHelper.PrintDoc3("L1", Items(Item("AB"), second), Params(false, 99));

                // The second item traces to |F1 for vertical/vertical, |Y for automatic length,
                // |K0 for no border, |G2 for two lines, |S3 for the 3mm full-width font, |P2 for
                // large spacing and |R012. Items follow in key order, and the trailer carries 99
                // copies.
                Assert.Equal(E("|D" + ItemAB + "|F1|Y|K0|G2|S3|P2|T0|U0|R012中文|E" + "|I1299"),
                    File.ReadAllText(folder.File("L1/1.prn")));
            }
        }

        [Fact]
        public void PrintDoc_AndPrintDoc2Modes()
        {
            using (StandInFolder folder = new StandInFolder())
            {
                Directory.CreateDirectory(folder.File("L1"));

                TPrintScriptHelper.PrintDoc("L1", Items(Item("AB"), Item("CD")), Params(false));
                TPrintScriptHelper.PrintDoc("L1", Items(Item("AB")), Params(true));
                TPrintScriptHelper.PrintDoc2("L1", Items(Item("AB")), 0, Params(false));
                TPrintScriptHelper.PrintDoc2("L1", Items(Item("AB")), 1, Params(false));
                TPrintScriptHelper.PrintDoc2("L1", Items(Item("AB")), 2, Params(false));
                TPrintScriptHelper.PrintDoc2("L1", Items(Item("AB")), 2, Params(true));

                // With OnlySendData false, PrintDoc writes |D, every item and the trailer; with
                // true it drops the trailer. For PrintDoc2, mode 0 writes |D with no trailer, mode
                // 1 writes the item alone, and mode 2 writes the item plus the trailer unless
                // OnlySendData is set.
                string[] expected = { "|D" + ItemAB + ItemAB.Replace("AB", "CD") + "|I1205", "|D" + ItemAB, "|D" + ItemAB, ItemAB, ItemAB + "|I1205", ItemAB };
                for (int i = 0; i < expected.Length; i++)
                    Assert.Equal(E(expected[i]), File.ReadAllText(folder.File("L1/" + (i + 1) + ".prn")));
            }
        }

        /// <summary>
        /// Backslash codes become ESC commands: \n becomes C, \a065 becomes A065, \h041 becomes
        /// H041, \wXY becomes WXY and \vZ becomes VZ. The other two cases expect the text left as
        /// typed: \a followed by 9bc, and \h or \w with only one character after it at the end.
        /// </summary>
        [Theory]
        [InlineData(@"a\nb\a065c\h041d\wXY\vZ", "a|Cb|A065c|H041d|WXY|VZ")]
        [InlineData(@"\a9bcdef\h1", @"\a9bcdef\h1")]
        [InlineData(@"ab\w1", @"ab\w1")]
        public void SpecialText_IsEscaped(string content, string expected)
        {
            using (StandInFolder folder = new StandInFolder())
            {
                Directory.CreateDirectory(folder.File("L1"));

                TPrintScriptHelper.PrintDoc3("L1", Items(Item(content)), Params(true));

                Assert.Equal(E("|D" + ItemAB.Replace("AB", expected)), File.ReadAllText(folder.File("L1/1.prn")));
            }
        }

        /// <summary>
        /// Each row traces one value from each table: direction to F, 居左/居中 length to L or N with
        /// the X kept, border to K0 through K5, font size to S0 through S6, spacing to P, and
        /// repeat padded to at least three digits. Unknown direction or spacing values leave F or P
        /// empty.
        /// </summary>
        [Theory]
        [InlineData("垂直/水平", "居左10.5X", "圆框", "6mm半角", "中", "123", "|F2|L01050X|K2|G1|S4|P1|T0|U0|R123")]
        [InlineData("其他", "居中10", "尖框", "6mm全角", "其他", "1234", "|F|N01000|K3|G1|S5|P|T0|U0|R1234")]
        [InlineData("水平/水平", "居左8X", "左尖框", "1.3mm全角", "小", "0", "|F0|L00800X|K4|G1|S6|P0|T0|U0|R000")]
        [InlineData("垂直/垂直", "自动", "右尖框", "2mm全角", "大", "7", "|F1|Y|K5|G1|S1|P2|T0|U0|R007")]
        [InlineData("水平/水平", "居中1.25", "无", "3mm半角", "小", "99", "|F0|N00125|K0|G1|S2|P0|T0|U0|R099")]
        public void ItemSettings_FollowTheirTables(string direction, string length, string border, string fontSize,
            string interval, string repeat, string expected)
        {
            using (StandInFolder folder = new StandInFolder())
            {
                Directory.CreateDirectory(folder.File("L1"));

                TPrintScriptHelper.PrintDoc3("L1", Items(Item("AB", direction, length, border, fontSize, interval, repeat)), Params(true));

                Assert.Equal(E("|D" + expected + "AB|E"), File.ReadAllText(folder.File("L1/1.prn")));
            }
        }

        [Fact]
        public void RawPrint_SendsStringsAndFilesAsJobs()
        {
            using (StandInFolder folder = new StandInFolder())
            {
                Directory.CreateDirectory(folder.File("L1"));
                File.WriteAllText(folder.File("job.txt"), "file");

                Assert.True(TRawPrintHelper.SendStringToPrinter("L1", "中文"));
                Assert.True(TRawPrintHelper.SendStringToPrinter2("L1", "中文abc"));
                // The file is held open for reading while it is sent, so the send must succeed
                // alongside another reader.
                using (File.OpenRead(folder.File("job.txt")))   // open for reading elsewhere
                    Assert.True(TRawPrintHelper.SendFileToPrinter("L1", folder.File("job.txt")));

                Assert.Equal("中文", File.ReadAllText(folder.File("L1/1.prn")));
                Assert.Equal("中文abc", File.ReadAllText(folder.File("L1/2.prn")));
                Assert.Equal("file", File.ReadAllText(folder.File("L1/3.prn")));
            }
        }

        [Fact]
        public void RawPrint_FailsForAPrinterThatDoesNotExist()
        {
            using (StandInFolder folder = new StandInFolder())
            {
                File.WriteAllText(folder.File("job.txt"), "file");

                Assert.False(TRawPrintHelper.SendStringToPrinter("L9", "abc"));
                Assert.False(TRawPrintHelper.SendStringToPrinter2("L9", "abc"));
                Assert.False(TRawPrintHelper.SendFileToPrinter("L9", folder.File("job.txt")));
                // PrintDoc3 returns nothing; the test expects it to return without throwing and to
                // create no job folder.
                TPrintScriptHelper.PrintDoc3("L9", Items(Item("AB")), Params(false));
                Assert.False(Directory.Exists(folder.File("L9")));
            }
        }
    }
}

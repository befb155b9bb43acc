/*
 * Tests how PrintScriptHelper turns a Document into a USB190 script, and the ZPLHelper mappings
 * that script uses. Paragraph, Page and Doc build small documents with fixed settings: start point
 * Left 10 and Bottom 30, page width 300, a 2mm page font, material 1, darkness 15 and fast speed.
 * USB190PrinterTests also uses them. Lines drops CR so that expectations can use \n, and Contents
 * collects the text of every ^FD field.
 */
using System.Collections.Generic;
using LinePrint.Data;
using LinePrint.Logic;
using Xunit;

namespace LinePrint.Tests
{
    /// <summary>
    /// Job 3: the USB190 script of a Document, and the rules it rests on.
    /// </summary>
    public class ScriptTests
    {
        internal static ParagraphData Paragraph(string content, string font = "2mm", ParagraphStyle style = ParagraphStyle.Content,
            Direction direction = Direction.Horizontal, Language language = Language.Chinese)
        {
            return new ParagraphData { Content = content, FontStyle = FontStyleConfigList.Items(font), ParagraphStyle = style,
                Direction = direction, Language = language, Left = 10, Bottom = 30 };
        }

        internal static PageData Page(int serialType, string start, string end, params ParagraphData[] paragraphs)
        {
            PageData pd = new PageData { SerialTypeIndex = serialType, SerialStart = start, SerialEnd = end, Width = 300,
                FontStyle = FontStyleConfigList.Items("2mm"), RepeatCount = 1 };
            LineData line = new LineData();
            line.ParagraphList.AddRange(paragraphs);
            pd.LineList.Add(line);
            return pd;
        }

        internal static Document Doc(params PageData[] pages)
        {
            Document doc = new Document { Material = new Material { NameIndex = 1 },
                PrinterInfo = new PrinterInfo { Darkness = 15, CutMode = "标准", PrintSpeed = "快", IsMark69 = "无" } };
            foreach (PageData pd in pages)
                doc.PageList.Add(new PageInfo { PageData = pd });
            return doc;
        }

        private static string Lines(string script)
        {
            return script.Replace("\r\n", "\n");
        }

        private static List<string> Contents(string script)
        {
            List<string> list = new List<string>();
            foreach (string line in Lines(script).Split('\n'))
                if (line.Contains("^FD"))
                    list.Add(line.Substring(line.IndexOf("^FD") + 3).Replace("^FS", ""));
            return list;
        }

        [Fact]
        public void BuildDocScript_WritesHeaderPagesAndOneOverCut()
        {
            string script = Lines(PrintScriptHelper.BuildDocScript(Doc(Page(0, "", "", Paragraph("A")),
                Page(2, "1", "2", Paragraph("W###")))));

            // Each page traces as follows: ^LL300 is the page Width; ^PW96 is PrinterHeaderHeight;
            // ^FT30,10 puts Bottom first and Left second; ^FPH,5 is horizontal with CharSpace 5;
            // ^AJR,24,24 is the 2mm Chinese font.
            string page = "\n^XA\n^POI\n^LL300\n^PW96\n^LS+000\n^FT30,10^FPH,5^AJR,24,24^FD{0}^FS\n^PQ1,0,0,N\n^XZ\n";
            // The header traces as follows: ~MT1 is material 1; ~ECY means material 1 is
            // encrypted; ~SD15 is the darkness; ~CAY~CH0,0 is cut mode 标准; ~PR40,35,40 is the fast
            // speed; ~ULN is 无 for IsMark69. A blank line follows each PageInfo, so the two serial
            // pages W001 and W002 sit together, and one over-cut ends the script.
            Assert.Equal("~MT1\n~CL\n~ECY\n~SD15\n~CAY~CH0,0\n~PR40,35,40\n~ULN\n"
                + string.Format(page, "A") + "\n"
                + string.Format(page, "W001") + string.Format(page, "W002") + "\n"
                + "^XA^CN1^XZ\n", script);
        }

        /// <summary>
        /// Type 0 leaves the marks alone. Type 1 writes plain decimals, type 2 pads to the three
        /// marks, types 3 and 4 write the characters, and type 5 writes two hex digits. Braces in
        /// the content stay literal.
        /// </summary>
        [Theory]
        [InlineData(0, "", "", "W###", "W###")]
        [InlineData(1, "9", "10", "W###", "W9|W10")]
        [InlineData(2, "7", "8", "W{1}-###}", "W{1}-007}|W{1}-008}")]
        [InlineData(3, "A", "B", "W#", "WA|WB")]
        [InlineData(4, "y", "z", "W#", "Wy|Wz")]
        [InlineData(5, "0A", "0B", "W##", "W0A|W0B")]
        public void BuildPageScript_SerialTypesFillTheirMarks(int type, string start, string end, string content, string expected)
        {
            string script = PrintScriptHelper.BuildPageScript(Page(type, start, end, Paragraph(content)));

            Assert.Equal(expected.Split('|'), Contents(script));
        }

        [Fact]
        public void BuildPageScript_ShortTypeOneSerialsShrinkThePage()
        {
            // For type 1, each digit short of the three marks takes 15 dots off the page length: 9
            // gives 270, 10 gives 285 and 100 gives 300.
            string script = PrintScriptHelper.BuildPageScript(Page(1, "9", "100", Paragraph("###")));

            Assert.Contains("^LL270\n^PW96\n^LS+000\n^FT30,10^FPH,5^AJR,24,24^FD9^FS", Lines(script));
            Assert.Contains("^LL285\n^PW96\n^LS+000\n^FT30,10^FPH,5^AJR,24,24^FD10^FS", Lines(script));
            Assert.Contains("^LL300\n^PW96\n^LS+000\n^FT30,10^FPH,5^AJR,24,24^FD100^FS", Lines(script));
        }

        [Fact]
        public void BuildPageScript_DrawsUnderlineAndFrame()
        {
            PageData pd = Page(0, "", "", Paragraph("A"));
            pd.ContentOffsetX = 10;
            pd.ContentOffsetY = 50;
            pd.ContentWidth = 200;
            pd.ContentHeight = 40;

            pd.BorderStyle = BorderStyle.Underline;
            // The expected underline equals ContentOffsetY 50 minus the 2mm UnderLineOffset 28,
            // which is 22, at ContentOffsetX 10. It is UnderLineWidth 2 across ContentWidth 200.
            Assert.Contains("^LS+000\n^FO22,10^GB2,200,2,B,0^FS\n^FT30,10", Lines(PrintScriptHelper.BuildPageScript(pd)));

            pd.BorderStyle = BorderStyle.Frame;
            // The expected frame equals 50-4=46 and 10-4=6 for the frame margins, and 40+8=48 by
            // 200+8=208 for the content box, with a thickness of 2.
            Assert.Contains("^LS+000\n^FO46,6^GB48,208,2,B,0^FS\n^FT30,10", Lines(PrintScriptHelper.BuildPageScript(pd)));

            pd.BorderStyle = BorderStyle.None;
            Assert.DoesNotContain("^GB", PrintScriptHelper.BuildPageScript(pd));
        }

        [Fact]
        public void BuildPageScript_MarkParagraphTakesTheMarkFontAndStaysHorizontal()
        {
            PageData pd = Page(0, "", "", Paragraph("M", "4mm", ParagraphStyle.Mark, Direction.Vertical, Language.English),
                Paragraph("C", "4mm", ParagraphStyle.Content, Direction.Vertical, Language.English));
            pd.Direction = Direction.Vertical;

            string script = Lines(PrintScriptHelper.BuildPageScript(pd));

            // The mark paragraph takes the 2mm mark font (^AEN,24,15) and stays ^FPH, but it still
            // shifts by its font height: 10+24 gives 34. The vertical page gives N in place of R.
            Assert.Contains("^FT30,34^FPH,5^AEN,24,15^FDM^FS\n", script);
            // The content paragraph uses its own 4mm font and ^FPV, and shifts by 48, giving 58.
            Assert.Contains("^FT30,58^FPV,5^AEN,48,30^FDC^FS\n", script);
        }

        [Fact]
        public void BuildPageScript_JiaXiaoHeOffsetWhenHCXHIsOne()
        {
            // HCXH and UpDn are static, so the finally block sets them back to 0 to keep other
            // tests on the default ^LS+000.
            JiaXiaoHe.HCXH = 1;
            JiaXiaoHe.UpDn = 12;
            try
            {
                Assert.Contains("^LS+12\n", Lines(PrintScriptHelper.BuildPageScript(Page(0, "", "", Paragraph("A")))));
            }
            finally
            {
                JiaXiaoHe.HCXH = 0;
                JiaXiaoHe.UpDn = 0;
            }
        }

        [Theory]
        [InlineData("无", "~CAN")]
        [InlineData("分割线", "~CAN")]
        [InlineData("浅3", "~CAY~CH-18,-18")]
        [InlineData("浅1", "~CAY~CH-6,-6")]
        [InlineData("深2", "~CAY~CH12,12")]
        [InlineData("其他", "")]
        public void GenCutModeScript_MapsEachMode(string mode, string expected)
        {
            // Light n gives -6n for both values (浅3 gives -18) and dark n gives +6n. 无 and 分割线
            // turn the cut off, and unknown modes give an empty string.
            Assert.Equal(expected, ZPLHelper.GenCutModeScript(mode));
        }

        [Theory]
        [InlineData("快", "~PR40,35,40")]
        [InlineData("中", "~PR30,25,30")]
        [InlineData("慢", "~PR20,15,20")]
        [InlineData("其他", "")]
        public void GenPrintSpeedScript_MapsEachSpeed(string speed, string expected)
        {
            Assert.Equal(expected, ZPLHelper.GenPrintSpeedScript(speed));
        }

        /// <summary>
        /// Only materials 0, 2, 1 and 9 are checked.
        /// </summary>
        [Theory]
        [InlineData(0, "~ECN")]
        [InlineData(2, "~ECN")]
        [InlineData(1, "~ECY")]
        [InlineData(9, "~ECY")]
        public void GenEncryptScript_EncryptsAllButMaterialsZeroAndTwo(int material, string expected)
        {
            Assert.Equal(expected, ZPLHelper.GenEncryptScript(material));
        }

        [Fact]
        public void GenLocationScript_ShiftsVerticalParagraphsByFontHeight()
        {
            // A vertical 3mm paragraph moves down by its font height: 100+36 gives 136. A
            // horizontal one keeps 100.
            Assert.Equal("^FT50,136", ZPLHelper.GenLocationScript(Paragraph("A", "3mm", direction: Direction.Vertical), 50, 100));
            Assert.Equal("^FT50,100", ZPLHelper.GenLocationScript(Paragraph("A", "3mm"), 50, 100));
        }

        [Fact]
        public void GenContentScript_EscapesControlCharacters()
        {
            // Each of _, ^ and ~ becomes _ followed by its ASCII code in hex, and ^FH marks the
            // field. Plain text gets no ^FH.
            Assert.Equal("^FH^FDa_5fb_5ec_7ed^FS", ZPLHelper.GenContentScript("a_b^c~d"));
            Assert.Equal("^FDabc^FS", ZPLHelper.GenContentScript("abc"));
        }
    }
}

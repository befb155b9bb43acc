/*
 * Builds the single command strings that PrintScriptHelper joins into a print job, each by filling
 * a Data.ZPL template with values chosen from the caller's settings. The document-level helpers
 * map material, cut mode and speed choices to command arguments. The paragraph helpers produce the
 * position, direction, font and text commands that BuildPageScript writes in that order. For
 * non-content paragraphs, fonts are looked up in FontStyleConfigList by MarkFontName, the same
 * lookup BuildPageScript uses.
 */
using LinePrint.Data;

namespace LinePrint.Logic
{
    public class ZPLHelper
    {
        /// <summary>
        /// 生成材料类型控制命令字符串
        /// </summary>
        /// <param name="materialIndex">材料类型索引值</param>
        /// <returns>ZPL打印指令</returns>
        public static string GenMaterialScript(int materialIndex)
        {
            return string.Format(Data.ZPL.MaterialType, materialIndex);
        }

        /// <summary>
        /// 生成加密打印控制命令字符串
        /// </summary>
        /// <param name="materialIndex">材料类型索引值</param>
        /// <returns>ZPL打印指令</returns>
        public static string GenEncryptScript(int materialIndex)
        {
            // Material indexes 0 and 2 send N; every other index sends Y.
            if (materialIndex == 0 || materialIndex == 2)
            {
                return string.Format(Data.ZPL.ControlEncrypt, "N");
            }
            else
            {
                return string.Format(Data.ZPL.ControlEncrypt, "Y");
            }
        }

        /// <summary>
        /// 生成走刀模式控制命令字符串
        /// </summary>
        /// <param name="cutMode">走刀模式</param>
        /// <returns>ZPL打印指令</returns>
        public static string GenCutModeScript(string cutMode)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // "无" and "分割线" both turn half cut off. The other seven levels turn it on and set both
            // depth values to the same offset, from -18 for 浅3 to 18 for 深3 in steps of 6. An
            // unknown mode returns an empty string.
            switch (cutMode)
            {
                case "无":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "N");
                    break;
                case "分割线":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "N");
                    break;
                case "浅3":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "Y");
                    sb.AppendFormat(Data.ZPL.ControlHalfCutDepth, "-18", "-18");
                    break;
                case "浅2":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "Y");
                    sb.AppendFormat(Data.ZPL.ControlHalfCutDepth, "-12", "-12");
                    break;
                case "浅1":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "Y");
                    sb.AppendFormat(Data.ZPL.ControlHalfCutDepth, "-6", "-6");
                    break;
                case "标准":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "Y");
                    sb.AppendFormat(Data.ZPL.ControlHalfCutDepth, "0", "0");
                    break;
                case "深1":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "Y");
                    sb.AppendFormat(Data.ZPL.ControlHalfCutDepth, "6", "6");
                    break;
                case "深2":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "Y");
                    sb.AppendFormat(Data.ZPL.ControlHalfCutDepth, "12", "12");
                    break;
                case "深3":
                    sb.AppendFormat(Data.ZPL.ControlHalfCut, "Y");
                    sb.AppendFormat(Data.ZPL.ControlHalfCutDepth, "18", "18");
                    break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// 生成打印速度控制命令字符串
        /// </summary>
        /// <param name="printspeed">打印速度</param>
        /// <returns>ZPL打印指令</returns>
        public static string GenPrintSpeedScript(string printspeed)
        {
            string script = "";
            // Each speed sends a pair of values: 40/35, 30/25 or 20/15. Any other text gives an
            // empty string.
            switch (printspeed)
            {
                case "快":
                    script = string.Format(Data.ZPL.ControlPrintSpeed, "40", "35");
                    break;

                case "中":
                    script = string.Format(Data.ZPL.ControlPrintSpeed, "30", "25");
                    break;

                case "慢":
                    script = string.Format(Data.ZPL.ControlPrintSpeed, "20", "15");
                    break;
            }
            return script;
        }

        /// <summary>
        /// 生成打印起始位置控制命令字符串
        /// </summary>
        /// <param name="pgd">转换段落打印控制命令字符串</param>
        /// <param name="y">起点纵坐标</param>
        /// <param name="x">起点横坐标</param>
        /// <returns>ZPL打印指令</returns>
        public static string GenLocationScript(ParagraphData pgd, int y, int x)
        {
            // 纵向段落起始位置须偏移一个字体高度
            int pgdFontHeight = 0;
            // Vertical text moves one Chinese font height further along x. The height comes from
            // the paragraph's own font for content and from the configured mark font otherwise.
            // Example: Left 10 with ChFontHeight 24 gives x 34. Horizontal paragraphs keep their
            // x.
            if (pgd.Direction == Direction.Vertical)
            {
                if (pgd.ParagraphStyle == ParagraphStyle.Content)
                    pgdFontHeight = pgd.FontStyle.ChFontHeight;
                else
                    pgdFontHeight = FontStyleConfigList.Items(pgd.FontStyle.MarkFontName).ChFontHeight;
            }
            // RegionLeftBottom receives y before x.
            return string.Format(Data.ZPL.RegionLeftBottom, y, x + pgdFontHeight);
        }

        /// <summary>
        /// 生成打印方向控制命令字符串
        /// </summary>
        /// <param name="dir">打印方向</param>
        /// <param name="charSpace">字间距</param>
        /// <returns>ZPL打印指令</returns>
        public static string GenDirectionScript(Direction dir, int charSpace)
        {
            // Any direction other than Horizontal is written as V.
            if (dir == Direction.Horizontal)
                return string.Format(Data.ZPL.RegionPrintDirection, "H", charSpace);
            else
                return string.Format(Data.ZPL.RegionPrintDirection, "V", charSpace);
        }

        /// <summary>
        /// 生成字体样式控制命令字符串
        /// </summary>
        /// <param name="dir">打印方向</param>
        /// <param name="fs">字体样式</param>
        /// <param name="lan">语言类型</param>
        /// <returns>ZPL打印指令</returns>
        public static string GenFontScript(Direction dir, FontStyle fs, Language lan)
        {
            // The font's position in FontStyleConfigList selects the template in the English or
            // Chinese array, so both arrays must cover every index that list can return.
            int index = FontStyleConfigList.GetIndex(fs);
            // Horizontal text uses R and any other direction uses N. English uses the English
            // height and width; any other language uses the Chinese ones.
            if (dir == Direction.Horizontal)
                if (lan == Language.English)
                    return string.Format(Data.ZPL.EnFontStyleArray[index], "R", fs.EnFontHeight, fs.EnFontWidth);
                else
                    return string.Format(Data.ZPL.ChFontStyleArray[index], "R", fs.ChFontHeight, fs.ChFontWidth);
            else
            {
                if (lan == Language.English)
                    return string.Format(Data.ZPL.EnFontStyleArray[index], "N", fs.EnFontHeight, fs.EnFontWidth);
                else
                    return string.Format(Data.ZPL.ChFontStyleArray[index], "N", fs.ChFontHeight, fs.ChFontWidth);
            }
        }

        /// <summary>
        /// 生成打印内容控制命令字符串
        /// </summary>
        /// <param name="content">打印内容</param>
        /// <returns></returns>
        public static string GenContentScript(string content)
        {
            // Underscore, caret and tilde become an underscore plus their two-digit hex code, and
            // FormatHex goes in front. Underscore is handled first, or the underscores added for ^
            // and ~ would be escaped again. Example: "a^b" becomes "a_5eb".
            bool scriptFormatChangeFlag = false;
            if (content.IndexOf('_') > -1)
            {
                scriptFormatChangeFlag = true;
                content = content.Replace("_", @"_5f");
            }
            if (content.IndexOf('^') > -1)
            {
                scriptFormatChangeFlag = true;
                content = content.Replace("^", @"_5e");
            }
            if (content.IndexOf('~') > -1)
            {
                scriptFormatChangeFlag = true;
                content = content.Replace("~", @"_7e");
            }
            // Text with none of these characters is wrapped without FormatHex.
            if (scriptFormatChangeFlag)
                return Data.ZPL.FormatHex + string.Format(Data.ZPL.RegionData, content);
            else
                return string.Format(Data.ZPL.RegionData, content);
        }

    }
}

/*
 * Shared static values that BuildPageScript reads for each page's landscape offset.
 */
namespace LinePrint.Logic
{
    public static class JiaXiaoHe
    {
        public static int UpDn = 0;
        public static int HCXH = 0;
    }
}

/*
 * Plain holder that pairs a content string with a type string.
 */
namespace LinePrint.Logic
{
    public class contentItems
    {
        public string content;
        public string type;

        public contentItems()
        {
        }
    }
}

/*
 * Side-menu entry: a name with either a URL or a Special action.
 */
namespace PriteLix.Engagement.Common
{
    public class MenuItem
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public SpecialMenuItem Special { get; set; }
    }
}

/*
 * Filler tile used to pad a row; Clone copies the four shared properties into a new dummy.
 */
namespace PriteLix.Engagement.Common
{
    public class LaunchpadDummyItem : LaunchpadItem
    {
        public override LaunchpadItem Clone()
        {
			return new LaunchpadDummyItem
			{
				Columns = Columns,
				ImageAspectRatio = ImageAspectRatio,
				ImagePath = ImagePath,
				Name = Name,
			};
        }
    }
}

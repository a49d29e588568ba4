/*
 * Tile for a zone that opens further items; Clone copies the shared properties into a new
 * instance.
 */
namespace PriteLix.Engagement.Common
{
    public class LaunchpadGroupItem : LaunchpadItem
    {
        public override LaunchpadItem Clone()
        {
			return new LaunchpadGroupItem
			{
				Columns = Columns,
				ImageAspectRatio = ImageAspectRatio,
				ImagePath = ImagePath,
				Name = Name,
			};
        }
    }
}

/*
 * Tile that links to a product URL, which is absolute when built by LaunchpadHierarchy; Clone
 * copies the URL along with the shared tile properties.
 */
namespace PriteLix.Engagement.Common
{
    public class LaunchpadWebPageOrDownloadItem : LaunchpadItem
    {
        public string Url { get; set; }

        public override LaunchpadItem Clone()
        {
            return new LaunchpadWebPageOrDownloadItem
            {
                Columns = Columns,
                ImageAspectRatio = ImageAspectRatio,
                ImagePath = ImagePath,
				Name = Name,
                Url = Url,
            };
        }
    }
}

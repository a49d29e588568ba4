/*
 * Base for launchpad tiles. It holds the name, image path, width in columns and image aspect ratio
 * that every tile kind shares, and each kind overrides Clone.
 */
namespace PriteLix.Engagement.Common
{
    public abstract class LaunchpadItem
    {
        public abstract LaunchpadItem Clone();

        public string Name { get; set; }
        public string ImagePath { get; set; }
        public int Columns { get; set; }
        public float ImageAspectRatio { get; set; }
    }
}

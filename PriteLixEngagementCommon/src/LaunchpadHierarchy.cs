/*
 * Turns the flat list of parsed sitemap entries into tiles for display: RootItems returns the
 * top-level entries and ZoneItems the children of a named zone. Each entry is converted on every
 * access. The conversion reads the cached image's dimensions to set aspect ratio and width in
 * columns, and produces a group tile for zones or a web-page tile otherwise. When SpareTileColour
 * is set, both lists are padded with one-column dummy tiles so the total width fills whole rows of
 * three.
 */
using System;
using System.Linq;
using System.IO;
using PriteLix.Engagement.Common;

namespace PriteLix.Engagement.Common
{
    public class LaunchpadHierarchy
    {
        private LaunchItemNew[] items;
        private string imageDirectory;

        internal LaunchpadHierarchy(LaunchItemNew[] items, string imageDirectory)
        {
            this.items = items;
            this.imageDirectory = imageDirectory;
        }

        private LaunchpadItem[] AppendDummyItemsToFillSpaces(LaunchpadItem[] items, int columns)
        {
            // While there remains a discrepancy between the number of columns that we have and the number required, add placeholders
            int spaces = (columns - items.Sum(item => item.Columns) % columns) % columns;
            if (spaces >= 0)
                items = items.Concat(Enumerable.Range(0, spaces).Select(i => new LaunchpadDummyItem
                {
                    Columns = 1,
                    ImageAspectRatio = 1f,
                    Name = "Dummy",
                    ImagePath = null,
                }))
                .ToArray();
            return items;
        }

        public LaunchpadItem[] RootItems
        {
            get
            {
                var result = items.Where(item => item.IsRootItem).Select(item => ToLaunchpadItem(item)).ToArray();

                // If we are padding out the front page, do so for the first screen too
                // This cannot work for 1-column and 2-column screens but not worrying about that for now
                if (Configuration.SpareTileColour != null)
                    result = AppendDummyItemsToFillSpaces(result, 3);
                return result;
            }
        }

        public LaunchpadItem[] ZoneItems(string zoneName)
        {
            // Matching against each entry's ParentZone is exact and case-sensitive; an unknown
            // zone yields an empty array.
            var result = items.Where(item => item.ParentZone == zoneName).Select(item => ToLaunchpadItem(item)).ToArray();

            // Additional items for padding - always assume a 3-column site rather than checking which type when we cannot always get that
            if (Configuration.SpareTileColour != null)
                result = AppendDummyItemsToFillSpaces(result, 3);
            return result;
        }

        private LaunchpadItem ToLaunchpadItem(LaunchItemNew item)
        {
            string imagePath = Path.Combine(imageDirectory, item.ImageFilename);

            // Reads the image from the cache directory, so the image files must already be on disk
            // before tiles are built.
            var dimensions = PlatformService.GetImageDimensions(imagePath);
            // For example, a 600x200 image gives ratio 3 and, being wider than tall, 3 columns,
            // while a square or tall image gives 1 column. A zero height makes this float division
            // produce infinity or NaN rather than throw.
            float imageAspect = ((float)dimensions.Width) / (dimensions.Height);
            // This table code is a bit weird because it means any image that is too short will automatically be in a 3-column view.
            int columns = dimensions.Width > dimensions.Height ? 3 : 1;

            // Only the exact string Zone makes a group tile. Every other value, including null,
            // becomes a web-page tile with an absolute URL.
            if (item.ProductOrZone == "Zone")
            {
                return new LaunchpadGroupItem
                {
                    Name = item.Name,
                    ImagePath = imagePath,
                    Columns = columns,
                    ImageAspectRatio = imageAspect,
                };
            }
            else
            {
                return new LaunchpadWebPageOrDownloadItem
                {
                    Name = item.Name,
                    ImagePath = imagePath,
                    Url = item.ProductUrlAbsolute,
                    Columns = columns,
                    ImageAspectRatio = imageAspect,
                };
            }
        }
    }
}

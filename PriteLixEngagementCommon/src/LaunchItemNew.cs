/*
 * Raw sitemap entry as parsed from the downloaded JSON, with helpers that derive its cached image
 * filename and an absolute product URL.
 */
using System;
using System.Linq;

namespace PriteLix.Engagement.Common
{
    /// <summary>
    /// The item that was downloaded from the NEWNEW site map downloading. Prefer the "clean" item that we get using the Hierarchy class below.
    /// </summary>
    class LaunchItemNew
    {
        public string Name { get; set; }
        public bool IsRootItem { get; set; }
        public string ProductOrZone { get; set; }
        public string ProductUrl { get; set; }
        public string ParentZone { get; set; }
        public int ImageID { get; set; }
        public string ImageBase64 { get; set; }
        public string ImageType { get; set; }

        /// <summary>
        /// The image filename (unqualified so not a full path, but includes extension) to save in the cache
        /// </summary>
        public string ImageFilename
        {
            get
            {
                string extension = string.Empty;
                // The extension is the part after the last slash of the MIME type, defaulting to
                // jpg. For example, ProductOrZone "Zone", ImageID 12 and ImageType "image/png"
                // give "Zone_Image_12.png", while an empty ImageType or "image/" gives a .jpg
                // name.
                if (!string.IsNullOrWhiteSpace(ImageType))
                    extension = ImageType.Split('/').LastOrDefault();
                if (string.IsNullOrWhiteSpace(extension))
                    extension = "jpg";
                return string.Format("{0}_Image_{1}.{2}", ProductOrZone, ImageID, extension);
            }
        }

        public string ProductUrlAbsolute
        {
            get
            {
                // Site-relative paths are prefixed with https and the current HapiDomain; anything
                // else is returned unchanged. ProductUrl must not be null here.
                if (ProductUrl.StartsWith("/"))
                    return "https://" + ConfigurationService.HapiDomain + ProductUrl;
                return ProductUrl;
            }
        }
    }
}

/*
 * Parses a #RRGGBB string into 0–255 channel values and their 0–1 fractions.
 */
using System;
using System.Text.RegularExpressions;

namespace PriteLix.Engagement.Common
{
    public class PortableColour
    {
        public int Red { get; private set; }
        public int Green { get; private set; }
        public int Blue { get; private set; }

        public float RedFraction { get; private set; }
        public float GreenFraction { get; private set; }
        public float BlueFraction { get; private set; }

        public PortableColour(string hexString)
        {
            if (string.IsNullOrWhiteSpace(hexString))
                throw new Exception("Invalid colour hex string");
            // Exactly six hex digits after the hash are required, so short forms like #FFF and
            // forms with alpha throw. For example, #FF8000 gives 255, 128 and 0, with fractions
            // 1.0, about 0.502 and 0.
            if (!new Regex(@"^#[0-9a-fA-F]{6}$").Match(hexString).Success)
                throw new Exception("Invalid colour hex string");
            Red = Convert.ToInt32(hexString.Substring(1, 2), 16);
            Green = Convert.ToInt32(hexString.Substring(3, 2), 16);
            Blue = Convert.ToInt32(hexString.Substring(5, 2), 16);
            RedFraction = ((float)Red)/255;
            GreenFraction = ((float)Green) / 255;
            BlueFraction = ((float)Blue) / 255;
        }
    }
}

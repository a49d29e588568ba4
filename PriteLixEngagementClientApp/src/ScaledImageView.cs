/*
 * Measures the image view so the drawable fills the larger of the two offered sizes, and the other
 * size follows the drawable's aspect ratio, rounded up. With no drawable, the stock ImageView
 * measurement applies.
 */
using System;

using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Android.Views;

namespace PriteLix.Engagement.ClientApp
{
    /// <summary>
    /// Image view that scales its drawable to the available width or height, keeping the aspect ratio.
    /// </summary>
    public class ScaledImageView : ImageView
    {
        public ScaledImageView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            var d = Drawable;

            if (d != null)
            {
                var height = MeasureSpec.GetSize(heightMeasureSpec);
                var width = MeasureSpec.GetSize(widthMeasureSpec);

                // Example: offered 400 wide by 300 high with a 200x100 drawable, width wins and
                // height becomes ceil(400*100/200) = 200. The measure spec modes are not
                // consulted, only their sizes.
                if (width >= height)
                {
                    height = (int)Math.Ceiling((float)width * d.IntrinsicHeight / d.IntrinsicWidth);
                }
                else
                {
                    width = (int)Math.Ceiling((float)height * d.IntrinsicWidth / d.IntrinsicHeight);
                }

                SetMeasuredDimension(width, height);
            }
            else
            {
                base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            }
        }
    }
}

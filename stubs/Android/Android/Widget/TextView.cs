// Stand-in for Android's android.widget.TextView and ImageView: the text with its typeface style, colour and paint
// flags, and the image with the resource file name of its bitmap.
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;

namespace Android.Widget
{
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        public string Text { get; set; } = "";

        /// <summary>The style last given to SetTypeface (Normal by default).</summary>
        public TypefaceStyle TypefaceStyle { get; private set; }

        public Color TextColor { get; private set; } = new Color(0, 0, 0);

        public int CurrentTextColor => TextColor.ToArgb();

        public PaintFlags PaintFlags { get; set; }

        public void SetTypeface(Typeface tf, TypefaceStyle style)
        {
            TypefaceStyle = style;
        }

        public void SetTextColor(Color color)
        {
            TextColor = color;
        }
    }

    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        public Drawable Drawable { get; private set; }

        /// <summary>The resource file name of the bitmap shown (e.g. "userOn.png"), null when none.</summary>
        public string ImageName => (Drawable as BitmapDrawable)?.Bitmap?.Name;

        public void SetImageBitmap(Bitmap bitmap)
        {
            Drawable = bitmap == null ? null : new BitmapDrawable(bitmap);
        }
    }

    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    public class RelativeLayout : ViewGroup
    {
        public RelativeLayout(Context context) : base(context)
        {
        }
    }

    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }
}

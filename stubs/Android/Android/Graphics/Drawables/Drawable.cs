// Stand-in for Android's android.graphics.drawable.Drawable and BitmapDrawable (what an ImageView shows).
using System;

namespace Android.Graphics.Drawables
{
    public class Drawable : IDisposable
    {
        /// <summary>As in Xamarin, releases only the managed wrapper.</summary>
        public void Dispose()
        {
        }
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap)
        {
            Bitmap = bitmap;
        }

        public Bitmap Bitmap { get; }
    }
}

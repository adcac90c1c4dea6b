/*
 * Renders an SUnderlineLabel as an Android label with underlined text, colored with the element's
 * TextColor, once the native control exists.
 */
using Android.Content;
using Android.Graphics;
using Xamarin.Forms.Platform.Android;
using XLabel = Xamarin.Forms.Label;

[assembly: Xamarin.Forms.ExportRenderer(typeof(NorreNex.Views.SUnderlineLabel), typeof(NorreNex.Droid.CustomRenderers.SUnderlineLabelRenderer))]
namespace NorreNex.Droid.CustomRenderers
{
    public class SUnderlineLabelRenderer : LabelRenderer
    {
        public SUnderlineLabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<XLabel> e)
        {
            base.OnElementChanged(e);

            if (Control != null)
            {
                // Underline is added to the paint flags already set.
                Control.PaintFlags |= PaintFlags.UnderlineText;

                // Applies the Forms TextColor converted to an Android color. This runs only in
                // OnElementChanged, so later TextColor changes are not applied here.
                Control.SetTextColor(Element.TextColor.ToAndroid());
            }
        }
    }
}

// Stand-in for Android's android.view.LayoutInflater: parses the layout XML file of a resource id
// (<appdir>/Droid/Resources/layout/<name>.xml) into views, ids mapped through the app's Resource class.
using System;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        readonly Context context;

        LayoutInflater(Context context)
        {
            this.context = context;
        }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>The views of the layout; with a root they are added to it and the root is returned.</summary>
        public View Inflate(int resource, ViewGroup root)
        {
            var path = context.Resources.GetFile(resource);
            var view = Create(XDocument.Load(path).Root);
            if (root == null)
                return view;
            root.AddView(view);
            return root;
        }

        View Create(XElement element)
        {
            View view;
            switch (element.Name.LocalName)
            {
                case "TextView": view = new TextView(context); break;
                case "ImageView": view = new ImageView(context); break;
                case "ListView": view = new Android.Widget.ListView(context); break;
                case "LinearLayout": view = new LinearLayout(context); break;
                case "RelativeLayout": view = new RelativeLayout(context); break;
                case "FrameLayout": view = new FrameLayout(context); break;
                default: view = element.HasElements ? new ViewGroup(context) : new View(context); break;
            }

            var id = (string)element.Attribute(AndroidNs + "id");
            if (id != null)
                view.Id = context.Resources.GetIdentifier(id.Substring(id.IndexOf('/') + 1), "id", null);

            switch ((string)element.Attribute(AndroidNs + "visibility"))
            {
                case "invisible": view.Visibility = ViewStates.Invisible; break;
                case "gone": view.Visibility = ViewStates.Gone; break;
            }

            if (view is TextView text)
            {
                text.Text = (string)element.Attribute(AndroidNs + "text") ?? "";
                var style = (string)element.Attribute(AndroidNs + "textStyle") ?? "";
                bool bold = style.Contains("bold"), italic = style.Contains("italic");
                text.SetTypeface(null, bold && italic ? TypefaceStyle.BoldItalic : bold ? TypefaceStyle.Bold : italic ? TypefaceStyle.Italic : TypefaceStyle.Normal);
                var color = (string)element.Attribute(AndroidNs + "textColor");
                if (color != null && color.StartsWith("#"))
                    text.SetTextColor(Color.ParseColor(color));
            }

            var src = (string)element.Attribute(AndroidNs + "src");
            if (view is ImageView image && src != null && src.StartsWith("@drawable/"))
                image.SetImageBitmap(BitmapFactory.DecodeFile(context.Resources.GetDrawablePath(src.Substring("@drawable/".Length))));

            if (view is ViewGroup group)
                foreach (var child in element.Elements())
                    group.AddView(Create(child));
            return view;
        }
    }
}

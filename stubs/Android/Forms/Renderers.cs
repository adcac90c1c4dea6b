// Stand-in for Xamarin.Forms' Android renderer bases (ViewRenderer, ListViewRenderer, LabelRenderer, ViewCellRenderer),
// ElementChangedEventArgs, ResourceManager.GetBitmapAsync and Color.ToAndroid.
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// These renderer bases do far less than those of Xamarin.Forms. SetNativeControl only stores
    /// the view, the list renderer makes a native list with no adapter, and the label renderer
    /// copies only Text when it gets an element, plus Text or TextColor on a later property change.
    /// </summary>
    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    public abstract class ViewRenderer<TView, TNativeView> : IVisualElementRenderer, IRegisterable
        where TView : View where TNativeView : global::Android.Views.View
    {
        protected ViewRenderer(Context context)
        {
            Context = context;
        }

        protected Context Context { get; }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        global::Android.Views.View IVisualElementRenderer.View => Control;

        void IVisualElementRenderer.SetElement(VisualElement element) => SetElement((TView)element);

        public void SetElement(TView element)
        {
            var old = Element;
            if (old != null)
                old.PropertyChanged -= ElementPropertyChanged;
            Element = element;
            if (element != null)
                element.PropertyChanged += ElementPropertyChanged;
            OnElementChanged(new ElementChangedEventArgs<TView>(old, element));
        }

        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        // Views change on the main thread only; changes made elsewhere (socket callbacks) reach the renderer there.
        void ElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (ActivityThread.IsMainThread)
                OnElementPropertyChanged(sender, e);
            else
                ActivityThread.Post(() => OnElementPropertyChanged(sender, e));
        }
    }

    public class ListViewRenderer : ViewRenderer<ListView, global::Android.Widget.ListView>
    {
        public ListViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<ListView> e)
        {
            if (Control == null && e.NewElement != null)
                SetNativeControl(new global::Android.Widget.ListView(Context));
        }
    }

    public class LabelRenderer : ViewRenderer<Label, global::Android.Widget.TextView>
    {
        public LabelRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Label> e)
        {
            if (Control == null && e.NewElement != null)
                SetNativeControl(new global::Android.Widget.TextView(Context));
            if (e.NewElement != null)
                Control.Text = e.NewElement.Text;
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == Label.TextProperty.PropertyName)
                Control.Text = Element.Text;
            else if (e.PropertyName == Label.TextColorProperty.PropertyName)
                Control.SetTextColor(Element.TextColor.ToAndroid());
        }
    }

    public class ViewCellRenderer : IRegisterable
    {
        public global::Android.Views.View GetCell(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            return GetCellCore(item, convertView, parent, context);
        }

        protected virtual global::Android.Views.View GetCellCore(Cell item, global::Android.Views.View convertView, global::Android.Views.ViewGroup parent, Context context)
        {
            // Xamarin.Forms builds the native view of the cell's content here, but this stub
            // returns null, so only a renderer that overrides GetCellCore gives a view.
            return null;
        }
    }

    public static class ResourceManager
    {
        /// <summary>The drawable named like the file ("userOn.png" or "userOn"), null when the app has none.</summary>
        public static Task<Bitmap> GetBitmapAsync(global::Android.Content.Res.Resources resource, string name)
        {
            var id = resource.GetIdentifier(Path.GetFileNameWithoutExtension(name), "drawable", global::Android.App.Application.Context.PackageName);
            return Task.FromResult(id == 0 ? null : BitmapFactory.DecodeResource(resource, id));
        }
    }

    public static class ColorExtensions
    {
        public static global::Android.Graphics.Color ToAndroid(this Xamarin.Forms.Color self)
        {
            if (self.IsDefault)
                return new global::Android.Graphics.Color(0, 0, 0, 255);
            return new global::Android.Graphics.Color((int)(self.R * 255), (int)(self.G * 255), (int)(self.B * 255), (int)(self.A * 255));
        }
    }
}

// Stand-in for Xamarin.Forms' Android Platform class: finds and keeps each element's registered renderer, and holds
// what the platform shows outside the pages (open Forms alerts, the last URI handed to Android).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public interface IVisualElementRenderer
    {
        VisualElement Element { get; }

        global::Android.Views.View View { get; }

        void SetElement(VisualElement element);
    }

    public static class Platform
    {
        static readonly ConditionalWeakTable<VisualElement, IVisualElementRenderer> renderers = new ConditionalWeakTable<VisualElement, IVisualElementRenderer>();
        static readonly Dictionary<Type, ViewCellRenderer> cellRenderers = new Dictionary<Type, ViewCellRenderer>();

        /// <summary>Alerts sent by Page.DisplayAlert and not answered yet, oldest first (main thread only).</summary>
        public static List<AlertArguments> Alerts { get; } = new List<AlertArguments>();

        /// <summary>The last URI given to Device.OpenUri ("tel:...", "http...").</summary>
        public static string OpenedUri { get; internal set; }

        /// <summary>The element's renderer when one is registered for its type (created on first use), else null.</summary>
        public static IVisualElementRenderer GetRenderer(VisualElement element, global::Android.Content.Context context)
        {
            if (renderers.TryGetValue(element, out var renderer))
                return renderer;
            var type = Registrar.Registered.GetHandlerType(element.GetType());
            if (type != null && typeof(IVisualElementRenderer).IsAssignableFrom(type))
                renderer = (IVisualElementRenderer)(type.GetConstructor(new[] { typeof(global::Android.Content.Context) }) != null
                    ? Activator.CreateInstance(type, context) : Activator.CreateInstance(type));
            renderers.Add(element, renderer);
            renderer?.SetElement(element);
            return renderer;
        }

        /// <summary>The native view of a cell whose type has a registered cell renderer, else null.</summary>
        public static global::Android.Views.View GetCellView(Cell cell, global::Android.Content.Context context)
        {
            var type = cell.GetType();
            if (!cellRenderers.TryGetValue(type, out var renderer))
            {
                var handler = Registrar.Registered.GetHandlerType(type);
                renderer = handler != null && typeof(ViewCellRenderer).IsAssignableFrom(handler) ? (ViewCellRenderer)Activator.CreateInstance(handler) : null;
                cellRenderers[type] = renderer;
            }
            return renderer?.GetCell(cell, null, null, context);
        }
    }
}

/*
 * Declares a page contract: a container rectangle, a flag to ignore it, a collection of child
 * elements, and calls that signal appearing and disappearing.
 */
using System.Collections.ObjectModel;

using Element = Xamarin.Forms.Element;
using Rectangle = Xamarin.Forms.Rectangle;

namespace BottomBar.Droid
{
    public interface IPageController
    {
        Rectangle ContainerArea { get; set; }

        bool IgnoresContainerArea { get; set; }

        ObservableCollection<Element> InternalChildren { get; }

        void SendAppearing();

        void SendDisappearing();
    }
}

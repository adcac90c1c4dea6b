using Xamarin.Forms;
using NorreNex.Pages.ViewModels;

namespace NorreNex.Pages
{
    public class AppInfoPage : ContentPage
    {
        #region Constant Fields
        private const string developedByLabelText = "Sviluppata da Veltario Multimedia SRL";
        private const string patenteonlineLabelText = "www.messenger-portal.example";
        private const string copyrightLabelText = "Copyright 2018 Veltario Multimedia SRL. All rights reserved.";

        private const string IconAppImagePath = "ic_icon_app.png";
        private const string FioreAppImagePath = "fiore.png";

        /// <summary>
        /// Scale factor for both images, which are drawn at 67% of their laid-out size. With
        /// HeightRequest 160 the visible height is about 107 units.
        /// </summary>
        private const double _scalingValue = 0.67;
        #endregion

        #region Property
        /// <summary>
        /// Gets the view model.
        /// </summary>
        /// <value>The view model.</value>
        AppInfoViewModel ViewModel 
        {
            // Returns null whenever BindingContext is not an AppInfoViewModel. The constructor
            // uses it only inside nameof, which is resolved at compile time, so no instance is
            // needed there.
            get { return BindingContext as AppInfoViewModel; }
        }
        #endregion

        public AppInfoPage()
        {
            // Gives the back button shown on pages pushed above this one no text.
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            // The bindings below use property-name paths, which resolve against this
            // BindingContext.
            BindingContext = new AppInfoViewModel(Navigation);
            this.SetBinding(ContentPage.TitleProperty, nameof(ViewModel.Title));
            this.SetBinding(ContentPage.IsBusyProperty, nameof(ViewModel.IsBusy));

            // Built separately from the other labels because its text comes from a binding, not a
            // constant.
            var versionLabel = new Label{HorizontalTextAlignment = TextAlignment.Center};
            versionLabel.SetBinding(Label.TextProperty, nameof(ViewModel.VersionText));

            // A filling ScrollView around a CenterAndExpand stack keeps the block vertically
            // centred when it fits, and scrollable when it is taller than the screen.
            Content = new ScrollView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Content = new StackLayout
                {
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Padding = 10,
                    Children =
                    {
                        (new Image{Source = IconAppImagePath, HeightRequest = 160, Scale = _scalingValue}),
                        versionLabel,
                        (new Label{HorizontalTextAlignment = TextAlignment.Center, Text = developedByLabelText}),
                        (new Label{HorizontalTextAlignment = TextAlignment.Center, Text = patenteonlineLabelText}),
                        (new Image{Scale = _scalingValue, Aspect = Aspect.AspectFit, Source = FioreAppImagePath, HeightRequest = 160}),
                        (new Label{HorizontalTextAlignment = TextAlignment.Center, Text = copyrightLabelText})
                    }
                }
            };
        }
    }
}

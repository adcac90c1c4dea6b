/*
 * Builds a privacy notice: a centred white frame holding a header image, three lines of text and
 * an Ok button. Tapping the first line asks a platform IInvokeBrowser service, resolved through
 * DependencyService, to open the privacy policy address. Pressing Ok sets privacyIsAccepted and
 * then raises SPrivacyViewClosingEventHandler; the view does not close itself, so closing or
 * removing it is left to its owner.
 */
using Plugin.CurrentActivity;
using NorreNex.Interfaces;
using NorreNex.utils;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace NorreNex.Views
{
    public class SPrivacyView : ContentView
    {
        private const string headerImage = "ic_privacy";

        /// <summary>
        /// Same address as Strings.dravofenPrivacyPolicyURL; change both together.
        /// </summary>
        private const string dravofenPrivacyPolicyURL       = "http://www.privacy-info.example/privacy.html";

        private const string privacyText1 = "Abbiamo aggiornato la nostra informativa sulla privacy";
        private const string privacyText2 = "a seguito del nuovo Regolamento Europeo per la protezione dei dati personali.";
        private const string privacyText3 = "Cliccando su OK, dichiari di aver letto e accettato l’informativa sulla privacy.";

        /// <summary>
        /// Starts false and becomes true only when Ok is pressed; nothing in this class sets it
        /// back to false.
        /// </summary>
        public bool privacyIsAccepted { get; set; }
        /// <summary>
        /// A plain delegate property rather than an event, so assigning it replaces any earlier
        /// handler; leaving it unset is allowed because it is invoked with a null check.
        /// </summary>
        public EventHandler SPrivacyViewClosingEventHandler { get; set; }

        public SPrivacyView()
        {
            var okButton = new Button()
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromHex(Colors.buttonTextColor),
                BackgroundColor = Color.Transparent,
                Text = "Ok"
            };

            okButton.Clicked += OnAcceptedPrivacy_Clicked;

            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += OnShowPrivacy_Clicked;

            var privacyLabel1 = new SUnderlineLabel()
            {
                Text = privacyText1,
                FontAttributes  = FontAttributes.Bold,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(Colors.Black),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            // Only the first, underlined label reacts to taps; the other two lines are plain text.
            privacyLabel1.GestureRecognizers.Add(tapGestureRecognizer);

            var privacyLabel2 = new Label()
            {
                Text = privacyText2,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(Colors.Black),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            var privacyLabel3 = new Label()
            {
                Text = privacyText3,
                VerticalTextAlignment = TextAlignment.Center,
                TextColor = Color.FromHex(Colors.Black),
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };

            // The frame is centred with an 8-unit margin on every side, and its stack holds, from
            // top to bottom, the 64-high image, the three labels and the button.
            var frame = new Frame()
            {
                BackgroundColor = Color.White,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(8, 8),
            };

            var layout = new StackLayout()
            {
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center,
                Children = {
                    new Image() {Source =  headerImage, Aspect= Aspect.AspectFit, HeightRequest=64 },
                    privacyLabel1,
                    privacyLabel2,
                    privacyLabel3,
                    okButton
                }
            };

            frame.Content = layout;
            Content = frame;
        }

        void OnShowPrivacy_Clicked(object sender, EventArgs e)
        {
            DependencyService.Get<IInvokeBrowser>().InvokeBrowser(dravofenPrivacyPolicyURL);
        }

        void OnAcceptedPrivacy_Clicked(object sender, EventArgs e)
        {
            privacyIsAccepted = true;

            // The flag is set before the handler runs, so a handler that reads privacyIsAccepted
            // already sees true.
            SPrivacyViewClosingEventHandler?.Invoke(this, e);
        }
    }
    
}

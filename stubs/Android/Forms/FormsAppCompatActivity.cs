// Stand-in for Xamarin.Forms' Android activity (FormsAppCompatActivity): loads the Forms application and does the
// platform's part of the page lifecycle (appearing/disappearing, platform-enabled pages) and of the back button.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        Application application;
        List<Page> shown = new List<Page>();
        readonly HashSet<Page> hooked = new HashSet<Page>();

        /// <summary>The pages on screen, from MainPage down to the page shown by the innermost container.</summary>
        public IReadOnlyList<Page> ShownPages => shown;

        protected void LoadApplication(Application app)
        {
            application = app;
            app.PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == nameof(Application.MainPage))
                    PagesChanged();
            };
            ActivityThread.ActivityChanged += activity => PagesChanged();
            app.SendStart();
            PagesChanged();
        }

        /// <summary>Back pops the innermost navigation page that has more than one page, else Android finishes the activity.</summary>
        public override void OnBackPressed()
        {
            var navigation = shown.OfType<NavigationPage>().LastOrDefault(n => n.Navigation.NavigationStack.Count > 1);
            if (navigation != null)
                navigation.PopAsync();
            else
                base.OnBackPressed();
        }

        // Navigation may be asked for on any thread (socket callbacks); the pages change on the main thread.
        void PagesChanged() => ActivityThread.Post(UpdatePages);

        // As the platform's page transition, a push or pop ends on the main thread's next turn: until then the popped
        // page is still on the stack, and navigation asked for meanwhile (even through that page) waits for it.
        static void Transition(object sender, NavigationRequestedEventArgs e)
        {
            var done = new TaskCompletionSource<bool>();
            ActivityThread.Post(() => done.SetResult(true));
            e.Task = done.Task;
        }

        void UpdatePages()
        {
            var pages = new List<Page>();
            if (application != null && ActivityThread.CurrentActivity == this && !IsFinishing)
                for (var page = application.MainPage; page != null; page = (page as IPageContainer<Page>)?.CurrentPage)
                    pages.Add(page);
            var old = shown;
            shown = pages;
            for (int i = old.Count - 1; i >= 0; i--)
                if (!pages.Contains(old[i]))
                    ((IPageController)old[i]).SendDisappearing();
            foreach (var page in pages)
            {
                page.IsPlatformEnabled = true;
                // NavigationPage changes its own stack on push, pop, pop to root and removal; TabbedPage on a tab change.
                if (!hooked.Add(page))
                    continue;
                page.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "CurrentPage")
                        PagesChanged();
                };
                if (page is INavigationPageController navigation)
                {
                    navigation.PushRequested += Transition;
                    navigation.PopRequested += Transition;
                    navigation.PopToRootRequested += Transition;
                }
            }
            foreach (var page in pages)
                if (!old.Contains(page))
                    ((IPageController)page).SendAppearing();
        }
    }
}

/*
 * Builds the app's Shell and, when the user is not signed in, sends them to the "account" route as
 * soon as the page is built. It also handles three menu clicks: opening the legal notice page,
 * writing a feedback email and logging out. The link and email handlers are async void, so they
 * catch their own exceptions and show an alert instead.
 */
using Xamarin.Forms;
using ClinicalGuidelines.Data;
using Xamarin.Essentials;
using System.Collections.Generic;

namespace ClinicalGuidelines
{
    public partial class MainPage : Shell
    {
        public MainPage()
        {
            InitializeComponent();
            if (!App.FirebaseAuth.IsSignedIn)
            {
                // The navigation task is not awaited, so the constructor returns before the
                // redirect finishes.
                GoToAsync($"account");
            }
        }

        private async void PrivacyItem_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                var url = "https://www.guidelinesorg.example/legal-notice";

                // A native handler is used when one can open the link; otherwise it falls back to
                // the browser.
                var openNatively = await Launcher.CanOpenAsync(url);

                if (openNatively)
                {
                    await Launcher.OpenAsync(url);
                }
                else
                {
                    await Browser.OpenAsync(url);
                }
            }
            catch(System.Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Link", "Could not open the link at this time.", "OK");
            }
        }

        private async void FeedbackItem_Clicked(object sender, System.EventArgs e)
        {
            var defaultEmail = "guidelines@guidelinesorg.example";

            try
            {               
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = "Guidelines mobile app feedback",
                    Body = string.Empty,
                    To = new List<string>() { defaultEmail }
                });
            }
            catch(FeatureNotSupportedException)
            {
                await Application.Current.MainPage.DisplayAlert("Not Supported", "It appears the email option is not supported on this device.  Feedback can be sent to " + defaultEmail, "OK");
            }
            catch (System.Exception)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "There was an error opening the email application.  Feedback can be sent to " + defaultEmail, "OK");
            }            
        }

        private async void LogoutItem_Clicked(object sender, System.EventArgs e)
        {
            // Logout is followed by closing the flyout and going to the same "account" route that
            // signed-out users get at startup.
            LoginHelper.Logout();
            Current.FlyoutIsPresented = false;
            await GoToAsync("account");   
        }
    }
}

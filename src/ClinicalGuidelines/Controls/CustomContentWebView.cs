/*
 * Shows web content in place and hands every later link to the device. The Navigating handler
 * cancels the in-view load and opens the URL through an app that claims it, or the browser
 * otherwise. On Android every navigation is handed off, including the first. On iOS the first
 * navigation loads in the view. IsFirstLoad records that the first event has passed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Essentials;
using Browser = Xamarin.Essentials.Browser;

namespace ClinicalGuidelines.Controls
{
    public class CustomContentWebView : WebView
    {
        private bool IsFirstLoad { get; set; }

        public CustomContentWebView()
        {
            IsFirstLoad = true;
            // Removing before adding keeps at most one subscription of the handler.
            this.Navigating -= CustomContentWebView_Navigating;
            this.Navigating += CustomContentWebView_Navigating;
        }

        private async void CustomContentWebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            if (DeviceInfo.Platform == DevicePlatform.Android
                || (DeviceInfo.Platform == DevicePlatform.iOS
                    && !IsFirstLoad))
            {
                e.Cancel = true;

                string url = e.Url.ToString();

                try
                {
                    // Any failure to open is swallowed, so a link that cannot open does nothing.
                    if (await Launcher.CanOpenAsync(url))
                    {
                        await Launcher.OpenAsync(url);
                    }
                    else
                    {
                        await Browser.OpenAsync(url);
                    }
                }
                catch(Exception)
                { }
                
            }

            // Cleared after the first event on any platform, so iOS hands off only from the second
            // navigation onward.
            IsFirstLoad = false;
        }
    }
}

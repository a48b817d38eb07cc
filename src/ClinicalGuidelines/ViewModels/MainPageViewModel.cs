/*
 * Exposes the installed app version for display, formatted once at construction as "Version "
 * followed by the value from Xamarin.Essentials VersionTracking.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using ClinicalGuidelines.Data;
using ClinicalGuidelines.Models.FirebaseModels;

namespace ClinicalGuidelines.ViewModels
{
    public class MainPageViewModel : BaseViewModel
    {
        private string _currentVersion;

        public MainPageViewModel()
        {
            CurrentVersion = "Version " + VersionTracking.CurrentVersion;
        }

        public string CurrentVersion
        {
            get { return _currentVersion; }
            set
            {
                _currentVersion = value;
                OnPropertyChanged(nameof(CurrentVersion));
            }
        }
    }
}

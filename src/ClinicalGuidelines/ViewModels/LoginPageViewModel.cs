/*
 * Starts a single sign-on login and, once the login callback fires, navigates back if Firebase
 * auth reports a signed-in user.
 */
using ClinicalGuidelines.Data;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace ClinicalGuidelines.ViewModels
{
    public class LoginPageViewModel : BaseViewModel
    {
        #region Constructor
        #endregion

        #region Commands
        public ICommand SSOLogin => new Command(async () =>
        {
            await LoginHelper.BeginSSOLoginAsync((bool success) =>
            {
                // The success flag is ignored; LoginCheck reads App.FirebaseAuth.IsSignedIn
                // instead, so a failed login leaves the page open.
                LoginCheck();
            });
        });
        #endregion

        #region Methods
        async void LoginCheck()
        {
            if (App.FirebaseAuth.IsSignedIn)
            {
                await NavigationHelper.NavigateBack();
            }
        }
        #endregion
    }
}

/*
 * Shows one dosing calculator, picked by the ItemId route query. Shell calls ApplyQueryAttributes,
 * which URL-decodes the id, keeps it in queryParam and looks the calculator up in
 * App.FirestoreDB.Calculators.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ClinicalGuidelines.Models.FirebaseModels;
using Xamarin.Forms;

namespace ClinicalGuidelines.ViewModels
{
    public class CalculatorDisplayViewModel : BaseViewModel, IQueryAttributable
    {
        /// <summary>
        /// Holds the decoded id; nothing in this class reads it back.
        /// </summary>
        private string queryParam { get; set; }
        private string pageTitle { get; set; }
        private Calculator calculator { get; set; }

        #region Constructor
        public CalculatorDisplayViewModel()
        {
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            var itemId = System.Web.HttpUtility.UrlDecode(query["ItemId"]);
            queryParam = itemId;
            ParseContent(itemId);
        }
        #endregion

        #region Observables
        public string PageTitle
        {
            get { return pageTitle; }
            set
            {
                pageTitle = value;
                OnPropertyChanged(nameof(PageTitle));
            }
        }

        public Calculator Calculator
        {
            get { return calculator; }
            set
            {
                calculator = value;
                OnPropertyChanged(nameof(Calculator));
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// When no calculator has this id, Calculator and PageTitle keep their previous values. A
        /// found calculator titled X gives the PageTitle "X Dosing Calculator".
        /// </summary>
        private void ParseContent(string itemId)
        {
            var calculator = App.FirestoreDB.Calculators.FirstOrDefault(x => x.Id == itemId);
            if (calculator != null)
            {
                Calculator = calculator;
                PageTitle = Calculator.Title + " Dosing Calculator";
            }
        }
        #endregion
    }
}

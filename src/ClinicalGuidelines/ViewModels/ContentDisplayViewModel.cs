/*
 * Renders one content page, chosen by the PageId route query, as a full HTML document built from
 * the stored markdown. ApplyQueryAttributes saves the decoded id in queryParam and parses it.
 * Later changes to App.FirestoreDB.Content parse the same id again, so an open page follows
 * updates to the store. The result is exposed as a new Content object plus a PageTitle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using ClinicalGuidelines.Data;
using ClinicalGuidelines.Models.FirebaseModels;
using CommonMark;
using Xamarin.Forms;

namespace ClinicalGuidelines.ViewModels
{
    public class ContentDisplayViewModel : BaseViewModel, IQueryAttributable
    {
        private string queryParam { get; set; }
        private string pageTitle { get; set; }
        private Content content { get; set; }

        #region Constructor
        public ContentDisplayViewModel()
        {
            App.FirestoreDB.Content.CollectionChanged -= Content_CollectionChanged;
            App.FirestoreDB.Content.CollectionChanged += Content_CollectionChanged;
        }

        /// <summary>
        /// Re-parses the id last applied by ApplyQueryAttributes.
        /// </summary>
        private void Content_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            ParseContent(queryParam);
        }

        public void ApplyQueryAttributes(IDictionary<string, string> query)
        {
            var pageId = System.Web.HttpUtility.UrlDecode(query["PageId"]);
            queryParam = pageId;
            ParseContent(pageId);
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

        public Content Content
        {
            get { return content; }
            set
            {
                content = value;
                OnPropertyChanged(nameof(Content));
            }
        }
        #endregion

        #region Methods
        private void ParseContent(string contentId)
        {
            var content = App.FirestoreDB.Content.FirstOrDefault(x => x.Id == contentId);
            // If the id is not found, Content and PageTitle keep their previous values.
            if (content != null)
            {
                // The viewport meta tag fixes the page to device width with zoom disabled. The
                // styles force black text on white and break long words to fit.
                var head = @"
                    <head>
                        <meta name='viewport' content='width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=no' />
                        <style>
                            * { font-family : verdana, sans-serif; color: #000; background-color:#FFF; }
                            body { margin: 1.5em .25em; padding: .25em 0; word-break: break-word; }
                            ul { margin: 0 1em; padding: 0; }
                            ul li { margin: .5em 0; }
                            a { color: blue; }
                            .references { margin: 2em 0; }
                        </style>
                    </head>
                ";

                // Body and References are converted from CommonMark to HTML separately. References
                // sits in its own div, so the .references rule spaces it below the main text.
                var body =
                    "<body>" +
                        "<div>" +
                            CommonMarkConverter.Convert(content.Body) +
                        "</div>" +

                        "<div class='references'>" +
                            CommonMarkConverter.Convert(content.References) +
                        "</div>" +
                    "</body>";

                var styledContent = string.Format("<html>{0}{1}</html>", head, body);

                // A fresh object is built instead of editing the stored one, so the store's item
                // keeps its markdown Body while this copy holds the HTML.
                Content = new Content()
                {
                    Title = content.Title,
                    GroupingHeader = content.GroupingHeader,
                    Body = styledContent,
                    Type = ObjectType.Content
                };

                // A header of only whitespace counts as absent. For example, header "Asthma" with
                // title "Dosing" gives "Asthma - Dosing", while an empty header gives just
                // "Dosing".
                if (!string.IsNullOrWhiteSpace(Content.GroupingHeader))
                {
                    PageTitle = Content.GroupingHeader + " - " + Content.Title;
                }
                else
                {
                    PageTitle = Content.Title;
                }
            }
        }
        #endregion
    }
}

/*
 * Checks the content screens and the data behind them: the home list, section pages, the landing
 * grid, markdown pages, search, and how each Firestore listener applies Added, Modified and
 * Removed changes to its collection in App.FirestoreDB. Most tests start the app with Phone.Start
 * and read the printed screens; changes are pushed by wrapping one DocumentChange in a
 * QuerySnapshot and handing it to a listener's OnEvent, after which Phone.Type runs the queued
 * work and prints the screen again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ClinicalGuidelines.Controls;
using ClinicalGuidelines.Data;
using ClinicalGuidelines.Droid.Dependancies;
using ClinicalGuidelines.Models.FirebaseModels;
using Firebase.Firestore;
using Xamarin.Forms;
using Xunit;

namespace ClinicalGuidelines.Tests
{
    public class ContentTests
    {
        [Fact]
        public void HomeListsTheBaseConditionsAndOneOpensItsSubConditionsByHeader()
        {
            // "back" leaves the login page signed out; on HOME, [1] is the search bar and the base
            // conditions follow from [2].
            var screens = Phone.Start("back", "2");

            Assert.Contains("[2] Cardiology\n[3] Pulmonology\n", screens);
            // Heart Failure carries newstatusicon because Phone's static constructor sets its
            // CreatedDate to now, inside the fourteen days that IsNew allows.
            Assert.Equal("== Cardiology\nCARDIOLOGY\nHeart and blood vessel conditions\n# Conditions\n[1] Heart Failure (newstatusicon)\n[2] Atrial Fibrillation\n# Tools\n[3] Weight-Based Dosing\n[4] homeiconblue\n", Phone.Last(screens));

            // an object with an empty header first, changed in a database of this test's own
            Phone.Start("back");
            App.FirestoreDB = new FirestoreDB();
            Send(new FirestoreContentListener((FirestoreDB)App.FirestoreDB), DocumentChange.Type.Modified, "asthma",
                new Dictionary<string, Java.Lang.Object> { ["Name"] = "Pulmonology > Asthma", ["Title"] = "Asthma", ["GroupingHeader"] = "" });
            // "3" opens Pulmonology on the HOME screen left running; the empty GroupingHeader
            // prints as a group line of only "# " ahead of Asthma.
            Assert.Contains("Lung and airway conditions\n# \n[1] Asthma\n", Phone.Type("3"));
        }

        [Fact]
        public void TheLandingGridOpensASectionContentACalculatorAndMedia()
        {
            // Screens[n] is the screen after the n-th line: Cardiology, Heart Failure, then each
            // grid tile in turn with "back" between them.
            var screens = Phone.Start("back", "2", "1", "1", "back", "2", "back", "3", "back", "4").Split("\n== ");

            Assert.Contains("[1] (https://example.org/icons/stages.png) Stages of Heart Failure\n[2] (https://example.org/icons/treatment.png) Treatment of Heart Failure\n[3] (https://example.org/icons/calculator.png) Weight-Based Dosing\n[4] (https://example.org/icons/video.png) Heart Failure Video", screens[3]);
            Assert.StartsWith("Stages of Heart Failure\n# Stages\n[1] Stage C Heart Failure\n", screens[4]);
            Assert.StartsWith("Treatment - Treatment of Heart Failure\nTreatment\n", screens[6]);
            Assert.StartsWith("Weight-Based Dosing Dosing Calculator\nWeight\n", screens[8]);
            // The video opens outside the app, so its "> browser:" line is printed while the tenth
            // line is handled and ends screens[9], and screens[10] is still Heart Failure.
            Assert.EndsWith("> browser: https://example.org/videos/heart-failure", screens[9].TrimEnd());
            Assert.StartsWith("Heart Failure\n", screens[10]);

            App.FirestoreDB = new FirestoreDB();
            Send(new FirestoreContentListener((FirestoreDB)App.FirestoreDB), DocumentChange.Type.Modified, "heart-failure-stage-c",
                new Dictionary<string, Java.Lang.Object> { ["Name"] = "Cardiology > Heart Failure", ["Title"] = "Stage C Heart Failure", ["GroupingHeader"] = "" });
            // "1" on the Heart Failure page still showing opens Stages, now under the empty header
            // sent above.
            Assert.StartsWith("== Stages of Heart Failure\n# \n[1] Stage C Heart Failure\n", Phone.Last(Phone.Type("1")));

            // A SelectionGrid built outside any page must give its inner Grid one child for each
            // item of ItemsSource.
            var grid = new SelectionGrid();
            grid.SetValue(SelectionGrid.ItemsSourceProperty, new ObservableCollection<DisplayObject>(App.FirestoreDB.Content));
            Assert.Equal(App.FirestoreDB.Content.Count, ((Grid)((ScrollView)grid.Content).Content).Children.Count);
        }

        [Fact]
        public void AContentPageShowsItsMarkdownAndOpensALinkOutside()
        {
            // Opens the Treatment page of Heart Failure and taps its first link; the page is the
            // fifth piece after splitting on screen headers.
            var screens = Phone.Start("back", "2", "1", "2", "1");
            var page = screens.Split("\n== ")[4];

            // The markdown reaches a WebView, whose paragraphs print as text lines and whose links
            // become numbered targets.
            Assert.Contains("Treat the cause of the heart failure and relieve congestion.\nLimit salt and fluid intake.\n", page);
            Assert.Contains("Example Heart Society. Heart failure guideline. 2025. Read online\n[1] link: https://example.org/guides/heart-failure\n[2] link: https://example.org/references/heart-failure-guideline\n", page);
            // Opening a link prints a "> launcher:" line and leaves the same page on screen.
            Assert.Contains("> launcher: https://example.org/guides/heart-failure\n== Treatment - Treatment of Heart Failure\n", screens);
        }

        [Fact]
        public void SearchShowsMatchingContentGroupedAndOpensAResult()
        {
            // Typing into the search bar also presses search, so "1 heart" shows the results at
            // once and "1" opens the first.
            var screens = Phone.Start("back", "1 heart", "1");

            Assert.Contains("== Search - heart\n# Cardiology Atrial Fibrillation - Conditions\n[1] Atrial Fibrillation\n# Cardiology Heart Failure - Stages\n[2] Stage C Heart Failure\n# Cardiology Heart Failure - Treatment\n[3] Treatment of Heart Failure\n", screens);
            Assert.StartsWith("== Conditions - Atrial Fibrillation\nAn irregular and often rapid heart rhythm.", Phone.Last(screens));
            Assert.Contains("* No results were found for that search term.\n", Phone.Last(Phone.Start("back", "1 zzzz")));
            // "1 " types an empty term (the text after the space is ""), which stays on HOME.
            Assert.StartsWith("== HOME", Phone.Last(Phone.Start("back", "1 ")));
        }

        [Fact]
        public void SearchLooksInTitleBodyAndReferencesWhateverTheCase()
        {
            // Loads the app with no input lines before the helper is queried directly.
            Phone.Start();

            // By the test's name, title, body and references are all searched, and upper or lower
            // case makes no difference.
            Assert.Equal(new[] { "atrial-fibrillation" }, SearchQueryHelper.GetBasicResults("RHYTHM SOCIETY").Select(c => c.Id));
            Assert.Equal(new[] { "asthma" }, SearchQueryHelper.GetBasicResults("Inhaler").Select(c => c.Id));
            Assert.Equal(new[] { "heart-failure-stage-c" }, SearchQueryHelper.GetBasicResults("stage c").Select(c => c.Id));
        }

        [Fact]
        public void ChangesThatFirestoreSendsReachEachCollection()
        {
            Phone.Start();
            // Each collection is checked with its own listener and the field that holds its title;
            // bookmarks keep it in PageTitle.
            var db = (FirestoreDB)App.FirestoreDB;

            Check(new FirestoreSectionsListener(db), "Title", () => db.Sections.Select(x => (x.Id, x.Title)));
            Check(new FirestoreContentListener(db), "Title", () => db.Content.Select(x => (x.Id, x.Title)));
            Check(new FirestoreMediaReferencesListener(db), "Title", () => db.MediaReferences.Select(x => (x.Id, x.Title)));
            Check(new FirestoreCalculatorListener(db), "Title", () => db.Calculators.Select(x => (x.Id, x.Title)));
            Check(new FirestoreBookmarksListener(db), "PageTitle", () => db.Bookmarks.Select(x => (x.Id, x.PageTitle)));
        }

        [Fact]
        public void AnOpenContentPageShowsTheModifiedText()
        {
            // Opens Pulmonology, then Asthma, and leaves that page on screen for the change below.
            Phone.Start("back", "3", "1");

            Send(new FirestoreContentListener((FirestoreDB)App.FirestoreDB), DocumentChange.Type.Modified, "asthma",
                new Dictionary<string, Java.Lang.Object> { ["Name"] = "Pulmonology > Asthma", ["Title"] = "Asthma", ["Body"] = "Use the **new** inhaler." });

            // Type with no lines only runs the queued work and prints the screen again; the bold
            // markdown prints as plain "new".
            Assert.Contains("== Asthma\nUse the new inhaler.\n", Phone.Type());
        }

        [Fact]
        public void AnObjectIsFoundByItsIdInEveryCollection()
        {
            Phone.Start();

            // One id lookup must search sections, content, media references and calculators; an
            // unknown id gives null.
            Assert.Equal(ObjectType.Section, App.FirestoreDB.FindObjectByReferenceId("heart-failure").Type);
            Assert.Equal(ObjectType.Content, App.FirestoreDB.FindObjectByReferenceId("asthma").Type);
            Assert.Equal(ObjectType.MediaReference, App.FirestoreDB.FindObjectByReferenceId("heart-failure-video").Type);
            Assert.Equal(ObjectType.Calculator, App.FirestoreDB.FindObjectByReferenceId("weight-based-dosing").Type);
            Assert.Null(App.FirestoreDB.FindObjectByReferenceId("missing"));
        }

        [Fact]
        public void ObjectsCreatedInTheLastFourteenDaysAreNew()
        {
            // Thirteen days old counts as new and fifteen does not; the fourteen-day boundary
            // itself is not tested.
            Assert.True(new DisplayObject { CreatedDate = DateTime.Now.AddDays(-13) }.IsNew);
            Assert.False(new DisplayObject { CreatedDate = DateTime.Now.AddDays(-15) }.IsNew);
        }

        /// <summary>
        /// Added must insert "doc" somewhere, Modified must replace it at the same index, Removed
        /// must drop it, and Modified of an absent id must add it back; the last Removed cleans up
        /// so no other check or test sees "doc".
        /// </summary>
        private static void Check(IEventListener listener, string field, Func<IEnumerable<(string Id, string Title)>> items)
        {
            Send(listener, DocumentChange.Type.Added, "doc", Fields(field, "Added"));
            var index = items().ToList().IndexOf(("doc", "Added"));
            Assert.NotEqual(-1, index);

            Send(listener, DocumentChange.Type.Modified, "doc", Fields(field, "Modified"));
            Assert.Equal(index, items().ToList().IndexOf(("doc", "Modified")));

            Send(listener, DocumentChange.Type.Removed, "doc", Fields(field, "Modified"));
            Assert.DoesNotContain(items(), item => item.Id == "doc");

            Send(listener, DocumentChange.Type.Modified, "doc", Fields(field, "Modified"));
            Assert.Contains(("doc", "Modified"), items());
            Send(listener, DocumentChange.Type.Removed, "doc", Fields(field, "Modified"));
        }

        private static Dictionary<string, Java.Lang.Object> Fields(string field, string value)
        {
            // Name and Type are sent with the checked field so each listener has what it reads
            // besides the title.
            return new Dictionary<string, Java.Lang.Object> { ["Name"] = "Doc", ["Type"] = "Content", [field] = value };
        }

        private static void Send(IEventListener listener, DocumentChange.Type type, string id, Dictionary<string, Java.Lang.Object> fields)
        {
            // A null error argument makes this a successful snapshot carrying the single change.
            listener.OnEvent(new QuerySnapshot(new List<DocumentChange> { new DocumentChange(type, new DocumentSnapshot(id, fields)) }), null);
        }
    }
}

/*
 * Draws a bound collection of DisplayObject items as a three-column grid of tappable icon and
 * title tiles. Setting ItemsSource moves the change subscription from the old collection to the
 * new one. It then renders. Any later add, remove or replace in the collection rebuilds the whole
 * grid. Tapping a tile passes its item to NavigationHelper for navigation.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ClinicalGuidelines.Models.FirebaseModels;
using System.Collections.ObjectModel;
using ClinicalGuidelines.Data;

namespace ClinicalGuidelines.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectionGrid : ContentView
    {
        /// <summary>
        /// Bindable property backing ItemsSource.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(ObservableCollection<DisplayObject>), typeof(SelectionGrid), null, BindingMode.OneWay, null, ItemsSourceChanged);

        /// <summary>
        /// Backing field read by RenderGrid. It starts as an empty collection, so the grid has no
        /// tiles until a source is bound.
        /// </summary>
        private ObservableCollection<DisplayObject> itemsSource = new ObservableCollection<DisplayObject>();

        public ObservableCollection<DisplayObject> ItemsSource
        {
            get { return this.itemsSource; }
            set
            {
                this.itemsSource = value;
                OnPropertyChanged("ItemsSource");
            }
        }

        /// <summary>
        /// Builds a new Command on each read. Every tile gets its own instance, which receives the
        /// tapped DisplayObject as its parameter.
        /// </summary>
        public System.Windows.Input.ICommand SelectionClicked => new Command(async obj =>
        {
            await NavigationHelper.NavigateToDisplayObjectAsync((DisplayObject)obj);
        });

        public SelectionGrid()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Detaching the old collection stops its changes from redrawing this grid. A null new
        /// value leaves the existing tiles in place, because the render is skipped.
        /// </summary>
        private static void ItemsSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            SelectionGrid obj = (SelectionGrid)bindable;
            if (oldValue != null)
            {
                ((ObservableCollection<DisplayObject>)oldValue).CollectionChanged -= obj.ItemsSourceCollectionChanged;
            }
            obj.ItemsSource = (ObservableCollection<DisplayObject>)newValue;
            if (obj.ItemsSource != null)
            {
                obj.ItemsSource.CollectionChanged -= obj.ItemsSourceCollectionChanged;
                obj.ItemsSource.CollectionChanged += obj.ItemsSourceCollectionChanged;
                obj.RenderGrid();

            }
        }

        /// <summary>
        /// Any change to the collection redraws every tile rather than patching the grid.
        /// </summary>
        private void ItemsSourceCollectionChanged(object sender, System.EventArgs e)
        {
            RenderGrid();
        }

        /// <summary>
        /// Clears the children, rows and columns first, so repeated calls never stack tiles. It
        /// then lays the items out left to right, three to a row.
        /// </summary>
        private void RenderGrid()
        {
            displayGrid.Children.Clear();
            displayGrid.RowDefinitions.Clear();

            displayGrid.ColumnDefinitions.Clear();
            displayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            displayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            displayGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            // The starting row exists even for an empty collection. Each later row is added after
            // its predecessor fills.
            displayGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            int column = 0;
            int row = 0;

            foreach (DisplayObject item in this.ItemsSource)
            {
                Frame frame = new Frame
                {
                    BackgroundColor = Color.Transparent,
                    BorderColor = Color.Black
                };

                Grid itemGrid = new Grid();

                // A 0.5-star row over a 1-star row gives the image one third of the tile's height
                // and the title two thirds.
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(0.5, GridUnitType.Star) });
                itemGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                Image image = new Image { Source = item.IconURL, Aspect = Aspect.AspectFit };
                Label label = new Label { Text = item.Title, HorizontalTextAlignment = TextAlignment.Center };
                // A dynamic resource keeps the title colour in step if the AlternateTextColor
                // resource changes later.
                label.SetDynamicResource(Label.TextColorProperty, "AlternateTextColor");

                itemGrid.Children.Add(image, 0, 0);
                itemGrid.Children.Add(label, 0, 1);

                frame.Content = itemGrid;

                frame.GestureRecognizers.Add(new TapGestureRecognizer { Command = this.SelectionClicked, CommandParameter = item });

                displayGrid.Children.Add(frame, column, row);

                // With four items, items 0 to 2 fill row 0, item 3 goes to row 1, column 0, and
                // there are two row definitions.
                if (column == 2)
                {
                    column = 0;
                    row++;
                    displayGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                }
                else
                {
                    column++;
                }
            }
        }

    }
}

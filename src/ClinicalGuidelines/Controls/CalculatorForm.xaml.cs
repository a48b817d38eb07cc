/*
 * Builds a dosage calculator form from a bound CalculatorDefinition, collects the user's numbers
 * and unit choices, and shows the recommendations whose formulas hold as an HTML page. When the
 * bindable Definition changes, DefinitionSourceChanged stores it and RenderForm adds one grid row
 * per input, with an Entry and a unit picker both tagged with the input's label. CalculateAndView
 * walks the grid with Iterate, which merges each row's value and unit into formInputValues under
 * that label and flags unparsable entries. Only if nothing was flagged does Calculate build the
 * results HTML and swap the form for the results view. BackToCalculator swaps back, and the
 * collected values persist between rounds.
 */
using ClinicalGuidelines.Models;
using Xamarin.Forms;
using System;
using ClinicalGuidelines.Models.FirebaseModels;
using System.Collections.Generic;
using System.Linq;
using CommonMark;

namespace ClinicalGuidelines.Controls
{
    public partial class CalculatorForm : ContentView
    {
        /// <summary>
        /// RenderForm runs only when this bindable property's value changes, for example through a
        /// binding. Assigning the Definition CLR property directly only stores the field and raises
        /// change notification, so it builds no rows.
        /// </summary>
        public static readonly BindableProperty DefinitionProperty =
            BindableProperty.Create(
                nameof(Definition),
                typeof(CalculatorDefinition),
                typeof(CalculatorForm),
                defaultValue: null, 
                defaultBindingMode: BindingMode.OneWay,
                propertyChanged: DefinitionSourceChanged
            );

        /// <summary>
        /// Holds one item per input label, carrying both the number typed in and the unit picked
        /// for that input. Items are updated in place and never removed, so they outlive each
        /// calculation.
        /// </summary>
        private List<FormInputValues> formInputValues { get; set; }

        private CalculatorDefinition _definition { get; set; }
        private HtmlWebViewSource _source { get; set; }
        private bool _showError { get; set; }

        public CalculatorDefinition Definition
        {
            get { return _definition; }
            set
            {
                _definition = value;
                OnPropertyChanged(nameof(Definition));
            }
        }

        public HtmlWebViewSource Source
        {
            get { return _source; }
            set
            {
                _source = value;
                OnPropertyChanged(nameof(Source));
            }
        }

        public bool ShowError
        {
            get { return _showError; }
            set
            {
                _showError = value;
                OnPropertyChanged(nameof(ShowError));
            }
        }

        /// <summary>
        /// The control starts in input mode, with the form grid and the forward button visible and
        /// the results hidden.
        /// </summary>
        public CalculatorForm()
        {
            InitializeComponent();

            calcGrid.IsVisible = true;
            btnNext.IsVisible = true;
            resultsGrid.IsVisible = false;
            btnPrevious.IsVisible = false;

            formInputValues = new List<FormInputValues>();
        }

        void CalculateAndView(System.Object sender, System.EventArgs e)
        {
            // Iterate can only set ShowError to true. Without this reset, one earlier failure
            // would block every later calculation.
            this.ShowError = false;

            Iterate(calcGrid.Children);

            if (!this.ShowError)
            {
                Calculate();

                calcGrid.IsVisible = false;
                btnNext.IsVisible = false;
                resultsGrid.IsVisible = true;
                btnPrevious.IsVisible = true;
            }
        }

        void BackToCalculator(System.Object sender, System.EventArgs e)
        {
            calcGrid.IsVisible = true;
            btnNext.IsVisible = true;
            resultsGrid.IsVisible = false;
            btnPrevious.IsVisible = false;
        }

        private static void DefinitionSourceChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (CalculatorForm)bindable;
            view.Definition = (CalculatorDefinition)newValue;
            view.RenderForm();
        }

        /// <summary>
        /// Rows are added at column 0 with rowId counting from zero. Both controls in a row get the
        /// input's label as ClassId, so Iterate can pair the value with its unit.
        /// </summary>
        private void RenderForm()
        {
            int rowId = 0;

            Thickness thickness = new Thickness(10, 5);

            Color lineColor = Color.FromHex("#707070");

            foreach (CalculatorInput calcInput in this.Definition.Input)
            {
                //Create row with vertical layout
                this.calcGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                var verticalStack = new StackLayout();
                verticalStack.Children.Add(new Label { Text = calcInput.Label, Margin = thickness });
                verticalStack.Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = lineColor }); //Line

                //Create horizontal layout
                var horizontalStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Padding = thickness
                };
                horizontalStack.Children.Add(new Entry
                {
                    ClassId = calcInput.Label,
                    WidthRequest = 100,
                    Keyboard = Keyboard.Numeric,
                    ReturnType = ReturnType.Done
                });

                // SelectedIndex 0 preselects the first unit type, so a unit is recorded even when
                // the user never opens the picker.
                horizontalStack.Children.Add(new BorderlessPicker
                {
                    ClassId = calcInput.Label,
                    ItemsSource = calcInput.UnitTypes,
                    ItemDisplayBinding = new Binding("Label"),
                    TextColor = Color.Blue,
                    SelectedIndex = 0
                });

                verticalStack.Children.Add(horizontalStack);
                verticalStack.Children.Add(new BoxView { HeightRequest = 1, BackgroundColor = lineColor }); //Line            

                calcGrid.Children.Add(verticalStack, 0, rowId);

                rowId++;
            }
        }

        /// <summary>
        /// Recurses into nested StackLayouts to reach the controls. The checks use exact type
        /// equality, so subclasses of StackLayout or Entry are skipped, while BorderlessPicker is
        /// matched by its own type.
        /// </summary>
        private void Iterate(IList<View> elements)
        {
            foreach (var view in elements)
            {
                if (view.GetType() == typeof(StackLayout))
                {
                    StackLayout stack = (StackLayout)view;
                    Iterate(stack.Children);
                }

                if (view.GetType() == typeof(Entry))
                {
                    Entry entryBox = (Entry)view;

                    Console.WriteLine("###### Element Value: " + entryBox.ClassId + " = " + entryBox.Text);

                    // Parsing uses the current culture. An empty or non-numeric entry fails, for
                    // example "12,5" where the decimal separator is a dot.
                    if (Double.TryParse(entryBox.Text, out double value))
                    {
                        // Find-or-create by label lets the Entry and the picker of the same row
                        // fill Value and Type of a single item, whichever is visited first.
                        FormInputValues formInputItem = this.formInputValues.FirstOrDefault(x => x.Question == entryBox.ClassId);

                        if (formInputItem == null)
                        {
                            this.formInputValues.Add(new FormInputValues() { Question = entryBox.ClassId, Value = value });
                        }
                        else
                        {
                            formInputItem.Value = value;
                        }

                        view.BackgroundColor = Color.Default;
                    }
                    else
                    {
                        // The loop carries on after a failure, so every bad entry is highlighted
                        // in one pass and fixed entries get their default background back.
                        this.ShowError = true;
                        view.BackgroundColor = Color.FromHex("#FFCCCC");
                    }
                }

                if (view.GetType() == typeof(BorderlessPicker))
                {
                    BorderlessPicker dropSelector = (BorderlessPicker)view;

                    Console.WriteLine(string.Format("#### Drop Value {0}", dropSelector.SelectedItem));

                    FormInputValues dropInputItem = this.formInputValues.FirstOrDefault(x => x.Question == dropSelector.ClassId);

                    // ItemsSource is the input's UnitTypes, so the selected item is cast back to
                    // CalculatorInputType to read its Type.
                    var unitType = (CalculatorInputType)dropSelector.SelectedItem;

                    if (dropInputItem == null)
                    {
                        this.formInputValues.Add(new FormInputValues() { Question = dropSelector.ClassId, Type = unitType.Type });
                    }
                    else
                    {
                        dropInputItem.Type = unitType.Type;
                    }
                }
            }
        }

        private void Calculate()
        {
            string htmlText = @"
                    <html>
                    <head>
                        <meta name='viewport' content='width=device-width, initial-scale=1.0, maximum-scale=1.0, user-scalable=no' />
                        <style>
                            * { font-family : verdana, sans-serif; color: #000; background-color:#FFF; }
                            body { margin: 0 1em; padding:1em 0; word-break: break-word; }
                            a { color: blue; }
                            .references { margin: 2em 0; }
                        </style>
                    </head>
                    <body>
                ";

            // Each administration instruction of each dosage entry is tested on its own, and
            // matches are appended in definition order.
            foreach (CalculatorDosageInformation dose in this.Definition.DosageInformation)
            {
                foreach (AdministrationInstruction instructions in dose.AdministrationInstructions)
                {
                    var strFormula = instructions.Formula;
                    // The formula is plain text with placeholders. "Amount" is replaced first,
                    // then each input label is replaced by that input's value. For example,
                    // "Weight > Amount" with Amount 10 and Weight 20 becomes "20 > 10".
                    strFormula = strFormula.Replace("Amount", instructions.Amount.ToString());

                    foreach (FormInputValues answer in this.formInputValues)
                    {
                        var convAnswer = answer.Value;

                        // A value is converted only when its chosen unit differs from the unit the
                        // instruction expects, so a formula always sees numbers in its own unit.
                        if (answer.Type != instructions.UnitType)
                        {
                            convAnswer = UnitConverter.ConvertWeight(answer.Type, instructions.UnitType, answer.Value);
                        }

                        strFormula = strFormula.Replace(answer.Question, convAnswer.ToString());
                    }

                    // The fully substituted string is evaluated as an expression by Z.Expressions,
                    // which must yield a bool.
                    bool boolValue = Z.Expressions.Eval.Execute<bool>(strFormula);

                    if (boolValue)
                    {
                        // The recommendation is Markdown, and CommonMark turns it into HTML that
                        // is appended inside the body.
                        htmlText += CommonMarkConverter.Convert(instructions.Recommendation);
                    }
                }
            }

            // The closing tags are added only here. Setting Source raises change notification, so
            // a view bound to it shows the new page.
            this.Source = new HtmlWebViewSource
            {
                Html = htmlText + "</body></html>"
            };
        }
    }
}

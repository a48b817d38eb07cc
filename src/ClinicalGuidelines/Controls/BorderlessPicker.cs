/*
 * Declares a Picker subclass whose constructor adds no behaviour.
 */
using Xamarin.Forms;

namespace ClinicalGuidelines.Controls
{
    public class BorderlessPicker : Picker
    {
           

        public BorderlessPicker()
        {
           
        }
    }
}

/*
 * Holds one form question with its numeric value and type label.
 */
using System;

namespace ClinicalGuidelines.Controls
{
    public class FormInputValues
    {
        public string Question { set; get;}
        public double Value { set; get;}
        public string Type { set; get; }
    }
}

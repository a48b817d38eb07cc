/*
 * Content models for the guideline data: DisplayObject holds the fields every item shares, and
 * Section, Content, MediaReference and Calculator extend it. A Section lists other objects by id,
 * and the calculator classes nest from inputs with selectable units down to dosage entries with
 * administration instructions.
 */
using ClinicalGuidelines.Interfaces;
using System;
using System.Collections.Generic;

namespace ClinicalGuidelines.Models.FirebaseModels
{
    public class DisplayObject
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public string Title { get; set; }

        public string IconURL { get; set; }

        public string GroupingHeader { get; set; }

        public DateTime CreatedDate { get; set; }

        /// <summary>
        /// True when CreatedDate falls within the last 14 days of local time, so an item created 10
        /// days ago is new and one created 15 days ago is not.
        /// </summary>
        public bool IsNew
        {
            get => CreatedDate.CompareTo(DateTime.Now.AddDays(-14)) >= 0;
        }

        /// <summary>
        /// The subcondition list uses this to choose between opening a section and general object
        /// navigation.
        /// </summary>
        public ObjectType Type { get; set; }
    }

    public class Section: DisplayObject
    {
        public string SubTitle { get; set; }

        /// <summary>
        /// Ids of child objects in display order; consecutive entries that share a GroupingHeader
        /// are shown under one heading.
        /// </summary>
        public List<string> ObjectReferences { get; set; }
    }

    public class Content: DisplayObject
    {
        public string Body { get; set; }

        public string References { get; set; }
    }

    public class MediaReference : DisplayObject
    {
        public string MediaURL { get; set; }
    }

    public class Calculator : DisplayObject
    {
        public CalculatorDefinition Definition { get; set; }
    }

    public class CalculatorDefinition
    {
        public List<CalculatorInput> Input { get; set; }

        public List<CalculatorDosageInformation> DosageInformation { get; set; }
    }

    public class CalculatorInput
    {
        public string Label { get; set; }

        public string Type { get; set; }

        public List<CalculatorInputType> UnitTypes { get; set; }
    }

    public class CalculatorInputType
    {
        public string Label { get; set; }

        public string Type { get; set; }
    }

    public class CalculatorDosageInformation
    {
        public string FormatName { get; set; }

        public string Dosage { get; set; }

        public double Weight { get; set; }

        public double Volume { get; set; }

        public List<AdministrationInstruction> AdministrationInstructions { get; set; }
    }

    public class AdministrationInstruction
    {
        public string UnitType { get; set; }

        public double Amount { get; set; }

        public string Formula { get; set; }

        public string Recommendation { get; set; }
    }
}

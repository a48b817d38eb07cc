/*
 * Drives the weight-based dosing calculator through the text screen, and checks
 * UnitConverter.ConvertWeight on its own.
 */
using ClinicalGuidelines.Models;
using Xunit;

namespace ClinicalGuidelines.Tests
{
    public class CalculatorTests
    {
        [Fact]
        public void TheCalculatorRefusesAnEmptyEntryThenRecommendsByTheConvertedWeight()
        {
            // Lines: leave the login page, open Cardiology and the calculator, press Next with an
            // empty entry, then 25 kg and Next, back to the weight, 22 with Pounds and Next, back,
            // "-" and Next; screens[n] follows the n-th line.
            var screens = Phone.Start("back", "2", "3", "3", "1 25", "3", "1", "1 22", "2 Pounds", "3", "1", "1 -", "3").Split("\n== ");

            Assert.StartsWith("Weight-Based Dosing Dosing Calculator\nWeight\n[1] entry: \n[2] picker: Kilograms (Kilograms|Pounds)\n[3] Next (backarrow)\n", screens[3]);
            // A marked entry prints "(!)", which the text screen adds when the entry's background
            // color is not the default.
            Assert.Contains("[1] entry:  (!)\n[2] picker: Kilograms (Kilograms|Pounds)\n[3] Next (backarrow)\n", screens[4]);
            Assert.Contains("Give 500 mg", screens[6]);
            Assert.DoesNotContain("Give 250 mg", screens[6]);
            Assert.Contains("[1] entry: 25\n[2] picker: Kilograms (Kilograms|Pounds)\n", screens[7]);
            Assert.Contains("Give 250 mg", screens[10]);
            Assert.DoesNotContain("Give 500 mg", screens[10]);
            Assert.Contains("[1] entry: - (!)\n", screens[13]);
        }

        [Fact]
        public void WeightsConvertToAndFromKilograms()
        {
            // The last argument rounds both sides to 3 decimals: 22 lb is about 9.979 kg, hence
            // the smaller dose above, and 0.01 kg is 10000 mg.
            Assert.Equal(9.979, UnitConverter.ConvertWeight("Pounds", "Kilograms", 22), 3);
            Assert.Equal(2.5, UnitConverter.ConvertWeight("Grams", "Kilograms", 2500), 3);
            Assert.Equal(22.046, UnitConverter.ConvertWeight("Kilograms", "Pounds", 10), 3);
            Assert.Equal(10000, UnitConverter.ConvertWeight("Kilograms", "Milligrams", 0.01), 3);
        }
    }
}

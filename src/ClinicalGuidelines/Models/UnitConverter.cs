/*
 * Converts a weight between named units by first turning it into kilograms and then converting out
 * to the target unit. Unit names are matched case-insensitively through ToLower, and each factor
 * is applied as a divide going in and a multiply coming out.
 */
using System;

namespace ClinicalGuidelines.Models
{
    public static class UnitConverter
    {
        public static double ConvertWeight(string initialType, string desiredType, double value)
        {
            // An unrecognized source unit matches no branch, so kgVal stays 0 and the result is 0
            // in any target unit.
            double kgVal = 0.0;

            if(initialType.ToLower() == "pounds")
            {
                // For example, 11 pounds becomes 11 / 2.2046 ≈ 4.99 kg, which in grams is about
                // 4989.6.
                kgVal = value / 2.2046;
            }
            else if (initialType.ToLower() == "ounces")
            {
                kgVal = value / 35.274;
            }
            else if (initialType.ToLower() == "stones")
            {
                kgVal = value / 0.15747;
            }
            else if (initialType.ToLower() == "grams")
            {
                kgVal = value / 1000;
            }
            else if (initialType.ToLower() == "milligrams")
            {
                kgVal = value / 1000000;
            }
            else if (initialType.ToLower() == "kilograms")
            {
                kgVal = value;
            }

            return GetConvertedValue(desiredType, kgVal);
        }

        static double GetConvertedValue(string desiredType, double kgVal)
        {
            if (desiredType.ToLower() == "pounds")
            {
                return KgToPounds(kgVal);
            }
            else if (desiredType.ToLower() == "ounces")
            {
                return KgToOunces(kgVal);
            }
            else if (desiredType.ToLower() == "stones")
            {
                return KgToStones(kgVal);
            }
            else if (desiredType.ToLower() == "grams")
            {
                return KgToGrams(kgVal);
            }
            else if (desiredType.ToLower() == "kilograms")
            {
                return kgVal;
            }
            else//Milligrams
            {
                // Any target name not matched above, not only milligrams, lands here.
                return KgToMilligrams(kgVal);
            }
        }

        static double KgToPounds(double val)
        {
            return val * 2.2046;
        }

        static double KgToOunces(double val)
        {
            return val * 35.274;
        }

        static double KgToStones(double val)
        {
            // The factor is stones per kilogram, so 63.5 kg gives about 10 stones.
            return val * 0.15747;
        }

        static double KgToGrams(double val)
        {
            return val * 1000;
        }

        static double KgToMilligrams(double val)
        {
            return val * 1000000;
        }
    }
}

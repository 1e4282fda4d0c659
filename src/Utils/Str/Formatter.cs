/*
 * Reformats numeric text written with a comma decimal separator into a display form with a dot
 * decimal separator, space grouping and three decimals; both cultures start from fi-FI.
 */
using System;

namespace Utils.Str {
    public class Formatter {
       /// <summary>
       /// Returns true and replaces the string only when it parses, so "1234,5" becomes "1
       /// 234.500"; non-numeric text returns false and is left unchanged.
       /// </summary>
       public static bool FormatDecimalNum(ref string filledValue) {
            try {
                double originalValue;
                System.Globalization.CultureInfo displayCulture = GetCultureInfoToUse();
                System.Globalization.CultureInfo dataBaseCulture = GetDataBaseCulture();
                originalValue = Convert.ToDouble(filledValue, dataBaseCulture);
                filledValue = String.Format(displayCulture, "{0:N3}", originalValue);
                return true;
            }
            catch (FormatException) {
                return false;
            } catch (OverflowException) {
                // On overflow the string is replaced with the text of Double.MaxValue, yet false
                // is returned.
                filledValue = Convert.ToString(Double.MaxValue);
                return false;
            }
        }

        public static System.Globalization.CultureInfo GetCultureInfoToUse() {
            // A new CultureInfo is built on each call, so these changes never reach other code.
            System.Globalization.CultureInfo myCI = new System.Globalization.CultureInfo("fi-FI");
            myCI.NumberFormat.CurrencyDecimalDigits = 3;
            myCI.NumberFormat.NumberDecimalDigits = 3;
            myCI.NumberFormat.NumberGroupSeparator = " ";
            myCI.NumberFormat.NumberDecimalSeparator = ".";
            return myCI;
        }

        public static System.Globalization.CultureInfo GetDataBaseCulture() {
            System.Globalization.CultureInfo myCI = new System.Globalization.CultureInfo("fi-FI");
            myCI.NumberFormat.CurrencyDecimalDigits = 3;
            myCI.NumberFormat.NumberDecimalDigits = 3;
            myCI.NumberFormat.NumberGroupSeparator = " ";
            myCI.NumberFormat.NumberDecimalSeparator = ",";
            return myCI;
        }
    }
}

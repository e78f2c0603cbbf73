using System;
using System.Globalization;

namespace AiAircraftTweaker
{
    /// <summary> Configproperty class : read, alter and store configuration values of generic values, signle line only</summary>
    public class ConfigProperty
    {
        public string key;
        public int lineNumber; // The line number where this property were found
        private double dValue;
        private bool dValueSet = false;
        private string sValue;
        public CultureInfo culture;

        /// <summary>
        /// Splits on '='. key is the lower-cased, trimmed text before the first '='; the value is
        /// the trimmed text up to any second '='. A line with no '=' keeps the whole line as key
        /// and a null value.
        /// </summary>
        public ConfigProperty(int lineNumber, string line)
        {
            this.culture = new CultureInfo("en-US");
            this.lineNumber = lineNumber;
            string[] parts = line.Split('=');

            if (parts.Length > 1)
            {
                this.key = parts[0].ToLower().Trim();
                this.sValue = parts[1].Trim();
                this.dValueSet = false;
            }
            else
            {
                this.key = line;
            }
        }

        public double DoubleValue
        {
            get
            {
                if (!dValueSet)
                {
                    try
                    {
                        // Parsed with en-US format, so the decimal separator is '.' whatever the
                        // machine's culture. A failed parse leaves dValue unchanged and unmarked,
                        // so StringValue still gives the text.
                        this.dValue = double.Parse(sValue.Trim(), culture.NumberFormat);
                        dValueSet = true;
                    }
                    catch
                    {
                    }
                }
                return this.dValue;
            }
            set
            {
                this.dValue = value;
                this.dValueSet = true;
            }
        }

        public string StringValue
        {
            get
            {
                if (!dValueSet)
                {
                    try
                    {
                        this.dValue = double.Parse(sValue.Trim(), culture.NumberFormat);
                        dValueSet = true;
                    }
                    catch
                    {
                    }
                }
                if (!dValueSet)
                {
                    return this.sValue;
                }
                // Numeric values come back with three decimals, e.g. "0.5" gives "0.500" and
                // "1.23456" gives "1.235".
                return Math.Round(this.dValue, 3).ToString("F3", culture);
            }
        }
    }
}

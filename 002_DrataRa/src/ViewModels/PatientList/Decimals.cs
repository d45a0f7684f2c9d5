/*
 * Holds an average, a minimum and a maximum as a three-decimal tuple together with a display kind,
 * and turns them into localized text chosen by that kind. TryParse builds an instance from any
 * bound value and a converter parameter, falling back to an all-zero one. ToString then picks a
 * format per kind and shows the null-value text when nothing is set.
 */
using System;
using DrataRa.Views.Converters;

namespace DrataRa.ViewModels.PatientList {
    public class Decimals : Tuple<decimal, decimal, decimal> {
        /// <summary>
        /// Unset means the three items sum to zero, which is what the constructor produces when all
        /// values are passed as null.
        /// </summary>
        public bool IsNotSetted => this.Item1 + this.Item2 + this.Item3 == 0;

        private DecimalToTextType _type;

        /// <summary>
        /// Nulls become 0, so an instance built with only an average has min and max of 0.
        /// </summary>
        public Decimals(DecimalToTextType decimalToTextType, decimal? average, decimal? min = null, decimal? max = null) : base(average ?? 0, min ?? 0, max ?? 0) {
            this._type = decimalToTextType;
        }

        public static bool TryParse(object obj, object parameter, out Decimals decimals) {
            // The parameter's text is parsed as a kind name; a null or unknown parameter yields
            // None.
            var type = Enum.TryParse(parameter?.ToString(), out DecimalToTextType decimalType) ? decimalType : DecimalToTextType.None;
            // A Decimals value keeps its own kind and the parameter is ignored; anything else
            // becomes an all-zero instance of the parsed kind.
            decimals = obj == null || obj is not Decimals ? new Decimals(type, null, null, null) : obj as Decimals;
            return !decimals!.IsNotSetted;
        }

        public override string ToString() {
            // Example: Fev1 with 3.2 and 85 gives "3.2 (85" plus the percentage text and ")".
            // Fev1Decrease rounds to one decimal with Math.Round's default to-even rule, so 12.25
            // shows 12.2. Kinds not listed fall back to the tuple's own "(a, b, c)" text.
            return this._type switch {
                DecimalToTextType.None => ConvertersResource.NullNumericValue,
                DecimalToTextType.SpO2 => this.IsNotSetted ? ConvertersResource.NullNumericValue : $"{ConvertersResource.DecimalsAverage} {this.Item1}{ConvertersResource.PercentageText} ({ConvertersResource.DecimalsMin} {this.Item2}{ConvertersResource.PercentageText} - {ConvertersResource.DecimalsMax} {this.Item3}{ConvertersResource.PercentageText})",
                DecimalToTextType.Pulsation => this.IsNotSetted ? ConvertersResource.NullNumericValue : $"{this.Item1} {ConvertersResource.Bpm} ({ConvertersResource.DecimalsMin} {this.Item2} - {ConvertersResource.DecimalsMax} {this.Item3})",
                DecimalToTextType.Fev1 => this.IsNotSetted ? ConvertersResource.NullNumericValue : $"{this.Item1} ({this.Item2}{ConvertersResource.PercentageText})",
                DecimalToTextType.Fvc => this.IsNotSetted ? ConvertersResource.NullNumericValue : $"{this.Item1} ({this.Item2}{ConvertersResource.PercentageText})",
                DecimalToTextType.Temperature => this.IsNotSetted ? ConvertersResource.NullNumericValue : $"{this.Item1}°C ({this.Item2}°F)",
                DecimalToTextType.BTPS => this.IsNotSetted ? ConvertersResource.NullNumericValue : $"{this.Item1}",
                DecimalToTextType.Fev1Decrease => this.IsNotSetted ? ConvertersResource.NullNumericValue : $"{Math.Round(this.Item1, 1)}",
                DecimalToTextType.LungAge => this.IsNotSetted ? ConvertersResource.NullNumericValue : $"{this.Item1}",
                _ => base.ToString()
            };
        }
    }
}

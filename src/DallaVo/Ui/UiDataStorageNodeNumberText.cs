/*
 * Shows a number as text. SetNumber rounds the value into number according to valueRoundingOption.
 * AssignedText formats it as a short value, with stringFormat under Locale.CultureInfo, or with
 * the default ToString. FormatText always discards the original text for that result, and Assigned
 * is always true.
 */
using System;
using DataModuleExtensions = DallaVo.DataManagement.DataStorage.DataModuleExtensions;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeNumberText : UiDataStorageNodeRawText
	{
		public enum ValueRoundingOption
		{
			None,
			FloorToInt,
			CeilingToInt,
			Round,
			RoundToNearest10
		}

		public ValueRoundingOption valueRoundingOption = ValueRoundingOption.FloorToInt;
		public string stringFormat;
		public double number;
		public bool displayShortText;

		public void SetNumber(double value)
		{
			switch(valueRoundingOption)
			{
				case ValueRoundingOption.CeilingToInt:
					// These casts to long drop any fraction left after rounding, and number then
					// holds a whole value.
					number = (long)Math.Ceiling(value);
					break;
				case ValueRoundingOption.FloorToInt:
					number = (long)Math.Floor(value);
					break;
				case ValueRoundingOption.Round:
					// Halves round upward: 2.5 gives 3 and -2.5 gives -2.
					number = (long)Math.Floor(value + 0.5);
					break;
				case ValueRoundingOption.RoundToNearest10:
					// For example, 1234 gives floor(123.4 + 0.5) × 10 = 1230, and 1235 gives 1240.
					number = ((long)Math.Floor(value / 10 + 0.5)) * 10;
					break;
				case ValueRoundingOption.None:
					number = value;
					break;
				default:
					throw new System.InvalidOperationException("Unsupported rounding option: " + valueRoundingOption);
			}
		}

		public override bool Assigned { get { return true; } }

		public override string AssignedText
		{
			get
			{
				string numberText;

				if (displayShortText)
				{
					numberText = Manager.ShortValue(number);
				}
				else
				{
					// With no format string, ToString uses the current thread culture rather than
					// Locale.CultureInfo.
					numberText = string.IsNullOrEmpty(stringFormat) ?
						number.ToString() : number.ToString(stringFormat, Locale.CultureInfo);
				}

				return numberText;
			}
		}

		protected override string FormatText(string originalText)
		{
			return base.FormatText(AssignedText);
		}
	}
}

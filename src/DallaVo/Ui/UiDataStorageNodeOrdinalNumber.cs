/*
 * Shows number as an English ordinal after truncating it to int, for example 1st, 22nd, 113th.
 */
namespace DallaVo.Ui
{
	public class UiDataStorageNodeOrdinalNumber : UiDataStorageNodeNumberText
	{
		private static string ToOrdinalString(int number)
		{
			if (number > 0)
			{
				int mod100 = number % 100;

				// Checking the last two digits first makes 11, 12, 13, 111 and similar numbers
				// take "th" instead of st, nd or rd.
				if (mod100 == 11 || mod100 == 12 || mod100 == 13)
				{
					return number + "th";
				}

				switch (number % 10)
				{
					case 1:
					{
						return number + "st";
					}
                    case 2:
					{
						return number + "nd";
					}
					case 3:
					{
						return number + "rd";
					}
					default:
					{
						return number + "th";
					}
				}
			}

			// Zero and negative numbers are shown without a suffix.
			return number.ToString();
		}

		public override string AssignedText
		{
			get { return ToOrdinalString((int)number); }
		}
	}
}

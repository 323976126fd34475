/*
 * Replaces the node's text with a formatted date built from a seconds count. In relative mode the
 * seconds are added to the current local time; otherwise they count from 1970-01-01. For example,
 * a non-relative time of 86400 gives 1970-01-02 00:00:00. An empty format uses the culture's
 * default pattern. If neither value is assigned, the original text passes through unchanged.
 */
using System;

namespace DallaVo.Ui
{
	public class UiDataStorageNodeDateTime : UiDataStorageNodeRawText
	{
		public IntegerValue time;
		public BooleanValue relativeLocalTime;
		[UnityEngine.SerializeField] private string format;

		bool TryGetDateTimeText(out string dateTimeText)
		{
			bool relative = relativeLocalTime.Assigned && relativeLocalTime.Value;

			if(time.Assigned || relative)
			{
				DateTime offset;
				DateTime dateTime;

				if(relative)
				{
					offset = DateTime.Now;
					// Relative mode with no time assigned shows the current moment.
					dateTime = offset.AddSeconds(time.Assigned ? time.Value : 0);
				}
				else
				{
					offset = new DateTime(1970, 1, 1);
					dateTime = offset.AddSeconds(time.Value);
				}
				
				if (string.IsNullOrEmpty(format))
				{
					dateTimeText = dateTime.ToString(Locale.CultureInfo);
				}
				else
				{
					dateTimeText = dateTime.ToString(format, Locale.CultureInfo);
				}

				return true;
			}

			// The DateTime is given as seconds to create the date from the Unix epoch
			dateTimeText = null;
			return false;
		}

		protected override string FormatText(string originalText)
		{
			string newText;

			if (!TryGetDateTimeText(out newText))
				newText = originalText;

			return base.FormatText(newText);
		}
	}
}

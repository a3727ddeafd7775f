using System;
using System.Data.SqlTypes;
using System.Globalization;

namespace Shared
{
	/// <summary>
	/// Reads and writes the dates and times that users type, in US form (e.g. 11/25/2003 15:20).
	/// </summary>
	public class DateTimeTools
	{
		/// <summary>
		/// The date typed, or DBNull.Value when the text is empty or is no date.
		/// </summary>
		public static object parseDateTime(string text)
		{
			DateTime value;
			if (DateTime.TryParse(text, CultureInfo.GetCultureInfo("en-US"), DateTimeStyles.None, out value))
			{
				return value;
			}
			return DBNull.Value;
		}

		public static string formatDate(SqlDateTime value, string pattern)
		{
			return value.Value.ToString(pattern, CultureInfo.InvariantCulture);
		}
	}
}

using System;
using System.Data.SqlTypes;

namespace Shared
{
	/// <summary>
	/// Reads request, session and view-state values, which may be missing, with a default.
	/// </summary>
	public class Converter
	{
		public static string toString(object value)
		{
			return value == null ? "" : value.ToString();
		}

		public static int intValue(object value, int defaultValue)
		{
			int result;
			if (value != null && int.TryParse(value.ToString(), out result))
			{
				return result;
			}
			return defaultValue;
		}

		/// <summary>
		/// Takes a bool, "true"/"false" or "1"/"0".
		/// </summary>
		public static bool toBool(object value, bool defaultValue)
		{
			if (value is bool)
			{
				return (bool)value;
			}
			string text = toString(value).Trim();
			if (text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			if (text == "0" || text.Equals("false", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return defaultValue;
		}

		/// <summary>
		/// Null or DBNull gives SqlDateTime.Null.
		/// </summary>
		public static SqlDateTime toSqlDateTime(object value)
		{
			if (value == null || value == DBNull.Value)
			{
				return SqlDateTime.Null;
			}
			if (value is SqlDateTime)
			{
				return (SqlDateTime)value;
			}
			return new SqlDateTime(Convert.ToDateTime(value));
		}
	}

	public class MathTools
	{
		public static int ceiling(decimal value)
		{
			return (int)Math.Ceiling(value);
		}

		/// <summary>
		/// The digits in reverse order: 123 gives 321.
		/// </summary>
		public static int reverseInt(int value)
		{
			int reversed = 0;
			for (; value != 0; value /= 10)
			{
				reversed = reversed * 10 + value % 10;
			}
			return reversed;
		}
	}
}

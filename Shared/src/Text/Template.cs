using Shared.DataStructures;

namespace Shared.Text
{
	/// <summary>
	/// Binds "{name}" tokens of a text to named values.
	/// </summary>
	public class Template
	{
		public static string bind(string format, params NamedParameter[] namedParameters)
		{
			string returned = format;
			foreach (NamedParameter namedParameter in namedParameters)
			{
				returned = returned.Replace(namedParameter.getToken(), namedParameter.parameterValue);
			}
			return returned;
		}

		/// <summary>
		/// The first token of the text, delimiters included, or null when none is left.
		/// </summary>
		public static string getNextToken(string text, string open, string close)
		{
			int start = text.IndexOf(open);
			if (start < 0)
			{
				return null;
			}
			int end = text.IndexOf(close, start + open.Length);
			if (end < 0)
			{
				return null;
			}
			return text.Substring(start, end + close.Length - start);
		}
	}
}

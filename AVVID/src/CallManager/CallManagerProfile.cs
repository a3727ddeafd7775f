using System;
using System.Text.RegularExpressions;

namespace AVVID.CallManager
{
	/// <summary>
	/// The CallManager that AXL requests are written for, with its version as
	/// GetCallManagerVersionCommand gives it (e.g. "4.1(3)").
	/// </summary>
	public class CallManagerProfile
	{
		private CallManagerVersionNumber version_;

		public CallManagerProfile(string version)
		{
			version_ = new CallManagerVersionNumber(version);
		}

		public CallManagerVersionNumber getVersion()
		{
			return version_;
		}
	}

	/// <summary>
	/// A version such as "3.3(2)", compared with a string in the same form number by number;
	/// a missing number counts as 0, so "4" equals "4.0(0)".
	/// </summary>
	public class CallManagerVersionNumber
	{
		private string version_;

		public CallManagerVersionNumber(string version)
		{
			version_ = version;
		}

		public static bool operator <=(CallManagerVersionNumber a, string b)
		{
			return compare(a.version_, b) <= 0;
		}

		public static bool operator >=(CallManagerVersionNumber a, string b)
		{
			return compare(a.version_, b) >= 0;
		}

		public override string ToString()
		{
			return version_;
		}

		private static int compare(string a, string b)
		{
			MatchCollection x = Regex.Matches(a, "[0-9]+");
			MatchCollection y = Regex.Matches(b, "[0-9]+");
			for (int i = 0; i < Math.Max(x.Count, y.Count); i++)
			{
				long u = i < x.Count ? long.Parse(x[i].Value) : 0;
				long v = i < y.Count ? long.Parse(y[i].Value) : 0;
				if (u != v)
				{
					return u < v ? -1 : 1;
				}
			}
			return 0;
		}
	}
}

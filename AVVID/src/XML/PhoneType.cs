/*
 * Numbers the supported device models in one enum whose explicit values run from 0 to 66 without
 * gaps, grouped by maker. Alias members at the end reuse existing values to mark where blocks end.
 */
namespace AVVID.XML
{
	/// <summary>
	/// The supported device types
	/// </summary>
	public enum PhoneType
	{
		PhoneTypeUnknown = 0,
		PhoneTypeShoretel = 1,

		/// <summary>
		/// Every member has an explicit value, so reordering the declarations does not renumber
		/// anything.
		/// </summary>
		PhoneType230 = 2,
		PhoneType230G = 3,
		PhoneType560 = 4,
		PhoneType560G = 5,
		PhoneType265 = 6,
		PhoneType565 = 7,
		PhoneType655 = 8,
		PhoneTypeCisco = 9,
		PhoneType3905 = 10,
		PhoneType6921 = 11,
		PhoneType6941 = 12,
		PhoneType6945 = 13,
		PhoneType6961 = 14,
		PhoneType7861 = 15,
		PhoneType7841 = 16,
		PhoneType7821 = 17,
		PhoneType7905 = 18,
		PhoneType7906 = 19,
		PhoneType7911 = 20,
		PhoneType7912 = 21,
		PhoneType7920 = 22,
		PhoneType7921 = 23,
		PhoneType7925 = 24,
		PhoneType7926 = 25,
		PhoneType7931 = 26,
		PhoneType7937 = 27,
		PhoneType7940 = 28,
		PhoneType7941 = 29,
		PhoneType7941G = 30,
		PhoneType7942 = 31,
		PhoneType7945 = 32,
		PhoneType7960 = 33,
		PhoneType7961 = 34,
		PhoneType7961G = 35,
		PhoneType7962 = 36,
		PhoneType7965 = 37,
		PhoneType7970 = 38,
		PhoneType7971 = 39,
		PhoneType7975 = 40,
		PhoneType8941 = 41,
		PhoneType8945 = 42,
		PhoneType8961 = 43,
		PhoneType9951 = 44,
		PhoneType9971 = 45,

		PhoneTypeIPCommunicator = 46,
		PhoneTypeMeldaLor        = 47,
		PhoneTypeDesktopClient  = 48,
		/// <summary>
		/// PhoneTypeAvaya (49) opens the Avaya block, and its models follow at 50 to 65.
		/// </summary>
		PhoneTypeAvaya          = 49,
		
		PhoneTypeAvaya9610      = 50,
		PhoneTypeAvaya9611G     = 51,
		PhoneTypeAvaya9620      = 52,
		PhoneTypeAvaya9620C     = 53,
		PhoneTypeAvaya9620L     = 54,
		PhoneTypeAvaya9630      = 55,
		PhoneTypeAvaya9630G     = 56,
		PhoneTypeAvaya9640      = 57,
		PhoneTypeAvaya9640G     = 58,
		PhoneTypeAvaya9641      = 59,
		PhoneTypeAvaya9641G     = 60,
		PhoneTypeAvaya9650      = 61,
		PhoneTypeAvaya9650C     = 62,
		PhoneTypeAvaya9670      = 63,
		PhoneTypeAvaya9670G     = 64,
		
		/// <summary>
		/// 9621 is declared after 9670 but has the highest Avaya value, 65.
		/// </summary>
		PhoneTypeAvaya9621      = 65,
		PhoneTypeUndefined = 66,

		/// <summary>
		/// Range ends for PhoneTypeUtils, named on existing members so no number changes: the
		/// ShoreTel models end at 655, the Cisco range at DesktopClient, and the Avaya models lie
		/// after PhoneTypeAvaya up to 9621.
		/// </summary>
		PhoneType569 = PhoneType655,
		/// <summary>
		/// Aliases share a number, so ToString on 48 may give either name; compare by value.
		/// </summary>
		PhoneTypeCiscoEnd = PhoneTypeDesktopClient,
		PhoneTypeAvayaStart = PhoneTypeAvaya,
		/// <summary>
		/// An inclusive test 49 &lt;= v &lt;= 65 covers PhoneTypeAvaya and all its models, but not
		/// PhoneTypeUndefined (66).
		/// </summary>
		PhoneTypeAvayaEnd = PhoneTypeAvaya9621,
	}
}

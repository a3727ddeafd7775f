/*
 * Supplies fixed strings naming two phone types and two opening modes, as static string fields.
 */
namespace AVVID
{
	public class PhoneTypes
	{
		public PhoneTypes()
		{
		}

		public static string PHONE_TYPE_ANALOG_PHONE =  "Analog Phone";
		public static string PHONE_TYPE_DIGITAL_PHONE = "Digital Phone";

		public static string OPENING_MODE_XML_EXECUTE = "XMLExecute";
		public static string OPENING_MODE_PHONE_DIALER = "PhoneDialer";
	}
}

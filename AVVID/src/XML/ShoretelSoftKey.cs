using NorviTix;

namespace AVVID.XML
{
	/// <summary>
	/// The ShoreTel soft key for exit, back and select; other types give null (no key), as on
	/// the Cisco screens.
	/// </summary>
	internal static class ShoretelSoftKey
	{
		public static STPAPISoftKeyObject create(IPPhoneURLType type)
		{
			switch (type)
			{
				case IPPhoneURLType.exit:
					return new STPAPISoftKeyObject("Exit", new STPAPIURIObject(STPAPIURIObject.eSTPAPIURIs.uriExit));
				case IPPhoneURLType.back:
					return new STPAPISoftKeyObject("Back", new STPAPIURIObject(STPAPIURIObject.eSTPAPIURIs.uriCancel));
				case IPPhoneURLType.select:
					return new STPAPISoftKeyObject("Select", new STPAPIURIObject(STPAPIURIObject.eSTPAPIURIs.uriOK));
				default:
					return null;
			}
		}
	}
}

namespace AVVID.XML
{
	/// <summary>
	/// What a phone model's screen offers to services: the size in pixels that XML objects can
	/// use, and whether it shows PNG images (CiscoIPPhoneImageFile).
	/// </summary>
	public class PhoneCapabilities
	{
		#region Public Members

		public int screenWidth;
		public int screenHeight;
		public bool canDisplayPNGImage;

		#endregion Public Members

		#region Constructor

		/// <summary>
		/// Sizes follow Cisco's table of service display areas. Models not listed, and phones
		/// of other makes, get the text-only 133 x 65 area of the 7940/7960.
		/// </summary>
		public PhoneCapabilities(PhoneType phoneType)
		{
			screenWidth = 133;
			screenHeight = 65;
			canDisplayPNGImage = false;
			switch (phoneType)
			{
				case PhoneType.PhoneType7941:
				case PhoneType.PhoneType7941G:
				case PhoneType.PhoneType7942:
				case PhoneType.PhoneType7961:
				case PhoneType.PhoneType7961G:
				case PhoneType.PhoneType7962:
					setScreen(298, 144);
					break;
				case PhoneType.PhoneType7945:
				case PhoneType.PhoneType7965:
					setScreen(298, 156);
					break;
				case PhoneType.PhoneType7970:
				case PhoneType.PhoneType7971:
				case PhoneType.PhoneType7975:
				case PhoneType.PhoneTypeIPCommunicator:
					setScreen(298, 168);
					break;
				case PhoneType.PhoneType7921:
				case PhoneType.PhoneType7925:
				case PhoneType.PhoneType7926:
					setScreen(176, 140);
					break;
				case PhoneType.PhoneType6921:
				case PhoneType.PhoneType6961:
					setScreen(396, 81);
					break;
				case PhoneType.PhoneType6941:
				case PhoneType.PhoneType6945:
					setScreen(396, 162);
					break;
				case PhoneType.PhoneType8941:
				case PhoneType.PhoneType8945:
				case PhoneType.PhoneType8961:
				case PhoneType.PhoneType9951:
				case PhoneType.PhoneType9971:
					setScreen(498, 289);
					break;
				case PhoneType.PhoneType7937:
					screenWidth = 255;
					screenHeight = 128;
					break;
				default:
					break;
			}
		}

		#endregion Constructor

		#region Private Methods

		private void setScreen(int width, int height)
		{
			screenWidth = width;
			screenHeight = height;
			canDisplayPNGImage = true;
		}

		#endregion Private Methods
	}
}

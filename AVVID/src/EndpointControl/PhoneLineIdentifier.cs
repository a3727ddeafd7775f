/*
 * Pairs a phone GUID with a line GUID; the string constructor parses both with new Guid, which
 * throws on text that is not a GUID.
 */
using System;

namespace AVVID.EndpointControl
{
	public class PhoneLineIdentifier
	{	
		public PhoneLineIdentifier(Guid phone_guid, Guid line_guid)
		{
			this.phone_guid = phone_guid;
			this.line_guid = line_guid;
		}

		public PhoneLineIdentifier(string phone_guid, string line_guid)
		{
			this.phone_guid = new Guid(phone_guid);
			this.line_guid = new Guid(line_guid);
		}

		public System.Guid phone_guid;
		public System.Guid line_guid;
	}
}

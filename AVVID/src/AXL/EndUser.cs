/*
 * Carries one user record as a flat set of public fields. They are filled either one by one after
 * the parameterless constructor or all at once by the positional constructor.
 * GetEndUsersCommand.parseResponse uses the first route and sets only some fields, so the other
 * strings keep their initial "" and the ints keep 0.
 */
using System;
using System.Security;				// SecureString
using System.Net.Sockets;
using System.Xml;
using System.Xml.Serialization;		// XmlSerializer
using System.Runtime.InteropServices;
using AVVID.EndpointControl;
using AVVID.XML;
using Shared.Setup;

namespace AVVID.AXL
{
	public class EndUser
	{
		/// <summary>
		/// Set from the row's pkid by GetEndUsersCommand.parseResponse; datasource_guid below is
		/// not assigned there and stays Guid.Empty.
		/// </summary>
		public Guid user_guid		= Guid.Empty;
		public Guid datasource_guid	= Guid.Empty;
		/// <summary>
		/// Captured in local time when the object is created, so each instance records its own
		/// moment of construction unless the full constructor passes another value.
		/// </summary>
		public DateTime updateTime	= DateTime.Now;
		public string dn = "";
		public string cn = "";
		public string givenName = "";
		public string sn = "";
		public string telephoneNumber = "";
		public string homePhone = "";
		public string ipPhone = "";
		public string mobile = "";
		public string pager = "";
		public string facsimileTelephoneNumber = "";
		public string company = "";
		public string department = "";
		public string city = "";
		public string title = "";
		public string mail = "";
		public string wWWHomePage = "";
		public string physicalDeliveryOfficeName = "";
		public string attr1 = "";
		public string attr2 = "";
		public string attr3 = "";
		public string attr4 = "";
		public string attr5 = "";
		public string attr6 = "";
		public string attr7 = "";
		public string attr8 = "";
		public string attr9 = "";
		public string attr10 = "";
		public string attr11 = "";
		public string attr12 = "";
		/// <summary>
		/// The four int fields start at 0 and take other values only through the constructor or
		/// direct assignment.
		/// </summary>
		public int clusterNumber = 0;
		public int firstNameCode = 0;
		public int lastNameCode = 0;
		public int filterCode = 0;
		public string initials = "";
		public string st = "";
		public string streetAddress = "";
		public EndUser() {}
		/// <summary>
		/// Assigns every parameter to the field of the same name. All 39 are positional, so two
		/// string arguments passed in swapped order compile without error and land in each other's
		/// fields. Null arguments are stored as null, unlike the "" the field initializers give.
		/// </summary>
		public EndUser( Guid user_guid,
			Guid datasource_guid,
			DateTime updateTime,
			string dn,
			string cn,
			string givenName,
			string sn,
			string telephoneNumber,
			string homePhone,
			string ipPhone,
			string mobile,
			string pager,
			string facsimileTelephoneNumber,
			string company,
			string department,
			string city,
			string title,
			string mail,
			string wWWHomePage,
			string physicalDeliveryOfficeName,
			string attr1,
			string attr2,
			string attr3,
			string attr4,
			string attr5,
			string attr6,
			string attr7,
			string attr8,
			string attr9,
			string attr10,
			string attr11,
			string attr12,
			int clusterNumber,
			int firstNameCode,
			int lastNameCode,
			int filterCode,
			string initials,
			string st,
			string streetAddress
		)
		{
			this.user_guid						= user_guid;
			this.datasource_guid				= datasource_guid;
			this.updateTime						= updateTime;
			this.dn								= dn;
			this.cn								= cn;
			this.givenName						= givenName;
			this.sn								= sn;
			this.telephoneNumber				= telephoneNumber;
			this.homePhone						= homePhone;
			this.ipPhone						= ipPhone;
			this.mobile							= mobile;
			this.pager							= pager;
			this.facsimileTelephoneNumber		= facsimileTelephoneNumber;
			this.company						= company;
			this.department						= department;
			this.city							= city;
			this.title							= title;
			this.mail							= mail;
			this.wWWHomePage					= wWWHomePage;
			this.physicalDeliveryOfficeName		= physicalDeliveryOfficeName;
			this.attr1							= attr1;
			this.attr2							= attr2;
			this.attr3							= attr3;
			this.attr4							= attr4;
			this.attr5							= attr5;
			this.attr6							= attr6;
			this.attr7							= attr7;
			this.attr8							= attr8;
			this.attr9							= attr9;
			this.attr10							= attr10;
			this.attr11							= attr11;
			this.attr12							= attr12;
			this.clusterNumber					= clusterNumber;
			this.firstNameCode					= firstNameCode;
			this.lastNameCode					= lastNameCode;
			this.filterCode						= filterCode;
			this.initials						= initials;
			this.st								= st;
			this.streetAddress					= streetAddress;
		}
	}
}

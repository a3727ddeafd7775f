/*
 * Wraps a SecuredParameterFile as a license document whose XML root is license, and decides
 * whether it may be used. readXmlAsLicense turns parsed XML into a License. check then tests the
 * application name, the inherited isValid and isExpired, in that order, and throws on the first
 * failure.
 */
using System;
using System.Globalization;
using System.Security.Cryptography;
using Shared;

namespace Shared.Licensing
{	
	/// <summary>
	/// A license that describes how many items you can process with the application.
	/// </summary>
	public class License : SecuredParameterFile
	{
		#region Properties

		public XMLParameterCollection xmlParameters
		{
			get {return xmlParameters_; }
		}

		#endregion

		#region Methods
		
		/// <summary>
		/// productHasRegister only selects which expired message is thrown.
		/// </summary>
		public void check(string currentApplicationName, bool productHasRegister)
		{
			if (this.applicationName != currentApplicationName)
			{
				throw new Exception("The license file is not for "+currentApplicationName);
			}
			if (!this.isValid())
			{
				throw new Exception("The license is not valid. Please contact MeldaLor to get another license.");
			}
			if (this.isExpired())
			{
				if (productHasRegister)
				{
					throw new Exception("The license is expired. Please run License Utility to ask for a production license.");
				}
				else
				{
					throw new Exception("The license is expired. Please contact MeldaLor to get another license.");
				}
			}
		}

		/// <summary>
		/// No expiration parameter means never expired. The value is parsed with en-US formats and
		/// yields midnight of that day, so a license dated 31 March counts as expired from 31 March
		/// 00:00; an unparsable value throws.
		/// </summary>
		public bool isExpired()
		{
			XMLParameter expireDateXml = xmlParameters_[ApplicationLicenses.PARAMETER_NAME_EXPIRATION_DATE];
			if (expireDateXml != null)
			{
				DateTime expireDate = DateTime.Now; 
				try
				{
					expireDate = DateTime.Parse(expireDateXml.value, new CultureInfo("en-US").DateTimeFormat);
				}
				catch (Exception)
				{
					throw new Exception("The expireDate from the license file is not a valid date");
				}
				if (expireDate < DateTime.Now)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Copies the parameters and the authentication key from the parsed file into a License, so
		/// the result gets the license root element and check.
		/// </summary>
		public static License readXmlAsLicense(string xml)
		{
			SecuredParameterFile file = readXml(xml);
			License license = new License(file.applicationName);
			for (int i=0; i<file.xmlParameters.count; i++)
			{
				license.xmlParameters.add(file.xmlParameters[i]);
			}
			license.authenticationKey_ = file.authenticationKey;
			return license;
		}

		#endregion

		#region Constructors

		public License(string applicationName) : base(applicationName)
		{
			ROOT_ELEMENT = "license";
		}

		public License(string applicationName, XMLParameter[] xmlParameters) : base(applicationName, xmlParameters)
		{
			ROOT_ELEMENT = "license";
		}

		#endregion
	}
}

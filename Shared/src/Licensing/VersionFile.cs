/*
 * Secured parameter file under a "version" root that signs a version string and a release date.
 * check verifies that the file names the expected application and that its stored token matches
 * its values.
 */
using System;
using System.Security.Cryptography;

namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for VersionFile.
	/// </summary>
	public class VersionFile: SecuredParameterFile
	{
		public VersionFile(string applicationName ): base(applicationName)
		{
			ROOT_ELEMENT = "version";
		}


		public VersionFile(string applicationName, string versionString, string releaseDate ): base(applicationName)
		{
			ROOT_ELEMENT = "version";
			// Added in this order, which the token depends on.
			xmlParameters_.add("Version String","versionString", versionString);
			xmlParameters_.add("Release Date","releaseDate", releaseDate);
		}

		public void check(string currentApplicationName)
		{
			if (applicationName != currentApplicationName)
				throw new Exception("The version file is not for " + currentApplicationName);
			if (!isValid())
				throw new Exception("The version file is not valid.");
		}

		public string versionString
		{
			get
			{
				return xmlParameters_["versionString"].value;
			}
		}

		public string releaseDate
		{
			get
			{
				return xmlParameters_["releaseDate"].value;
			}
		}


		public static VersionFile readXmlAsVersionFile(string xml)
		{
			SecuredParameterFile sp = readXml(xml);

			// Rebuilt as a VersionFile so later writes use the "version" root; the parameter
			// objects are shared with sp, not copied.
			VersionFile versionFile = new VersionFile(sp.applicationName);
			for (int i=0;i<sp.xmlParameters.count;i++)
			{
				versionFile.xmlParameters.add(sp.xmlParameters[i]);
			}
			versionFile.authenticationKey_ = sp.authenticationKey;
			return versionFile;
		}

	}



}

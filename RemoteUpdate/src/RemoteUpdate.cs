/*
 * Fetches an XML manifest of product releases, picks a release from it, downloads that release's
 * file and starts it. The constructor downloads and validates the manifest immediately and keeps
 * it in manifestXml. getLatestVersion and updateToVersion then query that cached document by
 * product, file name and branch. Status text and cancellation pass through the two caller-supplied
 * delegates, which are invoked without null checks.
 */
using System;
using System.Xml;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Globalization;
using Shared;
using Shared.Net;

namespace RemoteUpdate
{
	public class RemoteUpdate
	{
		#region Constants
		public const String LATEST_VERSION = "Latest";
		/// <summary>
		/// readManifest accepts only a manifest whose version attribute compares equal to this
		/// value.
		/// </summary>
		public static readonly Version MANIFEST_VERSION = new Version("1.1");

		public delegate bool IsCancellingCallback();
		public delegate void StatusCallback(String currentStatus);

		/// <summary>
		/// Only stable is defined. Branch strings are matched as plain text against the manifest's
		/// branch attribute.
		/// </summary>
		public enum Branch { stable };

		#endregion

		#region Delegates
		public event StatusCallback statusCallback;
		public event IsCancellingCallback isCancellingCallback;
		#endregion
		#region Member Variables
		private String productName;
		private String fileName;
		private String targetDirectory;
		private Version currentVersion;
		private Uri manifestUrl;
		private XmlDocument manifestXml;

		#endregion

		#region Constructor/Destructor Methods

		public RemoteUpdate(StatusCallback statusCallback, IsCancellingCallback isCancellingCallback, String productName, String fileName, Version currentVersion, Uri manifestUrl, String targetDirectory)
		{
			this.statusCallback = statusCallback;
			this.isCancellingCallback = isCancellingCallback;
			this.productName = productName;
			this.fileName = fileName;
			this.currentVersion = currentVersion;
			this.manifestUrl = manifestUrl;
			this.targetDirectory = targetDirectory;
			
			// Do the HTTP transaction
			readManifest(manifestUrl);
		}
		#endregion

		#region Private Methods

		private XmlElement readManifest(Uri manifestUrl)
		{
			statusCallback("Reading available versions...");
			// Fetches the manifest text with a 20-second timeout.
			String manifestResponse = Http.httpGet(manifestUrl.ToString(), null, null, new TimeSpan(0, 0, 20), 3);

			statusCallback("Parsing...");
			manifestXml = new XmlDocument();
			manifestXml.LoadXml(manifestResponse);

			// Check version
			Version xmlVersion = new Version(manifestXml.DocumentElement.Attributes["version"].Value);
			// Version comparison is strict: 1.0 is rejected as obsolete, and 1.2 is rejected as
			// too new. 1.1.0 is also rejected as too new, because a defined build number ranks
			// above a missing one.
			if(xmlVersion < MANIFEST_VERSION)
				throw new Exception("Product Manifest version (" + xmlVersion + ") obsolete, the current utility can understand (" + MANIFEST_VERSION + "), please manually update");
			if(xmlVersion > MANIFEST_VERSION)
				throw new Exception("Product Manifest version (" + xmlVersion + ") higher than the current utility can understand (" + MANIFEST_VERSION + "), please manually update");

			statusCallback("Ready");

			return manifestXml.DocumentElement;

		}

		/// <summary>
		/// Scans every entry for this product, file and branch, keeping the highest version
		/// released on or before maintenanceEndDate. For example, 2.0 released before that date and
		/// 2.1 released after it give 2.0. The scan starts at 0.0.0, which is returned when nothing
		/// qualifies. Any parse failure is rethrown as a generic manifest error.
		/// </summary>
		public Version getLatestVersion(String branch, DateTime maintenanceEndDate)
		{
			Version latestVersion = new Version("0.0.0");

			try
			{
				foreach (XmlElement nodeField in manifestXml.SelectNodes(String.Format("manifest/product[@name='{0}']/file[@name='{1}'][@branch='{2}']",
					productName, fileName, branch)))
				{
					Version thisVersion = new Version(nodeField.Attributes["version"].Value);
					DateTime releaseDate = DateTime.Parse(nodeField.Attributes["releaseDate"].Value, new CultureInfo("en-US").DateTimeFormat);
					if((thisVersion >= latestVersion) && (releaseDate <= maintenanceEndDate))
						latestVersion = thisVersion;
				}
			}
			catch(Exception)
			{
				throw new Exception("Unable to parse product manifest");
			}
			return latestVersion;
		}

		/// <summary>
		/// The entry is matched on targetVersion.ToString(), so the text must be identical: version
		/// 2.1 does not find an entry written as 2.1.0. When there is no match, SelectSingleNode
		/// returns null and reading Attributes throws.
		/// </summary>
		public void updateToVersion(String branch, Version targetVersion)
		{
			// Extract info from manifest
			String targetLocation = manifestXml.SelectSingleNode(
				String.Format("manifest/product[@name='{0}']/file[@name='{1}'][@branch='{2}'][@version='{3}']", productName, fileName, branch, targetVersion.ToString())).Attributes["url"].Value;

			// It could be a relative or absolute URL
			String url;
			// Absolute http or https locations are used as given. Anything else replaces the part
			// of the manifest URL after its last slash.
			if (targetLocation.ToLower().StartsWith("http://") || targetLocation.ToLower().StartsWith("https://"))
				url = targetLocation;
			else
				url = manifestUrl.ToString().Substring(0, manifestUrl.ToString().LastIndexOf("/")) + "/" + targetLocation;
			// Only the file-name part of the location is kept, so the download lands directly in
			// targetDirectory.
			String targetFile = this.targetDirectory + "/" + Path.GetFileName(targetLocation);

			// Download the file

			this.downloadFile(url, targetFile);

			// A cancelled download leaves a partial file, which is deleted before returning;
			// nothing is run.
			if (isCancellingCallback())
			{
				File.Delete(targetFile);
				return;
			}

			statusCallback("Applying patch...");

			// Apply patch
			this.applyPatch(targetFile, RemoteUpdate.PatchAction.Run);
		}

		private void downloadFile(String url, String targetFile)
		{
			String status = "Downloaded {0} KB of {1} KB";
			int nReadSize;
			int totalRead = 0;
			byte[] buffer = new byte[4096];
			Stream stream;
			WebResponse webResponse = null;

			statusCallback("Contacting web site...");
			WebRequest webRequest = WebRequest.Create(url);
			// GetResponse throws on a failed request, which happens before any file is created.
			webResponse = webRequest.GetResponse();

			// Create folder if it doesn't exist
			Directory.CreateDirectory(Path.GetDirectoryName(targetFile));

			using (FileStream fileStream = new FileStream(targetFile, FileMode.Create))
			{
				BinaryWriter fileWriter = new BinaryWriter(fileStream);

				// Read the web page into the local file
				using (stream = webResponse.GetResponseStream())
				{
					// Cancellation is checked before each 4096-byte read, so it takes effect
					// between chunks. Progress is shown in whole kilobytes. When the server sends
					// no length, ContentLength is -1, and the total shows as 0 KB.
					while (!isCancellingCallback() && (nReadSize = stream.Read(buffer, 0, 4096)) > 0)
					{
						fileWriter.Write(buffer, 0, nReadSize);
						totalRead += nReadSize;
						statusCallback(String.Format(status, totalRead / 1024, webResponse.ContentLength / 1024));
					}

					fileStream.Flush();
				}
			}
		}

		private enum PatchAction { Run, Unzip };

		/// <summary>
		/// For Run, the downloaded file is started with silent patch arguments and the method
		/// returns without waiting for it. Unzip does nothing.
		/// </summary>
		private void applyPatch(String targetFile, PatchAction action)
		{
			Debug.Assert(this.statusCallback != null);

			if (action == PatchAction.Run)
			{
				// Run the file
				Process.Start(targetFile, "/silent -patch");
			}
		}

		#endregion
	}
}

/*
 * Finds the .NET Framework version folders under the Windows folder and writes a user name and
 * password into the processModel element of each folder's Config\machine.config. Folders are
 * ordered by name from highest to lowest, a file whose attributes cannot be reset is skipped, and
 * each load-edit-save is retried with pauses before the error is rethrown.
 */
using System;
using System.IO;
using System.Xml;
using System.Threading;
using System.Collections;
using System.Text.RegularExpressions;

namespace Shared.Setup
{
	/// <summary>
	/// Summary description for MachineConfig.
	/// </summary>
	public class MachineConfig
	{
		public static string getNetFrameworkBasePath() 
		{ 
			return Environment.SystemDirectory + "\\..\\Microsoft.NET\\Framework";
		
		}
		public static string[] getNetFrameworkFolders()
		{
			string netFrameworkBasePath = getNetFrameworkBasePath();
			// Matches a backslash, a v and three dot-separated numbers, such as \v1.1.4322; other
			// subfolders are left out.
			Regex versionFolders = new Regex("\\\\v\\d+\\.\\d+\\.\\d+");
			string[] allFolders = System.IO.Directory.GetDirectories(netFrameworkBasePath, "*");
			ArrayList paths = new ArrayList();

			foreach (string path in allFolders)
				if (versionFolders.IsMatch(path))
					paths.Add(path);

			string[] validPaths = (string[]) paths.ToArray(typeof(string));
			// The comparer swaps its arguments, so the case-insensitive order is reversed.
			Array.Sort(validPaths, new InverseStringComparer());

			return validPaths;
		}
		public static void modifyASPProcessUser(string userName, string password)
		{
			foreach (string netFrameworkFolderPath in getNetFrameworkFolders())
			{
				string filename = netFrameworkFolderPath + @"\Config\machine.config";

				try
				{
					// Clears read-only and other attributes so Save can write; if this throws, for
					// example when the file is missing, the folder is skipped.
					File.SetAttributes(filename, FileAttributes.Normal);
				}
				catch
				{
					continue;
				}

				int maxRetries = 10;
				TimeSpan sleepTimeSpan = new TimeSpan(0, 0, 5);
				int retries = 0;
				while (true)
				{
					// apparently machine.config gets lock by the kernel just after it has been saved.
					// hence the retry mechanism.
					try
					{
						XmlDocument document = new	XmlDocument();
						document.Load(filename);
						XmlUtils.setNodeAttribute(document, "configuration/system.web/processModel", "userName", userName);
						XmlUtils.setNodeAttribute(document, "configuration/system.web/processModel", "password", password);
						document.Save(filename);
					}
					catch (Exception e)
					{
						// Up to 10 retries 5 seconds apart, about 50 seconds of waiting per file.
						// Every failure is retried the same way, including a missing processModel
						// element or attribute reported by setNodeAttribute.
						if (retries < maxRetries)
						{
							retries++;
							Thread.Sleep(sleepTimeSpan);
							continue;
						}
						else
							throw e;
					}

					// operation succeded - exit loop
					break;
				}
			}
		}

		public class InverseStringComparer : IComparer
		{
			#region IComparer Members

			int IComparer.Compare(object x, object y)
			{
				return new CaseInsensitiveComparer().Compare(y, x);
			}


			#endregion
		}
	}
}

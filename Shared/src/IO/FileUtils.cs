/*
 * Reads or overwrites a whole text file, and lists the entries under a folder tree that match one
 * or more wildcard patterns.
 */
using System;
using System.IO;
using System.Collections;

namespace Shared.IO
{
	/// <summary>
	/// Summary description for FileUtils.
	/// </summary>
	public class FileUtils
	{
		public static string readFile(string filePath)
		{
			StreamReader fileReader =  File.OpenText(filePath);
			string fileString = fileReader.ReadToEnd();
			fileReader.Close();
			return fileString;
		}

		public static void writeFile(string filePath, string content)
		{
			StreamWriter writer = File.CreateText(filePath);
			writer.Write(content);
			writer.Close();
		}

		
    public static string[] recursiveFind(string folder, string pattern)
    {
      ArrayList result = new ArrayList();
      // Patterns are separated by semicolons, so "*.cs;*.txt" runs two searches in each folder. A
      // file matching both patterns is listed twice, and subfolder names that match are listed
      // too.
      foreach (string fileName in pattern.Split(';'))
      {
        result.AddRange(Directory.GetFileSystemEntries(folder, fileName));
      }
      string[] folders = Directory.GetDirectories(folder);
      foreach (string folder_ in folders)
      {
        result.AddRange(recursiveFind(folder_, pattern));
      }
      return (string[])result.ToArray(typeof(string));
    }
 
	}
}

using Microsoft.Win32;

namespace Shared
{
	/// <summary>
	/// String values of keys under HKEY_LOCAL_MACHINE.
	/// </summary>
	public class Registry
	{
		public static string read(string key, string name, string defaultValue)
		{
			using (RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
			{
				if (registryKey == null)
				{
					return defaultValue;
				}
				object value = registryKey.GetValue(name);
				return value == null ? defaultValue : value.ToString();
			}
		}

		public static string read(string key, string name)
		{
			return read(key, name, null);
		}

		public static void write(string key, string name, string value)
		{
			using (RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
			{
				registryKey.SetValue(name, value);
			}
		}
	}

	public class Win32Utility
	{
		/// <summary>
		/// True on 64-bit Windows, where the 32-bit setup keeps its keys under Wow6432Node.
		/// </summary>
		public static bool isWow6432()
		{
			return System.Environment.OSVersion.Platform == System.PlatformID.Win32NT && System.Environment.Is64BitOperatingSystem;
		}
	}

	public class Reflection
	{
		/// <summary>
		/// The fields of the object's class that carry an attribute of the given type name.
		/// </summary>
		public static System.Reflection.FieldInfo[] getFields(object dataSource, string attributeTypeName)
		{
			System.Collections.ArrayList fields = new System.Collections.ArrayList();
			foreach (System.Reflection.FieldInfo field in dataSource.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
			{
				foreach (object attribute in field.GetCustomAttributes(true))
				{
					if (attribute.GetType().Name == attributeTypeName)
					{
						fields.Add(field);
						break;
					}
				}
			}
			return (System.Reflection.FieldInfo[])fields.ToArray(typeof(System.Reflection.FieldInfo));
		}

		/// <summary>
		/// The folder of the assembly that calls it.
		/// </summary>
		public static string getCurrentAssemblyPath()
		{
			return System.IO.Path.GetDirectoryName(new System.Uri(System.Reflection.Assembly.GetCallingAssembly().CodeBase).LocalPath);
		}
	}
}

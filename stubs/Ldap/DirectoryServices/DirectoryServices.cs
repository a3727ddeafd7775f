// Stand-in for System.DirectoryServices (ADSI's LDAP provider on Windows): entries and searches over LDAP through Novell.Directory.Ldap.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Novell.Directory.Ldap;

namespace System.DirectoryServices
{
	#region Enums

	/// <summary>
	/// How an entry binds; every kind binds here with a simple bind of Username.
	/// </summary>
	public enum AuthenticationTypes
	{
		ServerBind = 512
	}

	/// <summary>
	/// Search scopes, numbered as LDAP numbers them.
	/// </summary>
	public enum SearchScope
	{
		Subtree = 2
	}

	#endregion

	/// <summary>
	/// An error returned by the directory server.
	/// </summary>
	public class DirectoryServicesCOMException : COMException
	{
		public DirectoryServicesCOMException(string message) : base(message)
		{
		}
	}

	/// <summary>
	/// The object named by a path LDAP://host[:port]/dn. It connects and binds with Username and
	/// Password when first used; Properties holds the object's attributes once read.
	/// </summary>
	public class DirectoryEntry : IDisposable
	{
		private static readonly string[] BINARY_SYNTAXES = { "1.3.6.1.4.1.1466.115.121.1.40", "1.3.6.1.4.1.1466.115.121.1.28" };
		private readonly string host;
		private readonly int port;
		internal readonly string dn;
		private LdapConnection connection;
		private LdapSchema schema;
		private PropertyCollection properties;

		public DirectoryEntry(string path)
		{
			Match match = Regex.Match(path, "^LDAP://([^/:]*)(?::([0-9]+))?/(.*)$", RegexOptions.IgnoreCase);
			host = match.Groups[1].Value;
			port = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) : 389;
			dn = match.Groups[3].Value;
		}

		public string Username { get; set; }

		public string Password { get; set; }

		public AuthenticationTypes AuthenticationType { get; set; }

		/// <summary>
		/// Binds and reads the object, so a bad path or password fails here.
		/// </summary>
		public object NativeObject
		{
			get
			{
				RefreshCache();
				return connection;
			}
		}

		public PropertyCollection Properties
		{
			get
			{
				if (properties == null)
				{
					RefreshCache();
				}
				return properties;
			}
		}

		/// <summary>
		/// Reads all the object's attributes into Properties.
		/// </summary>
		public void RefreshCache()
		{
			LdapEntry entry = run(() => Connection.Read(dn));
			properties = new PropertyCollection();
			foreach (LdapAttribute attribute in entry.getAttributeSet())
			{
				properties.values[attribute.Name] = new PropertyValueCollection(values(attribute));
			}
		}

		/// <summary>
		/// Writes each property changed since it was read, replacing all its values.
		/// </summary>
		public void CommitChanges()
		{
			List<LdapModification> modifications = new List<LdapModification>();
			foreach (KeyValuePair<string, PropertyValueCollection> property in Properties.values)
			{
				if (property.Value.changed)
				{
					LdapAttribute attribute = new LdapAttribute(property.Key);
					foreach (object value in property.Value)
					{
						if (value is byte[])
						{
							attribute.addValue(Array.ConvertAll((byte[])value, b => (sbyte)b));
						}
						else
						{
							attribute.addValue(value.ToString());
						}
					}
					modifications.Add(new LdapModification(LdapModification.REPLACE, attribute));
				}
			}
			run(() => { Connection.Modify(dn, modifications.ToArray()); return 0; });
		}

		public void Close()
		{
			if (connection != null)
			{
				connection.Disconnect();
				connection = null;
			}
		}

		public void Dispose()
		{
			Close();
		}

		internal LdapConnection Connection
		{
			get
			{
				if (connection == null)
				{
					connection = new LdapConnection();
					run(() => { connection.Connect(host, port); connection.Bind(Username, Password); return 0; });
				}
				return connection;
			}
		}

		internal string pathOf(string entryDn)
		{
			return String.Format("LDAP://{0}:{1}/{2}", host, port, entryDn);
		}

		/// <summary>
		/// The values as ADSI gives them: byte[] for binary syntaxes (by the server's schema), text
		/// otherwise.
		/// </summary>
		internal object[] values(LdapAttribute attribute)
		{
			LdapAttributeSchema type = typeOf(attribute);
			if (type != null && Array.IndexOf(BINARY_SYNTAXES, (type.SyntaxString ?? "").Split('{')[0]) >= 0)
			{
				return Array.ConvertAll(attribute.ByteValueArray, value => (object)Array.ConvertAll(value, b => (byte)b));
			}
			return attribute.StringValueArray;
		}

		/// <summary>
		/// The attribute's type in the server's schema, or null when the schema lacks it.
		/// </summary>
		internal LdapAttributeSchema typeOf(LdapAttribute attribute)
		{
			if (schema == null)
			{
				schema = run(() => Connection.FetchSchema(Connection.GetSchemaDN()));
			}
			return schema.getAttributeSchema(attribute.Name);
		}

		/// <summary>
		/// Runs an LDAP call, turning the server's errors into DirectoryServicesCOMException.
		/// </summary>
		internal static T run<T>(Func<T> call)
		{
			try
			{
				return call();
			}
			catch (LdapException e)
			{
				throw new DirectoryServicesCOMException(e.Message);
			}
		}
	}

	/// <summary>
	/// An entry's properties by name, any case; a name not read gives an empty collection.
	/// </summary>
	public class PropertyCollection
	{
		internal readonly Dictionary<string, PropertyValueCollection> values = new Dictionary<string, PropertyValueCollection>(StringComparer.OrdinalIgnoreCase);

		public PropertyValueCollection this[string name]
		{
			get
			{
				if (!values.ContainsKey(name))
				{
					values[name] = new PropertyValueCollection(new object[0]);
				}
				return values[name];
			}
		}
	}

	/// <summary>
	/// The values of one property; Clear and Insert mark it for CommitChanges.
	/// </summary>
	public class PropertyValueCollection : CollectionBase
	{
		internal bool changed;

		internal PropertyValueCollection(object[] values)
		{
			InnerList.AddRange(values);
		}

		public object this[int index]
		{
			get { return InnerList[index]; }
		}

		/// <summary>
		/// Null with no value, the value with one, all values as object[] with more.
		/// </summary>
		public object Value
		{
			get { return Count == 0 ? null : Count == 1 ? InnerList[0] : InnerList.ToArray(); }
		}

		public void Insert(int index, object value)
		{
			List.Insert(index, value);
		}

		protected override void OnClearComplete()
		{
			changed = true;
		}

		protected override void OnInsertComplete(int index, object value)
		{
			changed = true;
		}
	}

	/// <summary>
	/// Searches below SearchRoot with its connection. PageSize and CacheResults are kept but not
	/// used: the server returns all results at once.
	/// </summary>
	public class DirectorySearcher
	{
		public StringCollection PropertiesToLoad { get; } = new StringCollection();

		public DirectoryEntry SearchRoot { get; set; }

		public SearchScope SearchScope { get; set; } = SearchScope.Subtree;

		public string Filter { get; set; } = "(objectClass=*)";

		public bool CacheResults { get; set; }

		public int PageSize { get; set; }

		/// <summary>
		/// Runs the search; each result holds the loaded properties (all when none are named) and
		/// adspath.
		/// </summary>
		public SearchResultCollection FindAll()
		{
			string[] attributes = new string[PropertiesToLoad.Count];
			PropertiesToLoad.CopyTo(attributes, 0);
			// Like ADSI, a negated item may be written without its own parentheses: (!a=b).
			string filter = Regex.Replace(Filter, @"\(!([^()]+)\)", "(!($1))");
			SearchResultCollection results = new SearchResultCollection();
			DirectoryEntry.run(() =>
			{
				LdapSearchResults found = SearchRoot.Connection.Search(SearchRoot.dn, (int)SearchScope, filter, attributes.Length == 0 ? null : attributes, false);
				while (found.hasMore())
				{
					LdapEntry entry = found.next();
					SearchResult result = new SearchResult();
					foreach (LdapAttribute attribute in entry.getAttributeSet())
					{
						// The server sends an attribute under its first name (street for streetAddress), so
						// it is kept under each of its names.
						LdapAttributeSchema type = SearchRoot.typeOf(attribute);
						foreach (string name in type == null ? new[] { attribute.Name } : type.Names)
						{
							result.Properties.add(name, SearchRoot.values(attribute));
						}
					}
					result.Properties.add("adspath", new object[] { SearchRoot.pathOf(entry.DN) });
					results.add(result);
				}
				return 0;
			});
			return results;
		}
	}

	public class SearchResultCollection : ReadOnlyCollectionBase, IDisposable
	{
		internal void add(SearchResult result)
		{
			InnerList.Add(result);
		}

		public void Dispose()
		{
		}
	}

	public class SearchResult
	{
		public ResultPropertyCollection Properties { get; } = new ResultPropertyCollection();
	}

	/// <summary>
	/// A result's properties keyed by lower-case name; a name not returned gives an empty
	/// collection.
	/// </summary>
	public class ResultPropertyCollection : DictionaryBase
	{
		public ResultPropertyValueCollection this[string name]
		{
			get { return (ResultPropertyValueCollection)Dictionary[name.ToLowerInvariant()] ?? new ResultPropertyValueCollection(new object[0]); }
		}

		internal void add(string name, object[] values)
		{
			Dictionary[name.ToLowerInvariant()] = new ResultPropertyValueCollection(values);
		}
	}

	public class ResultPropertyValueCollection : ReadOnlyCollectionBase
	{
		internal ResultPropertyValueCollection(object[] values)
		{
			InnerList.AddRange(values);
		}

		public object this[int index]
		{
			get { return InnerList[index]; }
		}
	}
}

namespace System.DirectoryServices.ActiveDirectory
{
	/// <summary>
	/// Declares the namespace that some pages import; nothing in it is called.
	/// </summary>
	internal static class NamespaceDeclaration
	{
	}
}

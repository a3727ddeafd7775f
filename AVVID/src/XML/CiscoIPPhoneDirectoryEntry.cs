namespace AVVID.XML
{
	/// <summary>
	/// A DirectoryEntry of a directory: a label and the number the phone dials for it.
	/// </summary>
	public class CiscoIPPhoneDirectoryEntry
	{
		#region Public Members

		public string name, telephone;

		#endregion Public Members

		#region Constructor

		public CiscoIPPhoneDirectoryEntry(string name, string telephone)
		{
			this.name = name;
			this.telephone = telephone;
		}

		#endregion Constructor

		#region Public Methods

		public override string ToString()
		{
			return string.Format("<DirectoryEntry><Name>{0}</Name><Telephone>{1}</Telephone></DirectoryEntry>", name, telephone);
		}

		#endregion Public Methods
	}
}

namespace Shared.Setup.InstallShield
{
	/// <summary>
	/// A store of named setup values, read and written as strings.
	/// </summary>
	public abstract class ReadWriteBase
	{
		public abstract string readString(string name);

		public abstract void write(string name, string value);
	}
}

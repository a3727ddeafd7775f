using Shared.DataStructures;

namespace Shared.DataStructures
{
	/// <summary>
	/// Summary description for IConnectorManager.
	/// </summary>
	public class IConnectorManager
	{
		/// <summary>
		/// Empty constructor; this class holds no state.
		/// </summary>
		public IConnectorManager()
		{
		}
	}
}

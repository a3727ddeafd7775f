/*
 * Five identity choices numbered 0 to 4; SYSTEM is the default.
 */
namespace Shared.Setup
{
	public enum AppPoolIdentity
	{
		SYSTEM,
		LOCAL_SERVICE,
		NETWORK_SERVICE,
		SPECIFIC_USER,
		APP_POOL_IDENTITY
	}
}

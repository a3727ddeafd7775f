/*
 * Two-state flag; OFF is 0 and so the default value.
 */
namespace Shared.InterProcess
{
	public enum SignalStatus
	{
		OFF,
		ON
	}
}

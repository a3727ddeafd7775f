/*
 * Declares enums for sync mode, ringer setting and stream direction.
 */
namespace AVVID.EndpointControl
{
	public enum SyncType {Synchronous,Asynchronous};
	/// <summary>
	/// Names that share a value, such as enable, cm31Enable and cm33Default at 0, cannot be told
	/// apart at run time.
	/// </summary>
	public enum RingerSettings{enable=0,
		cm31Enable=0,cm31Disable=1,
		cm33Default=0,cm33Disable=1,cm33FlashOnly=2,cm33RingOnce=3,cm33Ring=4,cm33BeepOnly=5,
		};
	public enum StreamDirection {StreamDirectionReceive=1, StreamDirectionTransmit, StreamDirectionBoth}
}

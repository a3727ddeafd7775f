/*
 * Repeats the sync and stream enums as separate types; StreamDirection values start at 1.
 */
namespace AVVID.PhoneControl
{
	public enum SyncType {Synchronous,Asynchronous};
	public enum StreamDirection {StreamDirectionReceive=1, StreamDirectionTransmit, StreamDirectionBoth}
}

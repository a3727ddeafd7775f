/*
 * Group type codes are distinct powers of two, so they combine as bits: ANNOUNCE_GROUP | ERS_GROUP
 * is 6.
 */
namespace AVVID.Groups
{
	public class GroupTypes
	{
		public const int SYN_SEND_GROUP = 1;
		public const int ANNOUNCE_GROUP = 2;
		public const int ERS_GROUP = 4;
		public const int ERS_ACTION_GROUP = 8;
		public const int HOOLER_GROUP = 16;	

		public GroupTypes()
		{
		}
	}
}

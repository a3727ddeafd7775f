namespace WebShared.Controls
{
	/// <summary>
	/// Enumerator values of PhoneListSelector column PhoneListSelectorItemType
	/// </summary>
	public enum PhoneListSelectorItemType
	{
		/// <summary>
		/// These numbers are the stored column values; renumbering changes what existing rows mean.
		/// </summary>
		Phone = 0,
		Line = 1,
		Site = 2,
	};
}

using System.Collections;
using System.Text;

namespace AVVID.XML
{
	/// <summary>
	/// An ordered list of XML items (soft keys, key items, menu items, directory entries or raw
	/// XML strings); ToString writes them one after the other.
	/// </summary>
	public class CiscoIPItemCollection
	{
		#region Private Members

		private ArrayList items = new ArrayList();

		#endregion Private Members

		#region Public Members

		public int count
		{
			get { return items.Count; }
		}

		#endregion Public Members

		#region Public Methods

		/// <summary>
		/// The position the next soft key takes: one after the items already held.
		/// </summary>
		public int NextPosition()
		{
			return items.Count + 1;
		}

		/// <summary>
		/// Only exit, back and select add a key, as in the Cisco text screen.
		/// </summary>
		public void addSoftKey(IPPhoneURLType type)
		{
			if (type == IPPhoneURLType.exit || type == IPPhoneURLType.back || type == IPPhoneURLType.select)
			{
				string name = type.ToString().Substring(0, 1).ToUpper() + type.ToString().Substring(1);
				add(string.Format("<SoftKeyItem> <Name>{0}</Name> <URL>SoftKey:{0}</URL> <Position>{1}</Position> </SoftKeyItem>", name, NextPosition()));
			}
		}

		public void add(object item)
		{
			items.Add(item);
		}

		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			foreach (object item in items)
			{
				sb.Append(item.ToString());
			}
			return sb.ToString();
		}

		#endregion Public Methods
	}
}

/*
 * A label, name and value triple, and an ordered list of such triples. The list keeps insertion
 * order and allows duplicate names. Lookup by name scans in order and returns the first match, or
 * null when there is none.
 */
using System.Collections;

namespace Shared.Licensing
{
	/// <summary>
	/// Summary description for XMLParameter.
	/// </summary>
	public class XMLParameter
	{
		public string label;
		public string name;
		public string value;

		public XMLParameter(string label, string name, string value)
		{
			this.label = label;
			this.name = name;
			this.value = value;
		}
	}

	/// <summary>
	/// Summary description for XMLParameterCollection.
	/// </summary>
	public class XMLParameterCollection
	{

		protected ArrayList xmlParameters_=new ArrayList();

		public XMLParameterCollection()
		{
		}

		public XMLParameterCollection(XMLParameter[] parameters)
		{
			// Takes the array's items in order; later changes to the array do not affect the list,
			// though the items themselves are shared.
			xmlParameters_.AddRange(parameters);
		}

		public void add(string label, string name, string value)
		{
			xmlParameters_.Add(new XMLParameter(label, name, value));
		}

		public void add(XMLParameter xmlParameter)
		{
			xmlParameters_.Add(xmlParameter);
		}

		public int count
		{
			get
			{
				return xmlParameters_.Count;
			}
		}

		public XMLParameter this[int index]
		{
			get
			{
				return (XMLParameter) xmlParameters_[index];
			}
		}

		public XMLParameter this[string xmlParameterName]
		{
			get
			{
				for (int i=0; i<xmlParameters_.Count; i++)
				{
					XMLParameter x = (XMLParameter) xmlParameters_[i];
					if (x.name == xmlParameterName )
					{
						return x;
					}
				}
				return null;
			}
		}

	}
}

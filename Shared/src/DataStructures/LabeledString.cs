/*
 * Pairs a label with a string value in public fields; ToString returns only the label.
 */
namespace Shared.DataStructures
{
	/// <summary>
	/// Summary description for LabeledString.
	/// </summary>
	public class LabeledString
	{
		public string label_;
		public string stringValue_;

		public LabeledString( string label, string stringValue)
		{
			label_		= label;
			stringValue_	= stringValue;
		}

		public override string ToString()
		{
			return label_;
		}
	}
}

/*
 * Read-only pair of a label and an int, both fixed at construction and exposed through getters;
 * ToString returns only the label, so the number stays out of any text shown for the object.
 */
namespace Shared.DataStructures
{
    /// <summary>
    /// Summary description for LabeledInt.
    /// </summary>
    public class LabeledInt
    {
        private string label_;
        private int intValue_;

        public LabeledInt( string label, int intValue)
        {
            label_      = label;
            intValue_   = intValue;
        }

        public override string ToString()
        {
            return label_;
        }

        public string label
        {
            get
            {
                return label_;
            }
        }

        public int intValue
        {
            get
            {
                return intValue_;
            }
        }
    }
}

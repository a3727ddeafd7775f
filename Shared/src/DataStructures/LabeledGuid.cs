/*
 * Pairs a text label with a Guid; ToString returns only the label, so the text shown for the
 * object is the label.
 */
using System;

namespace Shared.DataStructures
{
    /// <summary>
    /// Summary description for LabeledGuid.
    /// </summary>
    public class LabeledGuid
    {
        public string label;
        public Guid guid;

        public LabeledGuid( string label, Guid guid)
        {
            this.label = label;
            this.guid = guid;
        }

        public override string ToString()
        {
            return label;
        }
    }
}

/*
 * Holds one soft key's name, URL, position and optional URLDown value as public fields, and
 * ToString renders them as a SoftKeyItem element. The three-argument constructor leaves urldown
 * null, so no URLDown element is produced.
 */
using System;

namespace AVVID.XML
{
    /// <summary>
    /// Summary description for CiscoIPSoftKeyItem with the ability to add urlDown
    /// </summary>
    public class CiscoIPSoftKeyItem
    {
        #region Members

        #region Private Members
        #endregion Private Members

        #region Public Members
        /// <summary>
        /// All fields are public, so callers may change them after construction; ToString reads
        /// them at call time.
        /// </summary>
        public string name, url, position, urldown, urlvar;
        #endregion Public Members

        #endregion Members

        #region Constructor

        public CiscoIPSoftKeyItem(string name, string url, string position)
        {
            this.name = name;
            this.url = url;
            this.position = position;
        }

        public CiscoIPSoftKeyItem(string name, string url, string position, string urldown)
        {
            this.name = name;
            this.url = url;
            this.position = position;
            this.urldown = urldown;
        }

        #endregion Constructor

        #region Pubic Methods

        public override string ToString()
        {
            // urlvar is assigned only when urldown has text. string.Format renders a null urlvar
            // as nothing.
            if (urldown != null && !urldown.Equals(String.Empty))
            {
                urlvar = "<URLDown>" + urldown + "</URLDown>";
            }
            return string.Format("<SoftKeyItem><Name>{0}</Name><URL>{1}</URL><Position>{2}</Position>{3}</SoftKeyItem>", name, url, position, 
                urlvar);        
        }

        #endregion Public Methods
    }//end class
}

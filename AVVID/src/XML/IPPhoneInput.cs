/*
 * Base class for input screens. CreateInput returns a Cisco or Shoretel subclass built from a
 * title, prompt and URL. Subclasses add soft keys and input items and render the result with
 * toXML. The class also inherits the imediateExpire flag from CiscoIPUIXml.
 */
using System;

namespace AVVID.XML
{
	using System;
	/// <summary>
	/// Summary description for IPPhoneInput.
	/// </summary>
	public abstract class IPPhoneInput : CiscoIPUIXml, IIPPhoneCommand
    {        
        public abstract void AddSoftKey(IPPhoneURLType type);

        public abstract void AddSoftKey(string name, string url);

		/// <summary>
		/// The second argument is named param here, not url; each implementation decides how to use
		/// it.
		/// </summary>
		public abstract void AddItem(string name, string param);

        public abstract string toXML();
        
        /// <summary>
        /// Only Cisco and Shoretel are handled; MeldaLor and any other type throw.
        /// </summary>
        public static IPPhoneInput CreateInput(IPPhoneClientType _type, string title, string prompt, string url)
        {
            switch (_type) {
                case IPPhoneClientType.Cisco :
                    return new CiscoIPPhoneInput(title, prompt, url);
                case IPPhoneClientType.Shoretel :
                    return new ShoretelIPPhoneInput(title, prompt, url);
                default :
                    throw new System.Exception("Unknown IPPhoneClientType passed to CreateInput!");                    
            }    
        }        

        #region Private Members

        /// <summary>
        /// Plain backing fields for the properties below, with no checks on get or set.
        /// </summary>
        private string _title;
        private string _prompt;
        private string _url;

        #endregion Private Members

        #region Public Members

        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string prompt
        {
            get { return _prompt; }
            set { _prompt = value; }
        }

		public string url
		{
			get { return _url; }
			set { _url = value;  }
		}

        #endregion Public Members
	}
}

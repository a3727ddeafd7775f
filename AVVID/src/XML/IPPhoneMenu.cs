/*
 * Base class for menu screens, with a factory, CreateMenu, that returns the Cisco or Shoretel menu
 * for a client type and throws for any other. Subclasses keep their own item and soft key lists
 * and render them in toXML, while the title and prompt are held here. CiscoIPPhoneGraphicFileMenu
 * also derives from this class, but CreateMenu never returns one.
 */
using System;

namespace AVVID.XML
{
	using System;
	/// <summary>
	/// Summary description for IPPhoneMenu.
	/// </summary>
	public abstract class IPPhoneMenu : CiscoIPUIXml, IIPPhoneCommand
	{

        public abstract void AddSoftKey(IPPhoneURLType type);

        public abstract void AddSoftKey(string name, string url);

    	public abstract void AddItem(string name, string url);
    
        public abstract string toXML();

        public static IPPhoneMenu CreateMenu(IPPhoneClientType _type, string title, string prompt)
        {
            switch (_type) {
                case IPPhoneClientType.Cisco :
                    return new CiscoIPPhoneMenu(title, prompt);
                case IPPhoneClientType.Shoretel :
                    return new ShoretelIPPhoneMenu(title, prompt);
                default :
                    // IPPhoneClientType.MeldaLor has no case here, so asking for its menu throws.
                    throw new System.Exception("Unknown IPPhoneClientType passed to CreateMenu!");                    
            }    
             
        }//end CreateMenu        

        #region Private Members

        private string _title;
        private string _prompt;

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

        #endregion Public Members
	}
}

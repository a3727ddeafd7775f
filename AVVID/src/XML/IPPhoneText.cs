/*
 * Base class for text screens. Two factories pick the subclass by client type, and subclasses add
 * soft keys and items and render toXML. CreateText covers three client types, while
 * CreateTextWithFocus accepts only IPPhoneClientType.Cisco. The title, prompt, text and the two
 * focus values are held in properties here, which subclasses read and change. The Cisco text
 * classes shorten prompt in place when rendering.
 */
using System;
using System.Web.UI.WebControls;


namespace AVVID.XML
{
	/// <summary>
	/// Summary description for IPPhoneText.
	/// </summary>
	public abstract class IPPhoneText : IIPPhoneCommand
    {
        /// <summary>
        /// Cisco, Shoretel and MeldaLor are supported; any other type throws.
        /// </summary>
        public static IPPhoneText CreateText(IPPhoneClientType _type, string title, string prompt, string text)
        {
            switch (_type) {
                case IPPhoneClientType.Cisco :
                    return new CiscoIPPhoneText(title, prompt, text);
                case IPPhoneClientType.Shoretel :
                    return new ShoretelIPPhoneText(title, prompt, text);
                case IPPhoneClientType.MeldaLor :
                    return new SADesktopText(title, prompt, text);
                default :
                    throw new System.Exception("Unknown IPPhoneClientType passed to CreateText!");                    
            }    
        }//end CreateText

        /// <summary>
        /// The focus values go to CiscoIPPhoneTextWithFocus, which stores them in the
        /// onAppFocusLost and onAppFocusGained properties read by its toXML.
        /// </summary>
        public static IPPhoneText CreateTextWithFocus(IPPhoneClientType _type, string title, string prompt, string text, string onAppFocusLost, string onAppFocusGained)
        {
            switch (_type)
            {
                case IPPhoneClientType.Cisco:
                    return new CiscoIPPhoneTextWithFocus(title, prompt, text, onAppFocusLost, onAppFocusGained);
                default:
                    throw new System.Exception("Unknown IPPhoneClientType passed to CreateTextWithFocus, this is Cisco only!");
            }
        
        }

        public abstract void AddSoftKey(IPPhoneURLType type);

        public abstract void AddSoftKey(string name, string url);

        public abstract void AddItem(string name, string url);
    
        public abstract string toXML();

        #region Private Members

        private string _title;
        private string _prompt;
        private string _text;
        /// <summary>
        /// CiscoIPPhoneText never sets the two focus fields, so for that class they stay null.
        /// </summary>
        private string _onAppFocusLost;
        private string _onAppFocusGained;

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

        public string text
        {
            get { return _text; }
            set { _text = value; }
        }

        public string onAppFocusLost
        {
            get { return _onAppFocusLost; }
            set { _onAppFocusLost = value; }
        }

        public string onAppFocusGained
        {
            get { return _onAppFocusGained; }
            set { _onAppFocusGained = value; }
        }

        #endregion Public Members
	}
}

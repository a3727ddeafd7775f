/*
 * Base class for image-file screens. The CreateImageFile factory picks a subclass by client type
 * and passes it the title, prompt, screen location and image URL, which are kept in the properties
 * declared here. Subclasses must provide both abstract AddSoftKey forms and toXML. The urlDown
 * form is optional and throws unless overridden, and AddItem always throws.
 */
using System;

namespace AVVID.XML
{
	using System;
	/// <summary>
	/// Summary description for IPPhoneImageFile.
	/// </summary>
	public abstract class IPPhoneImageFile : IIPPhoneCommand
    {        
        public abstract void AddSoftKey(IPPhoneURLType type);

        public abstract void AddSoftKey(string name, string url);

        public virtual void AddSoftKey(string name, string url, string urlDown)
        {
            // A subclass that doesn't override this fails at run time rather than at compile time,
            // so calls with urlDown depend on the concrete type.
            throw new System.NotImplementedException("AddSoftKey(string name, string url, string urlDown) must be implemented in the inherited class if you wish to use it.");
        }

        /// <summary>
        /// Neither virtual nor abstract, so a subclass can't override it, and every call through
        /// this type throws.
        /// </summary>
        public void AddItem(string name, string url)
        {
            throw new Exception("AddItem not implemented and not applicable for IPPhoneImageFile!");
        }            

        public abstract string toXML();            

        /// <summary>
        /// locationX and locationY pass through unchanged as ints; IPPhoneClientType.MeldaLor maps
        /// to SADesktopImageFile.
        /// </summary>
        public static IPPhoneImageFile CreateImageFile(IPPhoneClientType _type, string title, string prompt, int locationX, int locationY, string url)
        {
            switch (_type) {
                case IPPhoneClientType.Cisco :
                    return new CiscoIPPhoneImageFile(title, prompt, locationX, locationY, url);
                case IPPhoneClientType.Shoretel :
                    return new ShoretelIPPhoneImageFile(title, prompt, locationX, locationY, url);
                case IPPhoneClientType.MeldaLor :
                    return new SADesktopImageFile(title, prompt, locationX, locationY, url);
                default :
                    throw new System.Exception("Unknown IPPhoneClientType passed to CreateInput!");                    
            }    
        }        

        #region Private Members

        private string _title;
        private string _prompt;
        private string _url;
        /// <summary>
        /// No factory argument sets this; it stays null until assigned through onAppClosed.
        /// </summary>
        private string _onAppClosed;
        private int _locationX;
        private int _locationY;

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

        public string onAppClosed
        {
            get { return _onAppClosed; }
            set { _onAppClosed = value; }
        }

        public int locationX
        {
            get { return _locationX; }
            set { _locationX = value; }
        }

        public int locationY
        {
            get { return _locationY; }
            set { _locationY = value; }
        }
        #endregion Public Members
	}
}

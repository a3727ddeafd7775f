/*
 * Base class for execute commands. Its factory, CreateExecute, picks the concrete class from the
 * client type, and subclasses supply item adding (with or without a priority) and toXML.
 */
using System;

namespace AVVID.XML
{
	using System;
	/// <summary>
	/// Summary description for IPPhoneExecute.
	/// </summary>
	public abstract class IPPhoneExecute : IIPPhoneCommand
    {
        public static IPPhoneExecute CreateExecute(IPPhoneClientType _type)
        {
            switch (_type) {
                case IPPhoneClientType.Cisco :
                    return new CiscoIPPhoneExecute();
                case IPPhoneClientType.Shoretel :
                    return new ShoretelIPPhoneExecute();
                case IPPhoneClientType.MeldaLor :
                    return new SADesktopExecute();
                default :
                    // Any client type without a case, including enum values added later, throws
                    // here instead of returning null.
                    throw new Exception("Unknown IPPhoneClientType passed to CreateExecute!");                    
            }    
        }

        public abstract void AddItem(string name, string url, int priority);
        public abstract void AddItem(string name, string url);

        public abstract string toXML();                 

	}
}

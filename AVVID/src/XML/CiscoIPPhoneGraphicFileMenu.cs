/*
 * Builds the XML for a graphic menu on a Cisco IP phone. The title, prompt and image URL come from
 * the constructor, and menu items and soft keys are added later through the Add methods. toXML
 * joins all of them into one string. Each soft key is numbered from the collection's NextPosition
 * at the moment it is added, so the order of calls decides the numbering. Both collections are
 * public and are state shared between the Add methods and toXML, so toXML can be called again
 * after more items are added.
 */
namespace AVVID.XML
{
	/// <summary>
	/// Summary description for IPPhoneGraphicFileMenu.
	/// </summary>
	public class CiscoIPPhoneGraphicFileMenu : IPPhoneMenu
	{      
        #region Constructor

        public CiscoIPPhoneGraphicFileMenu(string title, string prompt, string imageUrl)
        {            
            // Both collections must exist before any Add call, since every Add method writes into
            // them directly.
            softKeyItemCollection = new CiscoIPItemCollection();
            menuItemCollection = new CiscoIPItemCollection();
            this.title = title;
            this.prompt = prompt;
            this.imageUrl = imageUrl;
        }

        #endregion Constructor

        #region IPhoneCommand Members

        public override void AddSoftKey(IPPhoneURLType type)
        {
            // The position is requested before the switch, so it is taken even for next and
            // unrecognized types, which add nothing.
            int position = softKeyItemCollection.NextPosition();
            switch (type)
            {
                case IPPhoneURLType.exit:
                    // Built-in keys are stored as ready-made XML strings, not as
                    // CiscoIPSoftKeyItem objects. For example, if NextPosition returns 3 for an
                    // exit key, it renders with Position 3.
                    softKeyItemCollection.add(
                           string.Format("<SoftKeyItem> <Name>Exit</Name> <URL>SoftKey:Exit</URL> <Position>{0}</Position> </SoftKeyItem>", position));
                    break;
                case IPPhoneURLType.back:
                    softKeyItemCollection.add(
                        string.Format("<SoftKeyItem> <Name>Back</Name> <URL>SoftKey:Back</URL> <Position>{0}</Position> </SoftKeyItem>", position));
                    break;
                case IPPhoneURLType.select:
                    softKeyItemCollection.add(
                        string.Format("<SoftKeyItem> <Name>Select</Name> <URL>SoftKey:Select</URL> <Position>{0}</Position> </SoftKeyItem>", position));
                    break;
                case IPPhoneURLType.next:
                    break;
                default:
                    break;
            }        
        }//end addSelectSoftKey

        public override void AddSoftKey(string name, string url)
        {            
            int position = softKeyItemCollection.NextPosition();
            CiscoIPSoftKeyItem item = new CiscoIPSoftKeyItem(name, url, position.ToString());
            softKeyItemCollection.add(item);           
        }//end add select sofkey   

        public override void AddItem(string name, string url)
        {
            // Menu items carry no position of their own.
            CiscoIPMenuItem item = new CiscoIPMenuItem(name, url);
            menuItemCollection.add(item);
        }//end AddItem

        public override string toXML()
        {                  
            // LocationX and LocationY are always 0. Menu items are written before soft keys inside
            // the root element, whatever order the Add calls were made in.
            return string.Format("<CiscoIPPhoneGraphicFileMenu><Title>{0}</Title><Prompt>{1}</Prompt><LocationX>0</LocationX><LocationY>0</LocationY><URL>{2}</URL>{3}{4}</CiscoIPPhoneGraphicFileMenu>",
                    title, prompt, imageUrl, menuItemCollection.ToString(), softKeyItemCollection.ToString());
        }//end toXml
		

        #endregion IPhoneCommand Members
        #region Members
        public CiscoIPItemCollection softKeyItemCollection;
        public CiscoIPItemCollection menuItemCollection;
        
        /// <summary>
        /// Set only by the constructor and written into the URL element.
        /// </summary>
        private string imageUrl;

        #endregion Members
	}//end class
}//end namespace

/*
 * Builds the same text screen as CiscoIPPhoneText, adding focus callbacks. The root element
 * carries a fixed appId and the onAppFocusLost and onAppFocusGained values from the constructor,
 * alongside the title, prompt, text, key items and soft keys. The Add methods fill two
 * collections, and toXML joins them with the stored fields in one pass. Each toXML call cuts
 * prompt to 32 characters and writes the result back into prompt.
 */
namespace AVVID.XML
{
    /// <summary>
    /// Summary description for CiscoIPPhoneText_Focus
    /// </summary>
    public class CiscoIPPhoneTextWithFocus : IPPhoneText
    {

        private CiscoIPItemCollection softKeyItemCollection;
        private CiscoIPItemCollection keyItemCollection;    
    
        /// <summary>
        /// The two focus values are stored as given and placed unchanged into attributes of the
        /// root element by toXML.
        /// </summary>
        public CiscoIPPhoneTextWithFocus(string title, string prompt, string text, string onAppFocusLost, string onAppFocusGained)
        {
            this.title = title;	
            this.prompt = prompt;
            this.text = text;

            softKeyItemCollection = new CiscoIPItemCollection();
            keyItemCollection = new CiscoIPItemCollection();

            this.onAppFocusLost = onAppFocusLost;
            this.onAppFocusGained = onAppFocusGained;

        }//end CiscoIPPhoneText

        /// <summary>
        /// The key's number comes from the collection's next position, and urlDown adds a URLDown
        /// element when it has text.
        /// </summary>
        public void AddSoftKey(string name, string url, string urlDown)
        {
            int position = softKeyItemCollection.NextPosition();
            CiscoIPSoftKeyItem item = new CiscoIPSoftKeyItem(name, url, position.ToString(), urlDown);
            softKeyItemCollection.add(item);   	        
        }//end AddSoftKey
        
        /// <summary>
        /// Uses the caller's position; the collection's counter is not consulted.
        /// </summary>
        public void AddSoftKey(string name, string url, string position, string urlDown)
        {	        
            CiscoIPSoftKeyItem item = new CiscoIPSoftKeyItem(name, url, position.ToString(), urlDown);
            softKeyItemCollection.add(item);   	        
        }//end AddSoftKey

        /// <summary>
        /// Key items take no position.
        /// </summary>
        public void AddKeyItem(string name, string url, string urlDown)
        {
            CiscoIPKeyItem keyItem = new CiscoIPKeyItem(name, url, urlDown);
            keyItemCollection.add(keyItem);
        }

        public void AddKeyItem(string name, string url)
        {
            CiscoIPKeyItem item = new CiscoIPKeyItem(name, url);	        
            keyItemCollection.add(item);
        }

        public override void AddSoftKey(IPPhoneURLType type)
        {
            // The position is requested before the switch, even for next and unrecognized types
            // that add nothing.
            int position = softKeyItemCollection.NextPosition();
            switch(type) 
            {
                case IPPhoneURLType.exit:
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

        public override void AddSoftKey(string name, string url )
        {
                       
            int position = softKeyItemCollection.NextPosition();
            CiscoIPSoftKeyItem item = new CiscoIPSoftKeyItem(name, url, position.ToString());
            softKeyItemCollection.add(item);   	                   
        }//end add select sofkey  

        /// <summary>
        /// Accepted but ignored, since this screen has no menu item list.
        /// </summary>
        public override void AddItem(string name, string url)
        {
        }//end AddItem

        public override string toXML()
        {
            // Example: a 50-character prompt is cut to its first 32 characters, and the shortened
            // value is kept. A null prompt fails at this check.
            if (prompt.Length > 32)
            {
                prompt = prompt.Substring(0, 32);
            }
            // The root element is still named CiscoIPPhoneText; only its attributes tell it apart
            // from the plain text screen. Key items come before soft keys.
            return string.Format("<CiscoIPPhoneText appId=\"SA-Announce\" onAppFocusLost=\"{0}\" onAppFocusGained=\"{1}\" ><Title>{2}</Title><Prompt>{3}</Prompt><Text>{4}</Text>{5}{6}</CiscoIPPhoneText>", 
                    onAppFocusLost, onAppFocusGained, title, prompt, text, keyItemCollection.ToString(), softKeyItemCollection.ToString());
        }//end toXml
    }//end class
}

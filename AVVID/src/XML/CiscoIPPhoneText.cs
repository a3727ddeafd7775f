/*
 * Builds a Cisco IP phone text screen. The title, prompt and body text come from the constructor,
 * and key items and soft keys are gathered by the Add methods. toXML joins them into one
 * CiscoIPPhoneText element. A soft key either takes the next free position from its collection or,
 * in one overload, a position the caller supplies; key items have no position. toXML cuts prompt
 * to 32 characters and stores the shortened value back, so later reads of prompt see the cut
 * string.
 */
namespace AVVID.XML
{
    /// <summary>
    /// Summary description for CiscoIPPhoneText
    /// </summary>
    public class CiscoIPPhoneText : IPPhoneText
    {

        /// <summary>
        /// Soft keys and key items live in separate collections and are rendered as two separate
        /// runs in the output.
        /// </summary>
        private CiscoIPItemCollection softKeyItemCollection;
        private CiscoIPItemCollection keyItemCollection;    
    
        public CiscoIPPhoneText(string title, string prompt, string text)
        {
            this.title = title;	
            this.prompt = prompt;
            this.text = text;

            softKeyItemCollection = new CiscoIPItemCollection();
            keyItemCollection = new CiscoIPItemCollection();

        }//end CiscoIPPhoneText

        /// <summary>
        /// The soft key gets a URLDown element only when urlDown is neither null nor empty.
        /// </summary>
        public void AddSoftKey(string name, string url, string urlDown)
        {
            int position = softKeyItemCollection.NextPosition();
            CiscoIPSoftKeyItem item = new CiscoIPSoftKeyItem(name, url, position.ToString(), urlDown);
            softKeyItemCollection.add(item);   	        
        }//end AddSoftKey
        
        /// <summary>
        /// Uses the caller's position as given and never asks the collection for one, so nothing
        /// keeps it from repeating a position already in use.
        /// </summary>
        public void AddSoftKey(string name, string url, string position, string urlDown)
        {	        
            CiscoIPSoftKeyItem item = new CiscoIPSoftKeyItem(name, url, position.ToString(), urlDown);
            softKeyItemCollection.add(item);   	        
        }//end AddSoftKey

        /// <summary>
        /// Key items are not numbered; CiscoIPKeyItem receives only the name, the URL and an
        /// optional urlDown.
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
            // The position is taken before the switch, so next and unrecognized types still
            // request one while adding nothing.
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
        /// Has no effect, because this text screen keeps no menu item list.
        /// </summary>
        public override void AddItem(string name, string url)
        {
        }//end AddItem

        public override string toXML()
        {
            // Example: a 40-character prompt becomes its first 32 characters, and a prompt of 32
            // or fewer is left as is. prompt must not be null here, since Length is read directly.
            if (prompt.Length > 32)
            {
                prompt = prompt.Substring(0, 32);
            }
            // Key items are written before soft keys.
            return string.Format("<CiscoIPPhoneText><Title>{0}</Title><Prompt>{1}</Prompt><Text>{2}</Text>{3}{4}</CiscoIPPhoneText>",
                    title, prompt, text, keyItemCollection.ToString(), softKeyItemCollection.ToString());
        }//end toXml
    }//end class
}

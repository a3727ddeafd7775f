using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace NorviTix
{
    /// <summary>
    /// This helper class contains various miscellaneous methods to support the API
    /// </summary>
    public static class STPAPIHelperMisc
    {
        /// <summary>
        /// This method translates a Model Code into a Product Name
        /// </summary>
        /// <param name="ModelCode"></param>
        /// <returns></returns>
        public static string ModelName(string ModelCode)
        {
            // Unknown codes come back unchanged, so the result can always be passed on to
            // IsColorModel and the display-size methods, which accept either a code or a product
            // name.
            switch (ModelCode)
            {
                case "S0":
                    return "IP110";
                case "S01":
                    return "IP115";
                case "S1":
                    return "IP210";
                case "S2":
                    return "IP530";
                case "S12":
                    return "IP212";
                case "SEV":
                    return "IP230";
                case "S6":
                    return "IP560";
                case "S6G":
                    return "IP560g";
                case "S6C":
                    return "IP565";
                case "S36":
                    return "IP265";
                default:
                    return ModelCode;
            }
        }

        /// <summary>
        /// This method will return true if the model is a color model
        /// </summary>
        /// <param name="ModelCodeOrName"></param>
        /// <returns></returns>
        public static bool IsColorModel(string ModelCodeOrName)
        {
            // Accepts both the model code and the product name, so it works on the raw code or on
            // ModelName's result. Any other string, including an unknown one, counts as
            // monochrome.
            switch (ModelCodeOrName)
            {
                case "S6C":
                case "IP565":
                case "S36":
                case "IP265":
                    return true;
            }
            return false;
        }

        /// <summary>
        /// This method returns the number of display rows this product has
        /// </summary>
        /// <param name="ModelCodeOrName"></param>
        /// <returns></returns>
        public static int NrDisplayLines(string ModelCodeOrName)
        {
            // Each model is listed under both its code and its product name. Models with no text
            // display, and unknown models, give 0, so callers should treat 0 as "no rows" and not
            // divide by it.
            switch (ModelCodeOrName)
            {
                case "S0":
                case "IP110":
                    return 1;
                case "S01":
                case "IP115":
                    return 0;
                case "S1":
                case "IP210":
                    return 0;
                case "S12":
                case "IP212":
                    return 8;
                case "SEV":
                case "IP230":
                    return 3;
                case "S2":
                case "IP530":
                case "S6":
                case "IP560":
                case "S6G":
                case "IP560g":
                    return 4;
                case "S6C":
                case "IP565":
                    return 6;
                case "S36":
                case "IP265":
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// This method returns the number of display columns this product has
        /// </summary>
        /// <param name="ModelCodeOrName"></param>
        /// <returns></returns>
        public static int NrDisplayColumns(string ModelCodeOrName)
        {
            // Keep the code and name pairs in step with NrDisplayLines, so that rows and columns
            // always describe the same model.
            switch (ModelCodeOrName)
            {
                case "S0":
                case "IP110":
                    return 16;
                case "S01":
                case "IP115":
                    return 0;
                case "S1":
                case "IP210":
                    return 0;
                case "S12":
                case "IP212":
                    return 13;
                case "SEV":
                case "IP230":
                    return 20;
                case "S2":
                case "IP530":
                case "S6":
                case "IP560":
                case "S6G":
                case "IP560g":
                    return 26;
                case "S6C":
                case "IP565":
                    return 26;
                case "S36":
                case "IP265":
                    return 26;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// This method returns the maximum number of characters of display text this product has
        /// </summary>
        /// <param name="ModelCodeOrName"></param>
        /// <returns></returns>
        public static int MaxDisplayText(string ModelCodeOrName)
        {
            // Unknown and display-less models give 0. Callers that clip text to this length will
            // send an empty string for them.
            switch (ModelCodeOrName)
            {
                case "S0":
                case "IP110":
                    return 48;
                case "S01":
                case "IP115":
                    return 0;
                case "S1":
                case "IP210":
                    return 0;
                case "S12":
                case "IP212":
                    // 13 columns by 8 rows gives 104 characters.
                    return 13*8; // Display columns * rows
                case "SEV":
                case "IP230":
                    // 20 columns by 3 rows gives 60 characters.
                    return 20*3; // Display columns * rows
                case "S2":
                case "IP530":
                case "S6":
                case "IP560":
                case "S6G":
                case "IP560g":
                    // The larger models get a fixed limit of 4000 characters rather than rows
                    // times columns (4 x 26 = 104), because their text is not held to one
                    // screenful.
                    return 4000;
                case "S6C":
                case "IP565":
                    return 4000;
                case "S36":
                case "IP265":
                    return 4000;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// This class is the main STPAPI class. All STPAPI screen objects inherit from it. It stores the common PAPI elements.
    /// </summary>
    public class STPAPIObject
    {
        /// <summary>
        /// AddSoftKey ignores keys beyond this count without any error, and the XML numbers the
        /// kept keys 1 to 8.
        /// </summary>
        private const int MAX_SOFTKEYS = 8;
        internal const string xmlHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";

        public enum eSTPAPIObjectExclusivityTypes
        {
            excNormal,
            excBlock,
            excBlockTimed
        };
        string style;
        eSTPAPIObjectExclusivityTypes exclusivityType;
        /// <summary>
        /// Used when a caller never sets an interval. exclusivityXML always writes an interval,
        /// even for the Normal type.
        /// </summary>
        int exclusivityInterval = 60;
        string title;
        string prompt;
        STPAPISoftKeyObject[] softKeys;
        int nrSoftKeys;

        /// <summary>
        /// default constructor
        /// </summary>
        public STPAPIObject()
        {
            
        }

        /// <summary>
        /// constructor with title and prompt
        /// </summary>
        /// <param name="theTitle"></param>
        /// <param name="thePrompt"></param>
        public STPAPIObject(string theTitle, string thePrompt)
        {
            title = theTitle;
            prompt = thePrompt;
        }

        /// <summary>
        /// constructor with title and prompt and style
        /// </summary>
        /// <param name="theTitle"></param>
        /// <param name="thePrompt"></param>
        /// <param name="theStyle"></param>
        public STPAPIObject(string theTitle, string thePrompt, string theStyle)
        {
            title = theTitle;
            prompt = thePrompt;
            style = theStyle;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="orig"></param>
        internal STPAPIObject(STPAPIObject orig)
        {
            // copy simple types
            title = orig.title;
            prompt = orig.prompt;
            style = orig.style;
            exclusivityType = orig.exclusivityType;
            exclusivityInterval = orig.exclusivityInterval;

            // copy softkeys
            for (int i = 0; i < orig.nrSoftKeys; ++i)
            {
                // Goes through AddSoftKey, so the copy rebuilds its own array and count and keeps
                // the same limit of MAX_SOFTKEYS.
                AddSoftKey(new STPAPISoftKeyObject(orig.softKeys[i]));
            }
        }

        /// <summary>
        /// Title attribute
        /// </summary>
        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        /// <summary>
        /// Prompt attribute
        /// </summary>
        public string Prompt
        {
            get { return prompt; }
            set { prompt = value; }
        }

        /// <summary>
        /// Style attribute
        /// </summary>
        public string Style
        {
            get { return style; }
            set { style = value; }
        }

        /// <summary>
        /// Exclusitivity Type attribute
        /// </summary>
        public eSTPAPIObjectExclusivityTypes ExclusivityType
        {
            get { return exclusivityType; }
            set { exclusivityType = value; }
        }

        /// <summary>
        /// Exclusivity Interval attribute
        /// </summary>
        public int ExclusivityInterval
        {
            get { return exclusivityInterval; }
            set { exclusivityInterval = value; }
        }

        /// <summary>
        /// number of SoftKeys already added
        /// </summary>
        public int NrSoftKeys
        {
            get { return nrSoftKeys; }
        }

        /// <summary>
        /// Adds a SoftKey
        /// </summary>
        /// <param name="theSoftKey"></param>
        public void AddSoftKey(STPAPISoftKeyObject theSoftKey)
        {
            // The array is created on the first add, so an object with no soft keys keeps a null
            // array. nrSoftKeys (0) is what guards reads, not the array.
            if (softKeys == null)
                softKeys = new STPAPISoftKeyObject[MAX_SOFTKEYS];
            // Once MAX_SOFTKEYS keys are held, further keys are dropped without notice. Check
            // NrSoftKeys if that matters.
            if (nrSoftKeys < MAX_SOFTKEYS)
                softKeys[nrSoftKeys++] = theSoftKey;
        }

        /// <summary>
        /// Returns the XML of the STPAPIObject. In this base class it returns null, but the subclasses will implement it.
        /// </summary>
        /// <returns></returns>
        public virtual string toXML()
        {
            // The base class is only a template that holds the shared settings. Each screen type
            // is built from it through a create method, which copies those settings, and supplies
            // its own XML.
            return null;
        }

        /// <summary>
        /// Creates a Text STPAPIObject and returns it as an STPAPITextObject
        /// </summary>
        /// <param name="theText"></param>
        /// <returns></returns>
        public STPAPITextObject createPAPITextObject(string theText)
        {
            // The new object copies this template's title, prompt, style, exclusivity and soft
            // keys when it is created. Later changes to the template do not reach it.
            return new STPAPITextObject(this, theText);
        }

        /// <summary>
        /// Creates an Image STPAPIObject and returns it as an STPAPIImageObject
        /// </summary>
        /// <param name="theImage"></param>
        /// <returns></returns>
        public STPAPIImageObject createPAPIImageObject(string theImage)
        {
            return new STPAPIImageObject(this, theImage);
        }

        /// <summary>
        /// Creates an Image STPAPIObject and returns it as an STPAPIImageObject, with x and y coordinate
        /// </summary>
        /// <param name="theImage"></param>
        /// <returns></returns>
        public STPAPIImageObject createPAPIImageObject(string theImage, int x, int y)
        {
            return new STPAPIImageObject(this, theImage, x, y);
        }

        /// <summary>
        /// Creates an Input STPAPIObject and returns it as an STPAPIInputObject
        /// </summary>
        /// <param name="theTargetUrl"></param>
        /// <returns></returns>
        public STPAPIInputObject createPAPIInputObject(string theTargetUrl)
        {
            return new STPAPIInputObject(this, theTargetUrl);
        }

        /// <summary>
        /// Creates a Menu STPAPIObject and returns it as an STPAPIMenuObject
        /// </summary>
        /// <returns></returns>
        public STPAPIMenuObject createPAPIMenuObject()
        {
            return new STPAPIMenuObject(this);
        }

        /// <summary>
        /// Creates a List STPAPIObject and returns it as an STPAPIListObject
        /// </summary>
        /// <param name="theTargetUrl"></param>
        /// <returns></returns>
        public STPAPIListObject createPAPIListObject(string theTargetUrl)
        {
            return new STPAPIListObject(this, theTargetUrl);
        }

        /// <summary>
        /// This method returns the Style portion of the XML string
        /// </summary>
        /// <returns></returns>
        internal string styleXML()
        {
            // Returns null when no style is set. String concatenation in the callers turns null
            // into nothing, so the element is simply left out.
            string xml = null;
            if (style != null)
                xml = "<Style>\"" + SecurityElement.Escape(style) + "\"</Style>";
            return xml;
        }

        /// <summary>
        /// This method returns the Title portion of the XML string
        /// </summary>
        /// <returns></returns>
        internal string titleXML()
        {
            string xml = null;
            if (title != null)
                xml = "<Title>" + SecurityElement.Escape(title) + "</Title>";
            return xml;
        }

        /// <summary>
        /// This method returns the Prompt portion of the XML string
        /// </summary>
        /// <returns></returns>
        internal string promptXML()
        {
            string xml = null;
            if (prompt != null)
                xml = "<Prompt>" + SecurityElement.Escape(prompt) + "</Prompt>";
            return xml;
        }

        /// <summary>
        /// Always produces an element, whether or not exclusivity was ever set. The default enum
        /// value excNormal gives "Normal".
        /// </summary>
        internal string exclusivityXML()
        {
            string type;
            if (exclusivityType == eSTPAPIObjectExclusivityTypes.excBlock)
                type = "Block";
            else if (exclusivityType == eSTPAPIObjectExclusivityTypes.excBlockTimed)
                type = "Block Timed";
            else
                type = "Normal";
            // With the defaults this gives
            // <Exclusive><Interval>60</Interval><Type>Normal</Type></Exclusive>.
            return "<Exclusive><Interval>" + exclusivityInterval + "</Interval><Type>" + type + "</Type></Exclusive>";
        }

        /// <summary>
        /// This method returns the Softkeys portion of the XML string
        /// </summary>
        /// <returns></returns>
        internal string softKeysXML()
        {
            // Stays null when there are no soft keys, so a screen without keys gets no SoftKeyItem
            // elements.
            string xml = null;
            for (int i = 0; i < nrSoftKeys; ++i)
                xml += "<SoftKeyItem>" + softKeys[i].toXML()  + "<Position>" + (i+1) + "</Position></SoftKeyItem>";
            return xml;
        }
    }

    /// <summary>
    /// This class contains the STPAPITextObject and is built on top of STPAPIObject
    /// </summary>
    public class STPAPITextObject : STPAPIObject
    {
        string text;

        /// <summary>
        /// This will return a STPAPITextObject. Only accesible through STPAPIObject.createPAPITextObject()
        /// </summary>
        /// <param name="theText"></param>
        internal STPAPITextObject(STPAPIObject baseObject, string theText)
            : base(baseObject)
        {
            text = theText;
        }

        /// <summary>
        /// Text attribute
        /// </summary>
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// This will return the XML string for a text object
        /// </summary>
        /// <returns></returns>
        public override string toXML()
        {
            // Element order is style, exclusivity, title, text, prompt, soft keys.
            // SecurityElement.Escape returns null for a null text, which leaves an empty Text
            // element.
            return xmlHeader + "<PapiText>" + styleXML() + exclusivityXML() + titleXML() + "<Text>" + SecurityElement.Escape(text) + "</Text>" + promptXML() + softKeysXML() + "</PapiText>";
        }
    }

        
    /// <summary>
    /// This class contains the STPAPIImageObject and is built on top of STPAPIObject
    /// </summary>
    public class STPAPIImageObject : STPAPIObject
    {
        string image;
        int xLoc;
        int yLoc;

        /// <summary>
        /// This will return a STPAPIObject. Only accesible through STPAPIObject.createPAPIImageObject()
        /// </summary>
        /// <param name="theImage"></param>
        internal STPAPIImageObject(STPAPIObject baseObject, string theImage)
            : base(baseObject)
        {
            image = theImage;
        }

        /// <summary>
        /// This will return a STPAPIObject. Only accesible through STPAPIObject.createPAPIImageObject()
        /// </summary>
        /// <param name="theImage"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        internal STPAPIImageObject(STPAPIObject baseObject, string theImage, int x, int y)
            : base(baseObject)
        {
            image = theImage;
            xLoc = x;
            yLoc = y;
        }

        /// <summary>
        /// Image attribute
        /// </summary>
        public string Image
        {
            get { return image; }
            set { image = value; }
        }

        /// <summary>
        /// X attribute
        /// </summary>
        public int X
        {
            get { return xLoc; }
            set { xLoc = value; }
        }

        /// <summary>
        /// Y attribute
        /// </summary>
        public int Y
        {
            get { return yLoc; }
            set { yLoc = value; }
        }

        /// <summary>
        /// This will return the XML string for an image file object
        /// </summary>
        /// <returns></returns>
        public override string toXML()
        {
            // Location is always written and is 0,0 when the one-argument constructor was used.
            // The image reference is written as href="..." inside the Image element.
            return xmlHeader + "<PapiImage>" + styleXML() + exclusivityXML() + titleXML() + "<LocationX>" + xLoc + "</LocationX><LocationY>" + yLoc +
                "</LocationY><Image>href=\"" + SecurityElement.Escape(image) + "\"</Image>" + promptXML() + softKeysXML() + "</PapiImage>";
        }
    }

    /// <summary>
    /// This class contains the STPAPIInputObject and is built on top of STPAPIObject
    /// </summary>
    public class STPAPIInputObject : STPAPIObject
    {
        public const int MAX_INPUTITEMS = 4;
        string targetUrl;
        STPAPIInputItem[] inputItems;
        int nrInputItems;

        /// <summary>
        /// This will return a STPAPIInputObject. Only accesible through STPAPIObject.createPAPIInputObject()
        /// </summary>
        /// <param name="theTargetUrl"></param>
        internal STPAPIInputObject(STPAPIObject baseObject, string theTargetUrl)
            : base(baseObject)
        {
            // The URL is written into the XML only when toXML runs, so it can still be changed
            // through TargetUrl until then.
            targetUrl = theTargetUrl;
        }

        /// <summary>
        /// TargetUrl Attribute
        /// </summary>
        public string TargetUrl
        {
            get { return targetUrl; }
            set { targetUrl = value; }
        }

        public int NrInputItems
        {
            get { return nrInputItems; }
        }

        /// <summary>
        /// This will add and input item to the input object
        /// </summary>
        /// <param name="theInputItem"></param>
        public void AddInputItem(STPAPIInputItem theInputItem)
        {
            // As with soft keys, the array appears on the first add and items beyond
            // MAX_INPUTITEMS are dropped without notice.
            if (inputItems == null)
                inputItems = new STPAPIInputItem[MAX_INPUTITEMS];
            if (nrInputItems < MAX_INPUTITEMS)
                inputItems[nrInputItems++] = theInputItem;
        }
       
        /// <summary>
        /// This will return the XML string for an Input Object
        /// </summary>
        /// <returns></returns>
        public override string toXML()
        {
            // Unlike the text screen, the prompt comes before the URL and the input items.
            string xml = xmlHeader + "<PapiInput>" + styleXML() + exclusivityXML() + titleXML()  + promptXML() + "<URL>" + SecurityElement.Escape(targetUrl) + "</URL>";

            // Items are written in the order they were added, between the URL and the soft keys.
            for (int i = 0; i < nrInputItems; ++i)
                xml += inputItems[i].toXML();

            xml += softKeysXML() + "</PapiInput>";

            return xml;
        }
    }


    /// <summary>
    /// This class contains the STPAPIMenuObject and is built on top of STPAPIObject
    /// </summary>
    public class STPAPIMenuObject : STPAPIObject
    {
        public const int MAX_MENUITEMS = 9;
        STPAPIMenuItem[] menuItems;
        int nrMenuItems;
       
        /// <summary>
        /// This will return a STPAPIMenuObject. Only accesible through STPAPIObject.createPAPIMenuObject()
        /// </summary>
        internal STPAPIMenuObject(STPAPIObject baseObject)
            : base(baseObject)
        {
        }

        public int NrMenuItems
        {
            get { return nrMenuItems; }
        }

        /// <summary>
        /// This will add a menuitem to the menu object
        /// </summary>
        /// <param name="theMenuItem"></param>
        public void AddMenuItem(STPAPIMenuItem theMenuItem)
        {
            if (menuItems == null)
                menuItems = new STPAPIMenuItem[MAX_MENUITEMS];
            // Items beyond MAX_MENUITEMS (9) are dropped without notice.
            if (nrMenuItems < MAX_MENUITEMS)
                menuItems[nrMenuItems++] = theMenuItem;
        }

        /// <summary>
        /// This will return the XML string for a Menu Object
        /// </summary>
        /// <returns></returns>
        public override string toXML()
        {
            // A menu has no URL of its own. Each menu item carries its own URL.
            string xml = xmlHeader + "<PapiMenu>" + styleXML() + exclusivityXML() + titleXML() + promptXML();

            for (int i = 0; i < nrMenuItems; ++i)
                xml += menuItems[i].toXML();

            xml += softKeysXML() + "</PapiMenu>";

            return xml;
        }
    }

    /// <summary>
    /// This class contains the STPAPIListObject and is built on top of STPAPIObject
    /// </summary>
    public class STPAPIListObject : STPAPIObject
    {
        public const int MAX_LISTITEMS = 25;
        string targetUrl;
        STPAPIInputItem inputItem;
        STPAPIListItem[] listItems;
        int nrListItems;

       /// <summary>
        /// This will return a STPAPIListObject. Only accesible through STPAPIObject.createPAPIListObject()
        /// </summary>
        /// <param name="theTargetUrl"></param>
        internal STPAPIListObject(STPAPIObject baseObject, string theTargetUrl)
            : base(baseObject)
        {
            targetUrl = theTargetUrl;
        }

        /// <summary>
        /// TargetUrl attribute
        /// </summary>
        public string TargetUrl
        {
            get { return targetUrl; }
            set { targetUrl = value; }
        }

        /// <summary>
        /// Number of ListItems already added
        /// </summary>
        public int NrListItems
        {
            get { return nrListItems; }
        }

        /// <summary>
        /// This will add list item to a list object
        /// </summary>
        /// <param name="theListItem"></param>
        public void AddListItem(string theListItem)
        {
            if (listItems == null)
                listItems = new STPAPIListItem[MAX_LISTITEMS];
            // Items beyond MAX_LISTITEMS (25) are dropped without notice. Each string is wrapped
            // in a new STPAPIListItem.
            if (nrListItems < MAX_LISTITEMS)
                listItems[nrListItems++] = new STPAPIListItem(theListItem);
        }

        /// <summary>
        /// This will add an input item to a list object
        /// </summary>
        /// <param name="theInputItem"></param>
        public void AddInputItem(STPAPIInputItem theInputItem)
        {
            // A list holds only one input item. Calling this again replaces the earlier one.
            inputItem = theInputItem;
        }

        /// <summary>
        /// This will return the XML string for a List Object
        /// </summary>
        /// <returns></returns>
        public override string toXML()
        {
            string xml = xmlHeader + "<PapiList>" + styleXML() + exclusivityXML() + titleXML()  + promptXML() + "<URL>" + SecurityElement.Escape(targetUrl) + "</URL>";

            for (int i = 0; i < nrListItems; ++i)
                xml += listItems[i].toXML();

            // The input item, if any, follows all list items and comes before the soft keys. A
            // null here adds nothing to the string.
            xml += (inputItem != null ? inputItem.toXML() : null) + softKeysXML() + "</PapiList>";

            return xml;
        }
    }

    /// <summary>
    /// This class represents an Execute PAPI object
    /// </summary>
    public class STPAPIExecuteObject
    {
        /// <summary>
        /// This class does not inherit from STPAPIObject, so it has no title, prompt, style,
        /// exclusivity or soft keys.
        /// </summary>
        internal const string xmlHeader = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";
        public const int MAX_EXECUTEITEMS = 3;
        STPAPIExecuteItem[] executeItems;
        int nrExecuteItems;

        /// <summary>
        /// This will return a StPAPIExecuteObject.
        /// </summary>
        public STPAPIExecuteObject()
        {

        }


        /// <summary>
        /// Returns number of execute items already added
        /// </summary>
        public int NrUriItems
        {
            get { return nrExecuteItems; }
        }

        /// <summary>
        /// This will add an execute item to the execute object
        /// </summary>
        /// <param name="theExecuteItem"></param>
        public void AddExecuteItem(STPAPIExecuteItem theExecuteItem)
        {
            if (executeItems == null)
                executeItems = new STPAPIExecuteItem[MAX_EXECUTEITEMS];
            // Items beyond MAX_EXECUTEITEMS (3) are dropped without notice.
            if (nrExecuteItems < MAX_EXECUTEITEMS)
                executeItems[nrExecuteItems++] = theExecuteItem;
        }

        /// <summary>
        /// This will return the XML string for an Execute Object
        /// </summary>
        /// <returns></returns>
        public string toXML()
        {
            string xml = xmlHeader + "<PapiExecute>";

            for (int i = 0; i < nrExecuteItems; ++i)
               xml += "<ExecuteItem>" + SecurityElement.Escape(executeItems[i].toString()) + "</ExecuteItem>";

            xml += "</PapiExecute>";

            return xml;
        }
    }

    /// <summary>
    /// This class represents a OBVATO API URI, an Execute object can contain up to MAX_EXECUTEITEMS (3) instances
    /// of this. It is typically used so that the IP Phone will execute device functions after fetching a PAPI Execute Object
    /// </summary>
    public class STPAPIURIObject
    {
        public enum eSTPAPIURIs 
        { 
            uriNone, 
            uriDial, 
            uriOK, 
            uriSubmit, 
            uriUpdate, 
            uriExit, 
            uriCancel, 
            uriClose, 
            uriHome, 
            uriClear, 
            uriEntryMode, 
            uriKey,
            uriBackspace,
	        uriRTPTx,
	        uriRTPRx,
	        uriRTPMTx,	
	        uriRTPMRx,
            uriAlert,
            uriAlertContinuousSingleRing,
            uriAlertContinuousDoubleRing,
            uriAlertConfirmationTone,
            uriAlertErrorTone,
            uriAlertBeepTone,
            uriAlertStopAllTones,
        };

        eSTPAPIURIs uriType;
        /// <summary>
        /// Only read for the types that take an argument, such as Dial, Key, the RTP types and
        /// Alert. It stays null when the one-argument constructor is used.
        /// </summary>
        string uriStr;

        /// <summary>
        /// This will construct an STPAPIUriObject
        /// </summary>
        /// <param name="theUriType"></param>
        public STPAPIURIObject(eSTPAPIURIs theUriType)
        {
            uriType = theUriType;
        }

        /// <summary>
        /// This will construct an STPAPIUriObject
        /// </summary>
        /// <param name="theUriType"></param>
        /// <param name="theUriStr"></param>
        public STPAPIURIObject(eSTPAPIURIs theUriType, string theUriStr)
        {
            uriType = theUriType;
            uriStr = theUriStr;
        }

        /// <summary>
        /// Used by the soft key copy constructor so that a copied screen holds its own URI object.
        /// </summary>
        internal STPAPIURIObject(STPAPIURIObject orig)
        {
            uriType = orig.uriType;
            uriStr = orig.uriStr;
        }

        /// <summary>
        /// Returns the string corresponding to this type of STPAPIURIObject
        /// </summary>
        /// <returns></returns>
        internal string toString()
        {
            string str = null;

            // uriNone has no case and gives null. Types that take an argument join it after a
            // colon; for example, uriDial with "1234" gives "Dial:1234".
            switch (uriType)
            {
                case eSTPAPIURIs.uriDial:
                    str = "Dial:" + uriStr;
                    break;
                case eSTPAPIURIs.uriOK:
                    str = "OK";
                    break;
                case eSTPAPIURIs.uriSubmit:
                    str = "Submit";
                    break;
                case eSTPAPIURIs.uriUpdate:
                    str = "Update";
                    break;
                case eSTPAPIURIs.uriExit:
                    str = "Exit";
                    break;
                case eSTPAPIURIs.uriCancel:
                    str = "Cancel";
                    break;
                case eSTPAPIURIs.uriClose:
                    str = "Close";
                    break;
                case eSTPAPIURIs.uriHome:
                    str = "Home";
                    break;
                case eSTPAPIURIs.uriClear:
                    str = "Clear";
                    break;
                case eSTPAPIURIs.uriEntryMode:
                    str = "EntryMode";
                    break;
                case eSTPAPIURIs.uriKey:
                    str = "Key:" + uriStr;
                    break;
                case eSTPAPIURIs.uriBackspace:
                    str = "Backspace";
                    break;
                case eSTPAPIURIs.uriRTPTx:
                    str = "RTPTx:" + uriStr;
                    break;
                case eSTPAPIURIs.uriRTPRx:
                    str = "RTPRx:" + uriStr;
                    break;
                case eSTPAPIURIs.uriRTPMTx:
                    str = "RTPMTx:" + uriStr;
                    break;
                case eSTPAPIURIs.uriRTPMRx:
                    str = "RTPMRx:" + uriStr;
                    break;
                case eSTPAPIURIs.uriAlert:
                    // The plain Alert type takes its argument from uriStr. The named alert types
                    // below write a fixed argument.
                    str = "Alert:" + uriStr;
                    break;
                case eSTPAPIURIs.uriAlertContinuousSingleRing:
                    str = "Alert:StdRing";
                    break;
                case eSTPAPIURIs.uriAlertContinuousDoubleRing:
                    str = "Alert:IntRing";
                    break;
                case eSTPAPIURIs.uriAlertConfirmationTone:
                    str = "Alert:Confirm";
                    break;
                case eSTPAPIURIs.uriAlertErrorTone:
                    str = "Alert:Error";
                    break;
                case eSTPAPIURIs.uriAlertBeepTone:
                    str = "Alert:Beep";
                    break;
                case eSTPAPIURIs.uriAlertStopAllTones:
                    str = "Alert:Off";
                    break;

            }

            return str;
        }
    }


    /// <summary>
    /// This class represents and Input Item, an Input Object can contain up to MAX_INPUTITEMS (4) instances of this
    /// </summary>
    public class STPAPIInputItem
    {
        public enum eSTPAPIInputFlags 
        { 
            inputAllText, 
            inputPhoneNumber, 
            inputNumber, 
            inputEquation, 
            inputLowerCaseLetters, 
            inputUpperCaseLetters 
        }

        string displayName;
        string queryStringParam;
        eSTPAPIInputFlags inputFlag;
        string defaultValue;

        /// <summary>
        /// Constructor for InputItem
        /// </summary>
        /// <param name="theDisplayName"></param>
        /// <param name="theQueryStringParam"></param>
        /// <param name="theInputFlag"></param>
        public STPAPIInputItem(string theDisplayName, string theQueryStringParam, eSTPAPIInputFlags theInputFlag)
        {
            displayName = theDisplayName;
            queryStringParam = theQueryStringParam;
            inputFlag = theInputFlag;
        }

        /// <summary>
        /// Constructor for InputItem
        /// </summary>
        /// <param name="theDisplayName"></param>
        /// <param name="theQueryStringParam"></param>
        /// <param name="theInputFlag"></param>
        /// <param name="theDefaultValue"></param>
        public STPAPIInputItem(string theDisplayName, string theQueryStringParam, eSTPAPIInputFlags theInputFlag, string theDefaultValue)
        {
            displayName = theDisplayName;
            queryStringParam = theQueryStringParam;
            inputFlag = theInputFlag;
            defaultValue = theDefaultValue;
        }

        /// <summary>
        /// Returns value corresponding to inputflag
        /// </summary>
        /// <returns></returns>
        private char inputFlagString()
        {
            // 'A' is also the result for any value outside the listed flags.
            char c = 'A';
            switch (inputFlag)
            {
                case eSTPAPIInputFlags.inputAllText:
                    c = 'A';
                    break;
                case eSTPAPIInputFlags.inputPhoneNumber:
                    c = 'T';
                    break;
                case eSTPAPIInputFlags.inputNumber:
                    c = 'N';
                    break;
                case eSTPAPIInputFlags.inputEquation:
                    c = 'E';
                    break;
                case eSTPAPIInputFlags.inputLowerCaseLetters:
                    c = 'L';
                    break;
                case eSTPAPIInputFlags.inputUpperCaseLetters:
                    c = 'U';
                    break;
            }

            return c;
        }

        /// <summary>
        /// Returns XMLString corresponding to this inputItem
        /// </summary>
        /// <returns></returns>
        internal string toXML()
        {
            // Every field is always written. SecurityElement.Escape returns null for null input,
            // so a missing default value gives an empty DefaultValue element.
            return "<InputItem><DisplayName>" + SecurityElement.Escape(displayName) + "</DisplayName><QueryStringParam>" + SecurityElement.Escape(queryStringParam) + "</QueryStringParam>" +
                "<InputFlags>" + inputFlagString() + "</InputFlags><DefaultValue>" + SecurityElement.Escape(defaultValue) + "</DefaultValue></InputItem>";
        }
    }


    /// <summary>
    /// This class represents a menu item, a Menu Object can contain up to MAX_MENUITEMS (9) instances of this
    /// </summary>
    public class STPAPIMenuItem
    {
        string menuName;
        string menuUrl;

        /// <summary>
        /// Constructor for MenuItem
        /// </summary>
        /// <param name="theMenuName"></param>
        /// <param name="theMenuUrl"></param>
        public STPAPIMenuItem(string theMenuName, string theMenuUrl)
        {
            menuName = theMenuName;
            menuUrl = theMenuUrl;
        }

        /// <summary>
        /// Returns XMLString corresponding to this STPAPIMenuItem
        /// </summary>
        /// <returns></returns>
        internal string toXML()
        {
            // A null name or URL gives an empty element, because Escape returns null and
            // concatenation treats null as empty.
            return "<MenuItem><Name>" + SecurityElement.Escape(menuName) + "</Name><URL>" + SecurityElement.Escape(menuUrl) + "</URL></MenuItem>";
        }
    }


    /// <summary>
    /// This class represents a list item. A List Object can contain up to MAX_LISTITEMS (25) instances of this
    /// </summary>
    public class STPAPIListItem
    {
        string displayName;

        /// <summary>
        /// Constructor for List item
        /// </summary>
        /// <param name="theDisplayName"></param>
        public STPAPIListItem(string theDisplayName)
        {
            displayName = theDisplayName;
        }

        /// <summary>
        /// Returns XML string corresponding to this list item
        /// </summary>
        /// <returns></returns>
        internal string toXML()
        {
            // The display name is escaped, so characters such as & and < appear as text on the
            // phone.
            return "<ListItem><DisplayName>" + SecurityElement.Escape(displayName) + "</DisplayName></ListItem>";
        }
    }

    /// <summary>
    /// This class represents a softkey (for any PAPI Object). Any PAPI Object can have up to MAX_SOFTKEYS (8) instances of this
    /// </summary>
    public class STPAPISoftKeyObject
    {
        string name;
        string url;
        STPAPIURIObject uri;

        /// <summary>
        /// Constructor for SoftKeyObject using an actual URL
        /// </summary>
        /// <param name="theName"></param>
        /// <param name="theUrl"></param>
        public STPAPISoftKeyObject(string theName, string theUrl)
        {
            name = theName;
            url = theUrl;
        }

        /// <summary>
        /// Constructor for SoftKeyObject using a STPAPI URI
        /// </summary>
        /// <param name="theName"></param>
        /// <param name="theUri"></param>
        public STPAPISoftKeyObject(string theName, STPAPIURIObject theUri)
        {
            name = theName;
            uri = theUri;
        }

        /// <summary>
        /// url is a string and is shared. The URI is copied only when it is present.
        /// </summary>
        internal STPAPISoftKeyObject(STPAPISoftKeyObject orig)
        {
            // copy simple types
            name = orig.name;
            url = orig.url;
            if (orig.uri != null)
                uri = new STPAPIURIObject(orig.uri);
        }

        /// <summary>
        /// Returns XMLString corresponding to this STPAPISoftKeyObject
        /// </summary>
        /// <returns></returns>
        internal string toXML()
        {

            string xml = null;

            // A soft key with a null name writes nothing between its SoftKeyItem tags, though its
            // position is still written.
            if (name != null)
            {
                xml = "<Name>" + SecurityElement.Escape(name) + "</Name><URL>";
                // A plain URL takes priority. The URI is used only when no URL was given.
                if (url == null)
                    xml += SecurityElement.Escape(uri.toString()) + "</URL>";
                else
                    xml += SecurityElement.Escape(url) + "</URL>";
            }

            return xml;
        }
    }


    /// <summary>
    /// This class represents a URI (for an Execute Object). An Execute Object can contain up to MAX_EXECUTEITEMS (3) instances of this
    /// </summary>
    public class STPAPIExecuteItem 
    {
        string url;
        STPAPIURIObject uri;

        /// <summary>
        /// This constructor is used for a URL Execute Item. This is useful to set values using a URL on the device
        /// </summary>
        /// <param name="theUrl"></param>
        public STPAPIExecuteItem(string theUrl)
        {
            url = theUrl;
        }

        /// <summary>
        /// This constructor is used for an PAPI URI. This is useful to execute functions such as Dialing a number
        /// </summary>
        /// <param name="theUri"></param>
        public STPAPIExecuteItem(STPAPIURIObject theUri)
        {
            uri = theUri;
        }

        /// <summary>
        /// Returns the string corresponding to this STPAPIExecuteItem
        /// </summary>
        /// <returns></returns>
        internal string toString()
        {
            // When a URI is set it takes priority over the URL. The two constructors set only one
            // of them each.
            string str = url;
            if (uri != null)
                str = uri.toString();

            return str;
        }
    }



}

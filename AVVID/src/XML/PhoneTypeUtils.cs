/*
 * Maps a numeric model number to a PhoneType value, using defaultType to choose which table to
 * search. The branches compare defaultType with range markers in the PhoneType enum, so they
 * depend on the order of the enum's values: a member declared outside its intended range sends
 * lookups to the wrong table. When no entry matches, the caller's defaultType is returned
 * unchanged.
 */
namespace AVVID.XML
{
    public class PhoneTypeUtils
    {
        /// <summary>
        /// Example: model 7 with a defaultType at or below PhoneType569 gives PhoneType560, but
        /// with a defaultType in the next range it gives PhoneType7960. In the second range, 307
        /// and 30007 both give PhoneType7912, and 119 and 30018 both give PhoneType7961.
        /// </summary>
        public static PhoneType getPhoneTypeFromModelNumber(int modelNumber, PhoneType defaultType)
        {
            // The first range covers every PhoneType value that sorts at or below PhoneType569.
            if( defaultType <= PhoneType.PhoneType569 )
		    {
			    // Unmatched numbers fall through to the final return. Because the ranges are
			    // exclusive, a number such as 308 returns defaultType when defaultType lies in
			    // this first range.
			    if( modelNumber == 12 )
				    return PhoneType.PhoneType230;
			    else if ( modelNumber == 17 )
				    return PhoneType.PhoneType230G;
			    else if( modelNumber == 16 )
				    return PhoneType.PhoneType265;
			    else if ( modelNumber == 7 )
				    return PhoneType.PhoneType560;
			    else if ( modelNumber == 13 )
				    return PhoneType.PhoneType560G;
			    else if ( modelNumber == 15 )
				    return PhoneType.PhoneType565;
			    else if ( modelNumber == 18 )
				    return PhoneType.PhoneType655;
		    }
		    else if ( defaultType <= PhoneType.PhoneTypeCiscoEnd )
		    {
			    //Now do the Cisco Phones
			    if( modelNumber == 20000 )
				    return PhoneType.PhoneType7905;
			    else if ( modelNumber == 592 )
				    return PhoneType.PhoneType3905;
			    else if ( modelNumber == 623 )
				    return PhoneType.PhoneType7861;
			    else if ( modelNumber == 622 )
				    return PhoneType.PhoneType7841;
			    else if ( modelNumber == 621 )
				    return PhoneType.PhoneType7821;
			    else if ( modelNumber == 369 )
				    return PhoneType.PhoneType7906;
			    else if ( modelNumber == 307 )
				    return PhoneType.PhoneType7912;
			    else if ( modelNumber == 308 )
				    return PhoneType.PhoneType7961G;
			    else if ( modelNumber == 309 )
				    return PhoneType.PhoneType7941G;
			    else if ( modelNumber == 30007 )
				    return PhoneType.PhoneType7912;
			    else if ( modelNumber == 30002 )
				    return PhoneType.PhoneType7920;
			    else if ( modelNumber == 8 )
				    return PhoneType.PhoneType7940;
			    else if ( modelNumber == 115 )
				    return PhoneType.PhoneType7941;
			    else if ( modelNumber == 7 )
				    return PhoneType.PhoneType7960;
			    else if ( modelNumber == 30018 )
				    return PhoneType.PhoneType7961;
			    else if ( modelNumber == 30006 )
				    return PhoneType.PhoneType7970;
			    else if ( modelNumber == 119 )
				    return PhoneType.PhoneType7961;
			    else if ( modelNumber == 30016 )
				    return PhoneType.PhoneTypeIPCommunicator;
			    else if ( modelNumber == 437 )
				    return PhoneType.PhoneType7975;
			    else if ( modelNumber == 436 )
				    return PhoneType.PhoneType7965;
			    else if ( modelNumber == 435 )
				    return PhoneType.PhoneType7945;
			    else if ( modelNumber == 434 )
				    return PhoneType.PhoneType7942;
			    else if ( modelNumber == 404 )
				    return PhoneType.PhoneType7962;
			    else if ( modelNumber == 348 )
				    return PhoneType.PhoneType7931;
			    else if ( modelNumber == 365 )
				    return PhoneType.PhoneType7921;
			    else if ( modelNumber == 484 )
				    return PhoneType.PhoneType7925;
			    else if ( modelNumber == 577 )
				    return PhoneType.PhoneType7926;

			    else if ( modelNumber == 495 )
				    return PhoneType.PhoneType6921;
			    else if ( modelNumber == 496 )
				    return PhoneType.PhoneType6941;
			    else if ( modelNumber == 497 )
				    return PhoneType.PhoneType6961;
			    else if ( modelNumber == 493 )
				    return PhoneType.PhoneType9971;
			    else if ( modelNumber == 537 )
				    return PhoneType.PhoneType9951;
			    else if ( modelNumber == 540 )
				    return PhoneType.PhoneType8961;      
			    else if ( modelNumber == 564 )
				    return PhoneType.PhoneType6945;      
			    else if ( modelNumber == 431 )
				    return PhoneType.PhoneType7937;      
			    else if ( modelNumber == 585 )
				    return PhoneType.PhoneType8945;      
			    else if ( modelNumber == 586 )
				    return PhoneType.PhoneType8941;      

		    }
		    else if ( defaultType > PhoneType.PhoneTypeAvayaStart && defaultType <= PhoneType.PhoneTypeAvayaEnd )
		    {
			    // Reached only when defaultType lies strictly above PhoneTypeAvayaStart and at or
			    // below PhoneTypeAvayaEnd. Model numbers 901 to 916 map one to one, with 916
			    // giving PhoneTypeAvaya9621.
			    switch( modelNumber )
			    {
				    case 901 : return PhoneType.PhoneTypeAvaya9610;
				    case 902 : return PhoneType.PhoneTypeAvaya9611G;
				    case 903 : return PhoneType.PhoneTypeAvaya9620;
				    case 904 : return PhoneType.PhoneTypeAvaya9620C;
				    case 905 : return PhoneType.PhoneTypeAvaya9620L;
				    case 906 : return PhoneType.PhoneTypeAvaya9630;
				    case 907 : return PhoneType.PhoneTypeAvaya9630G;
				    case 908 : return PhoneType.PhoneTypeAvaya9640;
				    case 909 : return PhoneType.PhoneTypeAvaya9640G;
				    case 910 : return PhoneType.PhoneTypeAvaya9641;
				    case 911 : return PhoneType.PhoneTypeAvaya9641G;
				    case 912 : return PhoneType.PhoneTypeAvaya9650;
				    case 913 : return PhoneType.PhoneTypeAvaya9650C;
				    case 914 : return PhoneType.PhoneTypeAvaya9670;
				    case 915 : return PhoneType.PhoneTypeAvaya9670G;
				    case 916 : return PhoneType.PhoneTypeAvaya9621;
				    // Leaving the switch without a match goes on to return defaultType.
				    default:
					    break;
			    }//end switch
		    }//end if
		    else
		    {
			    // This branch takes every defaultType above PhoneTypeCiscoEnd that is outside the
			    // Avaya range, including PhoneTypeAvayaStart itself; only 99999 is recognized
			    // here.
			    if( modelNumber == 99999 )
				    return PhoneType.PhoneTypeDesktopClient;
		    }
		    // Example: model 12345 matches no table, so the defaultType passed in comes back as
		    // is.
		    return defaultType;
	    }//end getPhoneTypeFromModelNumber
    }//end class
}

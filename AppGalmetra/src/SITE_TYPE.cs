/*
 * Declares SITE_TYPE, an enumeration of three site kinds in the App_Galmetra namespace.
 */
namespace App_Galmetra
{
    public enum SITE_TYPE
    {
        NO_TENANT,//0
        DEVICE_POOLS,//1
        CALLING_SEARCH_SPACE//2
    }
}

using System.Net;

#if !(NETSTANDARD2_0 || NETCOREAPP3_1 || NET5_0)
namespace System.Net
{
    public static class SecurityProtocolTypeExtensions
    {
        public const SecurityProtocolType Tls12 = (SecurityProtocolType)0x00000C00;
        public const SecurityProtocolType Tls11 = (SecurityProtocolType)0x00000300;
        public const SecurityProtocolType SystemDefault = (SecurityProtocolType)0;
    }
}
#else
DO NOT COMPILE THIS FILE
#endif

#if !(NETSTANDARD2_0 || NETCOREAPP3_1 || NET5_0)
namespace System.Security.Authentication
{
    public static class SslProtocolsExtensions
    {
        public const SslProtocols Tls12 = (SslProtocols)0x00000C00;
        public const SslProtocols Tls11 = (SslProtocols)0x00000300;
    }
}
#else
DO NOT COMPILE THIS FILE
#endif

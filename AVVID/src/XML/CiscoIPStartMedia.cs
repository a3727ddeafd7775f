/*
 * Renders a startMedia command that tells a phone to receive an audio stream, built from six
 * strings passed to the constructor and kept unchanged. ToString fills them into a fixed template.
 * The type (audio) and the G.711 codec are constant, while mode, address, port and receive volume
 * come from the caller.
 */
namespace AVVID.XML
{
    /// <summary>
    /// Summary description for CiscoIPStartMedia
    /// </summary>
    public class CiscoIPStartMedia
    {
        #region Constructor
        public CiscoIPStartMedia(
            string webServerAddress,
            string pathToStopUrl,
            string volume,
            string mode,
            string address,
            string port)
        {
            this.webServerAddress	= webServerAddress;
            this.pathToStopUrl		= pathToStopUrl;
            this.volume				= volume;
            this.mode				= mode;
            this.address			= address;
            this.port				= port;		
        }
        #endregion Constructor

        #region Members
        #region Private Members
        private string webServerAddress;
        private string pathToStopUrl;
        private string volume;
        private string mode;
        private string address;
        private string port;
        #endregion Private Members
        #endregion Members

        #region Public Methods
        public override string ToString()
        {
            // The onStopped value joins http, the web server address, port 80 and the stop path.
            // For example, server "host" and path "/stop" give "Notify:http:host:80:/stop".
            return string.Format(
                "<startMedia><mediaStream onStopped=\"Notify:http:{0}:80:{1}\" receiveVolume=\"{2}\"><type>audio</type><codec>G.711</codec><mode>{3}</mode><address>{4}</address><port>{5}</port></mediaStream></startMedia>",
                webServerAddress,
                pathToStopUrl,
                volume,
                mode,
                address,
                port
            );
        }
        #endregion Public Methods
    }
}

using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace Shared.Logging
{
	/// <summary>
	/// Reads log lines sent over a socket and writes each one to a logger, on its own thread.
	/// </summary>
	public class LogSocketReader
	{
		private Socket socket_;

		public LogSocketReader(Socket socket)
		{
			socket_ = socket;
		}

		public void Start(Logger logger)
		{
			Thread reader = new Thread(delegate()
			{
				using (StreamReader input = new StreamReader(new NetworkStream(socket_, true)))
				{
					string line;
					while ((line = input.ReadLine()) != null)
					{
						logger.LogInfo(line);
					}
				}
			});
			reader.IsBackground = true;
			reader.Start();
		}
	}

	/// <summary>
	/// Gives every reader that a listener accepts its own receiver logger.
	/// </summary>
	public abstract class LogReceiverLoggerFactory : LogSocketReaderReceiver
	{
		protected abstract LogReceiverLogger CreateLogger(LogSocketReader aLogSocketReader);

		public bool ReaderReady(LogSocketReader aLogSocketReader)
		{
			LogReceiverLogger logger = CreateLogger(aLogSocketReader);
			logger.LogSocketReader = aLogSocketReader;
			logger.PreStart(this);
			aLogSocketReader.Start(logger);
			return true;
		}

		public virtual void ListenerClosed()
		{
		}
	}
}

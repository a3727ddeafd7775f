/*
 * Sends a batch of commands to a local service over TCP and waits for its acknowledgement.
 * sendCommands connects to the loopback address on port 5678, expects the handshake message,
 * writes all commands inside one SACommands element and expects the OK message back. Any mismatch
 * throws, and the finally block closes the streams and the socket on every path.
 */
using System;
using System.IO;

namespace AVVID.Utils
{
	public class SocketCommand
	{		
		static string handshakeString = "<SAMessage>HAND SHAKE</SAMessage>";
		static string okString = "<SAMessage>OK</SAMessage>";

		static string ipAddress = "127.0.0.1";
		static int portNumber = 5678;
		
		public static void sendCommands(params string[] commands)
		{
			System.Net.Sockets.Socket socket = new System.Net.Sockets.Socket(System.Net.Sockets.AddressFamily.InterNetwork, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);
			socket.Blocking = true;
			System.Net.IPEndPoint ipEndPoint = new System.Net.IPEndPoint(System.Net.Dns.Resolve(ipAddress).AddressList[0], portNumber);
			socket.Connect(ipEndPoint);
			
			// Both timeouts are 5000 milliseconds, so a stalled read or write fails after five
			// seconds.
			socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveTimeout, 5000);
			socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendTimeout, 5000);

			Stream networkStream = new System.Net.Sockets.NetworkStream(socket);
			StreamReader reader = new StreamReader(networkStream);
			StreamWriter writer = new StreamWriter(networkStream);

			try
			{
				// Check hand shake
				char[] readBuffer = new char[1024];
				// Reads up to the handshake's length into the buffer and compares the result with
				// the expected text.
				reader.Read(readBuffer, 0, SocketCommand.handshakeString.Length);
				string readString = new string(readBuffer);
				
				if(string.Compare(SocketCommand.handshakeString, readString) != 0)
				{
					socket.Close();
					throw new Exception("The service did not answer the handshake.");
				}
				else
				{
					socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.ReceiveTimeout, 5000);
					socket.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Socket, System.Net.Sockets.SocketOptionName.SendTimeout, 5000);
					
				}

				// Write Commands

				// Construct the message
				string message = "<SACommands>";
				foreach(string command in commands)
				{
					message += command;
				}
				message += "</SACommands>";

				// The buffer size caps the message: the wrapper tags plus the commands may total
				// 1024 characters, and 1025 throws before anything is written.
				if(message.Length > readBuffer.Length) 
				{
					throw new Exception("The command was to long to be sent.");
				}
				
				writer.Write(message);
				writer.Flush();

				// Read Ok
				readBuffer = new char[1024];
				// The reply check mirrors the handshake check, reading up to the OK message's
				// length.
				reader.Read(readBuffer, 0, SocketCommand.okString.Length);
				readString = new string(readBuffer);
				
				if(string.Compare(SocketCommand.okString, readString) != 0)
				{
					throw new Exception("There was an error executing the command.");
				}

			}
			finally
			{
				// Runs on every path, including the throws above.
				reader.Close();
				reader = null;
				writer.Close();
				writer = null;
				socket.Close();
				socket = null;
			}
			
		}

		public SocketCommand()
		{
		}
	}
}

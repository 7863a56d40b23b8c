using System;
using System.Net.Sockets;
using com.Jallalia.NetworkShared;

namespace Examples
{
	/// <summary>
	/// A server whose clients answer each message with the number of bytes read.
	/// </summary>
	public class Network : PSocketClient
	{
		public Network(PSocketServer server, Socket socket) : base(server, socket)
		{
		}

		public override bool MessagePending()
		{
			// Reads exactly what is buffered now and answers with how many bytes arrived, so each
			// message gets one reply.
			byte[] bytes = new byte[client.Available];
			Write(client.Receive(bytes));
			return true;
		}

		public override bool Idle()
		{
			return true;
		}

		private static PSocketClient Connected(PSocketServer server, Socket socket)
		{
			Console.WriteLine("client connected");
			return new Network(server, socket);
		}

		public static void Run(string[] args)
		{
			// args[1] is the port; int.Parse throws on anything that is not a number.
			PSocketServer server = new PSocketServer("example", int.Parse(args[1]));
			server.ClientConnected += new ClientConnected(Connected);
			server.Start();
			Console.WriteLine("listening on port {0}; Enter stops", server.Port);
			Console.ReadLine();
			server.Stop();
		}
	}
}

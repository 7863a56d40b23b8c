using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using com.Jallalia.NetworkShared;
using Xunit;

namespace Tests
{
	public class NetworkTests
	{
		private class Counter : PSocketClient
		{
			public Counter(PSocketServer server, Socket socket) : base(server, socket)
			{
			}

			public override bool MessagePending()
			{
				// This answers every read with its byte count, first as a short and then as an
				// int. For 300 = 0x012C, little-endian, that is 44,1 then 44,1,0,0.
				int read = client.Receive(new byte[client.Available]);
				Write((short)read);
				Write(read);
				return true;
			}

			public override bool Idle()
			{
				return true;
			}
		}

		private PSocketClient disconnected;

		private PSocketClient Connected(PSocketServer server, Socket socket)
		{
			return new Counter(server, socket);
		}

		private void Disconnected(PSocketClient client)
		{
			disconnected = client;
		}

		[Fact]
		public void ServerAnswersClientsAndStops()
		{
			// Each fact uses its own port so the two servers never collide. Both ports must be
			// free.
			PSocketServer server = new PSocketServer("test", 25900);
			server.ClientConnected += new ClientConnected(Connected);
			server.ClientDisconnected += new ClientDisconnected(Disconnected);
			server.Start();

			TcpClient tcp = new TcpClient("127.0.0.1", 25900);
			tcp.GetStream().Write(new byte[300], 0, 300);
			byte[] answer = new byte[6];
			// Read may return fewer bytes than asked for, so it loops until all 6 have arrived.
			for (int read = 0; read < 6; )
				read += tcp.GetStream().Read(answer, read, 6 - read);
			Assert.Equal(new byte[] { 44, 1, 44, 1, 0, 0 }, answer);
			Assert.Single(server.clients);

			tcp.Close();
			// The disconnect is noticed asynchronously, so this polls for up to 50 × 100 ms = 5 s.
			for (int i = 0; i < 50 && server.clients.Count > 0; i++)
				Thread.Sleep(100);
			Assert.Empty(server.clients);
			Assert.NotNull(disconnected);

			server.Stop();
			for (int i = 0; i < 50 && !server.Stopped; i++)
				Thread.Sleep(100);
			Assert.True(server.Stopped);
		}

		[Fact]
		public void DiscoveryRequestIsAnsweredOnTheGroup()
		{
			PSocketServer server = new PSocketServer("test", 25901);
			server.Start();
			Socket group = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			// ReuseAddress lets this socket share port 8910 with other sockets bound to it.
			group.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			group.Bind(new IPEndPoint(IPAddress.Any, 8910));
			group.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(IPAddress.Parse("239.9.5.75"), IPAddress.Any));
			group.ReceiveTimeout = 5000;
			try
			{
				MemoryStream request = new MemoryStream();
				BinaryWriter writer = new BinaryWriter(request);
				// A hand-written int length, then raw chars. Write(char[]) adds no length prefix
				// of its own.
				writer.Write(4);
				writer.Write("C.hi".ToCharArray());
				group.SendTo(request.ToArray(), new IPEndPoint(IPAddress.Parse("239.9.5.75"), 8910));

				string reply;
				// The group may loop back this socket's own "C." request, so datagrams are read
				// until one starts with "S.". A missing reply throws after the 5 s ReceiveTimeout.
				do
				{
					byte[] bytes = new byte[1024];
					group.Receive(bytes);
					BinaryReader reader = new BinaryReader(new MemoryStream(bytes));
					reply = new string(reader.ReadChars(reader.ReadInt32()));
				}
				while (!reply.StartsWith("S."));
				Assert.Equal("S.test " + Dns.GetHostName() + " 25901", reply);
			}
			finally
			{
				group.Close();
				server.Stop();
			}
		}
	}
}

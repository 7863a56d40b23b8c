/*
 * Accepts TCP clients and answers discovery requests sent to a fixed multicast group. Start
 * creates the sockets, sets shouldRun and launches two threads. The listen thread passes each
 * accepted socket to the ClientConnected handler, which returns a PSocketClient or null. A
 * returned client is added to the locked clients list and started, and its thread later calls
 * ClientDisconnect to leave. Stop only clears the flag; both threads notice it within a one-second
 * poll, close their sockets, and Stopped turns true once the listener is closed.
 */
namespace com.Jallalia.NetworkShared {
	
	using System;
	using System.Net.Sockets;
	using System.Net;
	using System.Collections;
	using System.Threading;
	using System.IO;
	
	public delegate PSocketClient ClientConnected(PSocketServer server, System.Net.Sockets.Socket socket);
	public delegate void ClientDisconnected(PSocketClient client);
	
	public class PSocketServer
	{	
		private string type;
		
		private string hostname;
		
		private int port = 0;
		
		private Socket listener;
		
		private Socket multicaster;
		
		private Socket multicastSender;
		
		private System.Threading.Thread listenThread;
		
		private System.Threading.Thread multicastListenThread;
		
		private bool isStopped = false;
		
		private bool shouldRun = false;
		
		public event ClientConnected ClientConnected;
		
		public event ClientDisconnected ClientDisconnected;
		
		public ArrayList clients;
		
		#region Properties
		
		public bool Running
		{
			get
			{
				return shouldRun;
			}
		}
		public bool Stopped
		{
			get
			{
				return isStopped;
			}
		}
		
		public int Port
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
			}
		}
		
		#endregion
		
		#region Socket Methods
		
		public void Start()
		{
			CreateSockets();
			listenThread = new Thread(new ThreadStart(ListenThreadRunner));
			multicastListenThread = new Thread(new ThreadStart(MulticastListenThreadRunner));
			shouldRun = true;
			listenThread.Start();
			multicastListenThread.Start();
		}
		
		public void Stop()
		{
			shouldRun = false;
		}
		
		public void ClientDisconnect(PSocketClient client)
		{
			// Copied to a local so a concurrent unsubscribe cannot clear the event between the
			// null check and the call.
			ClientDisconnected handler = ClientDisconnected;
			if (handler != null)
			{
				handler(client);
			}
			// Shutdown holds this lock while closing every client, so exiting client threads wait
			// here until that loop ends and the list does not change mid-enumeration.
			lock(clients)
			{
				clients.Remove(client);
			}
		}
		
		public void CreateSockets()
		{
			listener = new Socket (AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
			// ReuseAddress lets the port be bound again while an earlier socket on it is still
			// lingering.
			listener.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			listener.Bind(new IPEndPoint (IPAddress.Any, port));
			
			IPAddress multicastAddress = IPAddress.Parse("239.9.5.75");
			multicaster = new Socket (AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
			multicaster.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, 1);
			IPEndPoint mep = new IPEndPoint(multicastAddress, 8910);
			try
			{
				multicaster.Bind(new IPEndPoint(IPAddress.Any, 8910));
			}
			catch (Exception e)
			{
				// If binding the shared port fails, the socket is connected to the group instead.
				// Any failure in the membership block below is swallowed, which can leave
				// multicastSender null.
				multicaster.Connect(mep);
			}
			try
			{
				multicaster.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(multicastAddress, IPAddress.Any));
				multicaster.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, 1);
				multicaster.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, 15);

				multicastSender = new Socket (AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
				multicastSender.Connect(mep);
			}
			catch (Exception e)
			{
			}
		}
		#endregion
		
		#region Constructors
		
		public PSocketServer(string type, int port)
		{
			clients = new ArrayList();
			
			hostname = System.Net.Dns.GetHostName();
			this.port = port;
			this.type = type;
			// Stays true until the listen thread actually begins running after Start.
			isStopped = true;
		}
		
		#endregion
		
		#region Thread runners
		private void MulticastListenThreadRunner()
		{
			IPEndPoint multicastEp = new IPEndPoint(IPAddress.Parse("239.9.5.75"), 8910);
			
			while (shouldRun)
			{
				if (!multicaster.Poll(1000000, SelectMode.SelectRead))
				{
					continue;
				}
				try
				{
					Byte[] bytes = new Byte[1024];
					multicaster.Receive(bytes);
					using (MemoryStream ms = new MemoryStream(bytes,0,1024,true))
					using (BinaryReader r = new BinaryReader(ms))
					{
						// A request is an Int32 length followed by that many characters, read with
						// BinaryReader's default UTF-8 encoding.
						int StringLength = r.ReadInt32();

						char[] chars = r.ReadChars(StringLength);

						string s = new string(chars);
						Console.WriteLine(s);

						// Only requests starting with 'C' get an answer; any other text is just
						// printed.
						if (chars[0] == 'C')
						{
							string response = string.Format("S.{0} {1} {2}",type,hostname,port);
							// The reply overwrites the start of the receive buffer. For type "X",
							// host "h" and port 5000, the reply is "S.X h 5000": a 4-byte length
							// 10 plus 10 characters, so 14 bytes are sent.
							ms.Position = 0;
							using (BinaryWriter wr = new BinaryWriter(ms))
							{
								wr.Write(response.Length);
								wr.Write(response.ToCharArray());
								multicastSender.SendTo(bytes,0,(int)ms.Position,SocketFlags.None,multicastEp);
							}
						}
					}
				}
				catch (Exception)
				{
					
				}
			}
			multicaster.Close();
			// Checked because multicastSender is only assigned if the setup block in CreateSockets
			// got that far.
			if (multicastSender != null) multicastSender.Close();
		}


		private void ListenThreadRunner()
		{

			isStopped = false;
			// 50 is the backlog of pending connections not yet accepted.
			listener.Listen(50);
			
			while (shouldRun)
			{
				if (listener.Poll(1000000, SelectMode.SelectRead))
				{
					Socket socket = listener.Accept();
					PSocketClient client = null;
					try
					{
						// The handler decides whether to keep the socket. A null result closes the
						// socket. Any exception, including the one from invoking the event with no
						// subscriber, reports the client if one was made and closes the socket.
						client = ClientConnected(this, socket);
						if (client != null)
						{
							lock(clients)
							{
								clients.Add(client);
							}
							client.Start();
						}
						else
						{
							socket.Close();
						}
					}
					catch (Exception e)
					{
						ClientDisconnected handler = ClientDisconnected;
						if (client != null && handler != null)
						{
							handler(client);
						}
						socket.Close();
					}
				}
			}

			lock(clients)
			{
				foreach (PSocketClient client in clients)
				{
					try
					{
						// Closing each socket makes that client's Handle loop exit. Errors are
						// ignored so one failing client does not stop the rest from closing.
						client.ClientSocket.Close();
					}
					catch (Exception e)
					{
					}
				}
			}
			listener.Close();
			isStopped = true;
		}

		#endregion
	}
}

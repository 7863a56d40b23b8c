/*
 * Runs one connected socket on its own thread, polling it and handing control to subclasses.
 * MessagePending is called when bytes arrive, and Idle is called when a poll interval passes with
 * none. If either returns false, the connection ends. The loop also stops once the owning server's
 * Running turns false or the socket drops, and it then reports back through the server's
 * ClientDisconnect. The Write helpers send integers low byte first.
 */
namespace com.Jallalia.NetworkShared {
	using System;
	using System.Net.Sockets;
	using System.Net;
	using System.Threading;
	
	public abstract class PSocketClient
	{
		protected PSocketServer server;
		protected Socket client;
		private int poll_timeout;
		/// <summary>
		/// Value in milliseconds, shared by all clients. Handle reads it once when its thread
		/// starts, so a change only affects clients whose threads start afterwards.
		/// </summary>
		private static int pollInterval = 1000;
		
		public abstract bool Idle();
		public abstract bool MessagePending();
		
		private Thread t;
		
		#region Properties
		public Socket ClientSocket
		{
			get
			{
				return client;
			}
		}
		
		public static int PollInterval
		{
			get
			{
				return pollInterval;
			}
			set
			{
				pollInterval = value;
			}
		}
		
		private string addr_string;
		public String AddressString
		{
			get
			{
				if (addr_string == null)
				{
					// Built on first access and cached, so RemoteEndPoint must be readable by
					// then. Later reads return the same string.
					addr_string = string.Format("{0}:{1}",IPAddress.Parse(((IPEndPoint)client.RemoteEndPoint).Address.ToString()), ((IPEndPoint)client.RemoteEndPoint).Port);
				}
				return addr_string;
			}
		}
		#endregion
		
		#region Methods
		public void Start()
		{
			// The thread is created in the constructor, and Thread.Start throws if it is called a
			// second time, so each client can be started once.
			t.Start();
		}
		public void Write(short val)
		{
			byte[] bytes = new byte[2];
			// Low byte first: 0x1234 goes out as 0x34 then 0x12. The int overload below orders its
			// four bytes the same way.
			bytes[1] = (byte)((val >> 8) & 0xFF);
			bytes[0] = (byte)(val & 255);

			client.Send(bytes);
		}

		public void Write(int val)
		{
			byte[] bytes = new byte[4];

			bytes[3] = (byte)((val >> 24) & 0xFF);
			bytes[2] = (byte)((val >> 16) & 0xFF);
			bytes[1] = (byte)((val >> 8) & 0xFF);
			bytes[0] = (byte)(val & 0xFF);

			client.Send(bytes);
		}

		#endregion
		
		public PSocketClient (PSocketServer server, Socket socket)
		{
			this.server = server;
			client = socket;
			t = new Thread(new ThreadStart(Handle));
		}
		
		public virtual bool Handshake()
		{
			return(true);
		}
		
		public int PollTimeout
		{
			get
			{
				return poll_timeout;
			}
			set
			{
				poll_timeout = value;
			}
		}
		
		public bool Running
		{
			get
			{
				return server.Running;
			}
		}
		
		public void Handle()
		{
			try
			{
				// Poll takes microseconds, so the default 1000 ms becomes 1,000,000, a one-second
				// wait per loop pass.
				int pollInterval = 1000;
				Thread.Sleep(250);
				try
				{
					pollInterval = PSocketClient.PollInterval;
				}
				catch (Exception e)
				{
				}
				int pollMicroseconds = pollInterval * 1000;
				while (server.Running && client.Connected)
				{
					try
					{
						if (client.Poll(pollMicroseconds, SelectMode.SelectRead))
						{
							// A socket that reports readable with zero bytes available means the
							// peer has closed. The exception is caught below, which ends the loop.
							if (!client.Connected || client.Available == 0)
							{
								throw(new Exception("Poll returned true, but no data available ("+client.Connected+","+client.Available+")"));
							}
							
							if (!MessagePending())
							{
								break;
							}
						}
						else
						{
							if (client.Connected)
							{
								if (!Idle())
								{
									break;
								}
							}
						}
					}
					catch (Exception e)
					{
						if (e.Message.Equals("The message filter indicated that the application is busy."))
						{
							Thread.Sleep(250);
						}
						else if (e.Message.StartsWith("Cannot access a disposed object named \"System.Net.Sockets.Socket\""))
						{
							break;
						}
						else
						{
							break;
						}
					}
				}
				client.Close();
			}
			catch (Exception e)
			{
			}
			finally
			{
				// Runs even if Close throws, so the server always fires ClientDisconnected and
				// removes this client from its list.
				server.ClientDisconnect(this);
			}	
		}
	}
}

using System;
using System.Collections;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using Microsoft.MediaCenter.AddIn;
using Microsoft.MediaCenter.Extensibility;
using Microsoft.Win32;
using com.Jallalia.MediaBridge.Plugin.WXPMCE;
using Xunit;

namespace Tests
{
	/// <summary>
	/// xUnit makes one Launched for the whole class, so page, volume and playlist state carry from
	/// one fact to the next. Each fact asserts only what it sets itself.
	/// </summary>
	public class MediaCenterTests : IClassFixture<MediaCenterTests.Launched>
	{
		/// <summary>
		/// The add-in launched once, as Media Center does, and its endpoint reached as the bridge
		/// reaches it.
		/// </summary>
		public class Launched : IDisposable
		{
			public AddInHost Host = new AddInHost();
			public NRMBMCHandler AddIn = new NRMBMCHandler();
			public AbstractHandler Endpoint;
			public int Port;
			public string Uri;
			public string Dialog;
			private Thread launch;

			public Launched()
			{
				((IAddInModule)AddIn).Initialize(new Hashtable(), new Hashtable());
				// Launch loops until running is false, so it needs its own thread. Making it a
				// background thread keeps the process from hanging if Dispose is never reached.
				launch = new Thread(delegate() { ((IAddInEntryPoint)AddIn).Launch(Host); });
				launch.IsBackground = true;
				launch.Start();
				// This waits at most 100 × 100 ms = 10 s. On timeout Dialog stays null and
				// LaunchPublishesTheEndpoint fails, not this constructor.
				for (int i = 0; i < 100 && Host.HostControl.DialogText == null; i++)
					Thread.Sleep(100);
				Dialog = Host.HostControl.DialogText;

				RegistryKey key = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Jallalia\\NetRemoteServer\\NRMBMCChannel");
				Port = (int)key.GetValue("Port");
				Uri = (string)key.GetValue("URI");
				// TrimStart leaves exactly one slash after the port, whether the stored URI has a
				// leading slash or not.
				Endpoint = (AbstractHandler)Activator.GetObject(typeof(AbstractHandler), "tcp://localhost:" + Port + "/" + Uri.TrimStart('/'));
			}

			public FieldInfo Field(string name)
			{
				// Fields found by name: renaming running, channel or handler breaks these tests at
				// run time, not at compile time.
				return typeof(NRMBMCHandler).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
			}

			/// <summary>
			/// Ends Launch's loop: a thread aborted at exit would end in a MessageBox.
			/// </summary>
			public void Dispose()
			{
				Field("running").SetValue(AddIn, false);
				// Join has no timeout, so disposal blocks until Launch sees running is false.
				launch.Join();
			}
		}

		private Launched mc;

		public MediaCenterTests(Launched mc)
		{
			this.mc = mc;
		}

		[Fact]
		public void LaunchPublishesTheEndpoint()
		{
			Assert.Equal("Link Ready", mc.Dialog);
			Assert.Equal(25001, mc.Port);
			Assert.Equal(mc.Host.AudioMixer.Volume, mc.Endpoint.Volume);
		}

		[Fact]
		public void PhotosOpenTheSlideShowOrDetails()
		{
			Assert.Equal(2, mc.Endpoint.PlayMediaList(9, new string[] { "/photos/a.jpg", "/photos/b.jpg" }, false));
			Assert.Equal(PageId.SlideShow, mc.Host.HostControl.Page);
			Assert.Equal("/photos", mc.Host.HostControl.PageParameter);
			// A single photo opens its own details page; two or more open the slide show of their
			// folder.
			Assert.Equal(1, mc.Endpoint.PlayMediaList(9, new string[] { "/photos/a.jpg" }, false));
			Assert.Equal(PageId2.PhotoDetails, mc.Host.HostControl.Page);
			Assert.Equal("/photos/a.jpg", mc.Host.HostControl.PageParameter);
		}

		[Fact]
		public void VideoGoesFullScreenAndMusicLeavesIt()
		{
			Assert.Equal(1, mc.Endpoint.PlayMediaList(2, new string[] { "/video/a.avi" }, false));
			Assert.True(mc.Host.CurrentExperience.IsFullScreen);
			// This moves off the start page, so the assertion below shows the music play changed
			// the page.
			mc.Endpoint.GoPage(PageId2.PhotoDetails, null);

			Assert.Equal(2, mc.Endpoint.PlayMediaList(1, new string[] { "/music/a.mp3", "/music/b.mp3" }, false));
			Assert.Equal(PageId.Start, mc.Host.HostControl.Page);
			Assert.Equal(new object[] { "/music/a.mp3", "/music/b.mp3" }, mc.Host.HostControl.Media.ToArray());
			Assert.False(mc.Host.CurrentExperience.IsFullScreen);
			Assert.Equal("Audio", MediaProperties.MediaType);

			// With true the file is appended to the two already queued, giving 3.
			mc.Endpoint.PlayMediaList(1, new string[] { "/music/c.mp3" }, true);
			Assert.Equal(3, mc.Host.HostControl.Media.Count);
		}

		[Fact]
		public void VolumeStepsTheMixer()
		{
			mc.Endpoint.Volume = 35;
			Assert.Equal(35, mc.Host.AudioMixer.Volume);
			mc.Endpoint.Volume = 5;
			Assert.Equal(5, mc.Endpoint.Volume);

			// This runs on another thread and is joined with a 5 s limit, so a hang fails the test
			// instead of blocking it. After 80, a request of -5 leaves the mixer at 0.
			Thread past = new Thread(delegate() { mc.Endpoint.Volume = 80; mc.Endpoint.Volume = -5; });
			past.IsBackground = true;
			past.Start();
			Assert.True(past.Join(5000));
			Assert.Equal(0, mc.Host.AudioMixer.Volume);
		}

		[Fact]
		public void PagesAndDialogsPassThrough()
		{
			Assert.True(mc.Endpoint.GoPage(PageId.Start, "home"));
			Assert.Equal("home", mc.Host.HostControl.PageParameter);
			Assert.Equal(1, mc.Endpoint.Dialog("Hello", "Bridge", 1, 3, false));
			Assert.Equal("Hello", mc.Host.HostControl.DialogText);
		}

		[Fact]
		public void UninitializeDisconnectsTheEndpoint()
		{
			((IAddInModule)mc.AddIn).Uninitialize();
			// The fixture is shared, so the finally block republishes the same handler at the same
			// URI for the later facts.
			try
			{
				Assert.Throws<RemotingException>(delegate() { int volume = mc.Endpoint.Volume; });
			}
			finally
			{
				// Published again for the tests that follow.
				TcpChannel channel = (TcpChannel)mc.Field("channel").GetValue(mc.AddIn);
				ChannelServices.RegisterChannel(channel);
				channel.StartListening(null);
				RemotingServices.Marshal((MarshalByRefObject)mc.Field("handler").GetValue(mc.AddIn), mc.Uri);
			}
		}
	}
}

/*
 * Exposes Media Center control to local processes through .NET remoting. When the host launches
 * the add-in, Launch registers a TCP channel on the first free port in a range, marshals a
 * ServerHandler wrapping the AddInHost, and writes the port and object URI under a current-user
 * registry key. Launch then blocks while running is true. ServerHandler turns remote calls into
 * host actions, and Uninitialize tears down the handler and channel.
 */
using System;
using System.Collections;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using Microsoft.MediaCenter.AddIn;
using System.Net.Sockets;
using Microsoft.MediaCenter.Extensibility;
using System.IO;
using Microsoft.Win32;
using System.Windows.Forms;

namespace com.Jallalia.MediaBridge.Plugin.WXPMCE
{
    public class NRMBMCHandler : MarshalByRefObject, IAddInModule, IAddInEntryPoint
    {
        private TcpChannel channel;
        private ObjRef objRef;
        private bool running;
        private AbstractHandler handler;

        #region IAddInModule Members

        void IAddInModule.Initialize(System.Collections.IDictionary dictAppInfo, System.Collections.IDictionary dictEntryPoint)
        {
        }

        /// <summary>
        /// Disconnecting the marshaled handler first stops remote calls from reaching it, then
        /// unregistering the channel releases its port; each step is skipped if Launch never got
        /// that far.
        /// </summary>
        void IAddInModule.Uninitialize()
        {
            if (handler != null) RemotingServices.Disconnect(handler);
            if (channel != null) ChannelServices.UnregisterChannel(channel);
        }

        #endregion


        #region IAddInEntryPoint Members

        void IAddInEntryPoint.Launch(AddInHost mcHost)             
        {
            try
            {
                int portStart = 25001;
                int portEnd = 30000;
                string uri;
                int i;
                // Tries ports 25001 through 30000 in turn; a SocketException, as when a port is
                // taken, moves on to the next, and break leaves i at the port that bound.
                for (i = portStart; i <= portEnd; i++)
                {
                    try
                    {
                        IDictionary props = new Hashtable();
                        props["port"] = i;
                        // Setting rejectRemoteRequests refuses connections that come from other
                        // machines.
                        props["rejectRemoteRequests"] = true;
                        channel = new TcpChannel(props, null, null);
                        ChannelServices.RegisterChannel(channel);
                        break;
                    }
                    catch (SocketException) { }
                }

                // When every port failed the loop leaves i at 30001, so Launch returns without
                // marshaling anything.
                if (i > portEnd) return;

                handler = new ServerHandler(this, mcHost);

                objRef = RemotingServices.Marshal(handler);
                uri = objRef.URI;

                RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Jallalia\\NetRemoteServer\\NRMBMCChannel");
                if (key != null)
                {
                    key.SetValue("Port", i);
                    key.SetValue("URI", uri);
                    key.Close();
                }
                else
                {
                    MessageBox.Show("Error saving name");
                }

                running = true;

                // Shows a non-modal notice with timeout 3, then polls every 2.5 seconds so Launch
                // does not return while running stays true.
                handler.Dialog("Link Ready","MediaBridge",1,3,false);
                while (running)
                    System.Threading.Thread.Sleep(2500);
            }
            catch(Exception x)
            {
                MessageBox.Show(x.ToString());
            }
        }

        #endregion
        public class ServerHandler : AbstractHandler
        {
            NRMBMCHandler parent;
            AddInHost mcHost;
            public AddInHost MCHost
            {
                set { mcHost = value; }
            }

            public ServerHandler(NRMBMCHandler parent, AddInHost mcHost)
            {
                this.mcHost = mcHost;
                this.parent = parent;
            }


            public override int Volume
            {
                get
                {
                    return mcHost.AudioMixer.Volume;
                }
                set
                {
                    AudioMixer mixer = mcHost.AudioMixer;
                    int current = mixer.Volume;
                    // Steps the mixer one notch at a time toward value; e.g. from 10 to 13 it
                    // calls VolumeUp until the volume reads 13. A step that leaves the volume
                    // unchanged, as at the mixer's limit, ends the loop so it cannot spin forever.
                    if (current < value)
                    {
                        while (mixer.Volume < value)
                        {
                            mixer.VolumeUp();
                            if (mixer.Volume == current) break;
                            current = mixer.Volume;
                        }
                    }
                    else if (current > value)
                    {
                        while (mixer.Volume > value)
                        {
                            mixer.VolumeDown();
                            if (mixer.Volume == current) break;
                            current = mixer.Volume;
                        }
                    }
                }
            }

            public override int PlayMediaList(int type, string[] filelist, bool add)
            {
                try
                {
                    if (mcHost == null) return 0;
                    int ret = 0;
                    // Type 9 opens photo pages instead of playing: several files start a slideshow
                    // of the first file's folder, one file opens its details page, and an empty
                    // array throws on filelist[0], landing in the catch and returning 0.
                    if (type == 9)
                    {
                        ret = filelist.Length;
                        if (ret > 1)
                        {
                            FileInfo fi = new FileInfo(filelist[0]);
                            mcHost.HostControl.NavigateToPage(PageId.SlideShow, fi.Directory.FullName);
                        }
                        else
                        {
                            mcHost.HostControl.NavigateToPage(PageId2.PhotoDetails, filelist[0]);
                        }
                    }
                    else
                    {
                        MediaExperience exp = mcHost.CurrentExperience;
                        // For type 1, full-screen non-audio playback is left by going to the Start
                        // page before queueing.
                        if (type == 1 && exp != null && exp.IsFullScreen && !MediaProperties.MediaType.Equals("Audio"))
                        {
                            mcHost.HostControl.NavigateToPage(PageId.Start, null);
                        }
                        foreach(string f in filelist)
                        {
                            string escaped = f.Replace("\\","\\\\");
                            mcHost.HostControl.PlayMedia((Microsoft.MediaCenter.Extensibility.MediaType)type, escaped, add);
                            // After the first file, add is forced true so later files are appended
                            // rather than replacing it; ret counts the files passed.
                            add = true;
                            ret++;
                        }
                        // Every type except 1 switches the current experience to full screen after
                        // queueing.
                        if (type != 1)
                        {
                            mcHost.CurrentExperience.GoToFullScreen();
                        }
                    }
                    return ret;
                }
                catch (Exception x)
                {
                    MessageBox.Show("Exception playing media : " + x.ToString());
                    return 0;
                }
            }

            public override bool GoPage(System.Guid guid, object param)
            {
               // Only a 0 return from NavigateToPage counts as success.
               return mcHost.HostControl.NavigateToPage(guid, param)==0;
               
            }

            public override int Dialog(string text, string caption, int dialogType, int timeout, bool isModal)
            {
                return mcHost.HostControl.Dialog(text, caption, dialogType, timeout, isModal);
            }

            public override object InitializeLifetimeService()
            {
                System.Runtime.Remoting.Lifetime.ILease lease = (System.Runtime.Remoting.Lifetime.ILease)base.InitializeLifetimeService();
                // Lease times can only be changed while the lease is still Initial; 24*365 hours
                // keeps the marshaled handler's lease from expiring for about a year.
                if (lease.CurrentState == System.Runtime.Remoting.Lifetime.LeaseState.Initial)
                {
                    lease.InitialLeaseTime = TimeSpan.FromHours(24 * 365);
                }
               return lease;
            }

        }
    }
}

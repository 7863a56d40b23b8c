/*
 * Declares the remotable contract for a Media Center controller: playing lists of media, reading
 * and setting volume, navigating pages, and showing dialogs across remoting boundaries.
 */
using System;
using Microsoft.MediaCenter.AddIn;
using Microsoft.MediaCenter.Extensibility;

namespace com.Jallalia.MediaBridge.Plugin.WXPMCE
{
    public abstract class AbstractHandler : MarshalByRefObject
    {
        public abstract int PlayMediaList(int type, string[] files, bool add);
        public abstract int Volume { get; set; }
        public abstract bool GoPage(Guid guidPageId, Object pageParameters);
        public abstract int Dialog(string text, string caption, int dialogType, int timeout, bool isModal);
    }
}

// Stand-in for Windows Media Center's add-in host (Microsoft.MediaCenter.AddIn and
// Microsoft.MediaCenter.Extensibility): only the members the bridge's add-in uses. It plays
// nothing; it keeps what it was told where a caller can read it back.
using System;
using System.Collections;
using Microsoft.MediaCenter.Extensibility;

namespace Microsoft.MediaCenter.AddIn
{
	public interface IAddInModule
	{
		void Initialize(IDictionary dictAppInfo, IDictionary dictEntryPoint);
		void Uninitialize();
	}

	public interface IAddInEntryPoint
	{
		void Launch(AddInHost host);
	}

	public class AddInHost
	{
		private AudioMixer mixer = new AudioMixer();
		private HostControl control = new HostControl();

		public AudioMixer AudioMixer
		{
			get { return mixer; }
		}

		public HostControl HostControl
		{
			get { return control; }
		}

		/// <summary>Null until media is played.</summary>
		public MediaExperience CurrentExperience
		{
			get { return control.Experience; }
		}
	}
}

namespace Microsoft.MediaCenter.Extensibility
{
	public enum MediaType
	{
		Audio = 1
	}

	public class PageId
	{
		public static readonly Guid SlideShow = new Guid("6a1b0f3e-0001-4c1e-9d2a-53a1de000001");
		public static readonly Guid Start = new Guid("6a1b0f3e-0002-4c1e-9d2a-53a1de000002");
	}

	public class PageId2
	{
		public static readonly Guid PhotoDetails = new Guid("6a1b0f3e-0003-4c1e-9d2a-53a1de000003");
	}

	public class MediaProperties
	{
		private static string mediaType = "";

		/// <summary>The kind of media now playing, "Audio" for music.</summary>
		public static string MediaType
		{
			get { return mediaType; }
			set { mediaType = value; }
		}
	}

	/// <summary>Volume runs from 0 to 50, one step at a time.</summary>
	public class AudioMixer
	{
		private int volume = 20;

		public int Volume
		{
			get { return volume; }
		}

		public void VolumeUp()
		{
			volume = Math.Min(volume + 1, 50);
		}

		public void VolumeDown()
		{
			volume = Math.Max(volume - 1, 0);
		}
	}

	public class MediaExperience
	{
		private bool fullScreen;

		public bool IsFullScreen
		{
			get { return fullScreen; }
		}

		public void GoToFullScreen()
		{
			fullScreen = true;
		}
	}

	public class HostControl
	{
		private Guid page;
		private object pageParameter;
		private string dialogText;
		private ArrayList media = new ArrayList();
		private MediaExperience experience;

		public Guid Page
		{
			get { return page; }
		}

		public object PageParameter
		{
			get { return pageParameter; }
		}

		public string DialogText
		{
			get { return dialogText; }
		}

		/// <summary>The files now playing.</summary>
		public ArrayList Media
		{
			get { return media; }
		}

		public MediaExperience Experience
		{
			get { return experience; }
		}

		public int NavigateToPage(Guid page, object pageParameter)
		{
			this.page = page;
			this.pageParameter = pageParameter;
			return 0;
		}

		public int Dialog(string text, string caption, int dialogType, int timeout, bool isModal)
		{
			dialogText = text;
			return 1;
		}

		/// <summary>
		/// Without add, the file replaces what plays in a new experience.
		/// </summary>
		public void PlayMedia(MediaType type, string file, bool add)
		{
			if (!add)
				media.Clear();
			if (!add || experience == null)
				experience = new MediaExperience();
			media.Add(file);
			MediaProperties.MediaType = type.ToString();
		}
	}
}

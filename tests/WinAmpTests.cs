using System;
using System.IO;
using ActiveWinamp;
using com.Jallalia.MediaBridge.Plugin;
using com.Jallalia.MediaBridge.Plugin.WinAmp;
using Xunit;

namespace Tests
{
	public class WinAmpTests
	{
		/// <summary>
		/// xUnit builds a new class instance per fact, so each test starts with a fresh plugin and
		/// instance.
		/// </summary>
		private Plugin plugin = new Plugin();
		private PluginInstance winamp;

		public WinAmpTests()
		{
			Library.Use();
			plugin.Initialize(null);
			winamp = (PluginInstance)plugin.CreateInstance();
		}

		private IApplication Player
		{
			get { return winamp.WinAmp; }
		}

		[Fact]
		public void InitializeFillsTheCache()
		{
			// The cache holds six tracks: Dawn, Noon, Breeze, Gale, Night and Dusk.
			Assert.Equal(6, plugin.Cache.Length);
			Assert.Equal("WinAmp", winamp.Name);
			plugin.Uninitialize();
		}

		[Fact]
		public void LibraryBrowsesByGenreArtistAndAlbum()
		{
			// Each path level goes one step down: "" lists genres, then artists, then albums, then
			// tracks.
			Assert.Equal("Rock,Jazz", Library.Names(winamp.GetLibrary("")));
			Assert.Equal("Alpha,Beta", Library.Names(winamp.GetLibrary("Rock")));
			Assert.Equal("First Light,Second Wind", Library.Names(winamp.GetLibrary("Rock\\Alpha")));
			Assert.Equal("Breeze", Library.Names(winamp.GetLibrary("Rock\\Alpha\\Second Wind")));
			Assert.Equal("Dawn", winamp.GetLibraryItem(Library.Dawn).Name);
			Assert.Null(winamp.GetLibraryItem("none.mp3"));

			// A one-slot page is filled with the first folder. With a null page and count 0, the
			// next call returns the rest. Keys here are genre\album, and start and folders end at
			// 2.
			MBItem[] page = new MBItem[1];
			int start = 0, folders = 0, count = 0;
			winamp.FillGAC(ref page, "Rock", true, ref start, ref folders, ref count);
			Assert.Equal("Rock\\First Light", page[0].UniqueKey);
			Assert.Equal(MBItemType.Folder, page[0].Type);
			page = null;
			count = 0;
			winamp.FillGAC(ref page, "Rock", true, ref start, ref folders, ref count);
			Assert.Equal("Second Wind", Library.Names(page));
			Assert.Equal(2, start);
			Assert.Equal(2, folders);

			page = null;
			start = folders = count = 0;
			// Second Wind spans artists Alpha and Beta, so genre\album holds both Gale and Breeze.
			winamp.FillGAC(ref page, "Rock\\Second Wind", true, ref start, ref folders, ref count);
			Assert.Equal("Gale,Breeze", Library.Names(page));
			Assert.Equal(0, folders);
			Assert.Equal(2, count);
		}

		[Fact]
		public void SearchFindsTextOrTakesARawQuery()
		{
			Assert.Equal("Breeze,Gale", Library.Names(winamp.SearchLibrary("wind")));
			// A leading "?" passes the rest through as a raw query.
			Assert.Equal("Dusk,Night", Library.Names(winamp.SearchLibrary("?genre = \"jazz\"")));
		}

		[Fact]
		public void AlbumsPlayInEachMode()
		{
			Assert.Equal("Noon,Dawn", Library.Names(winamp.GetTracksForAlbum("First Light").Items));
			Assert.Equal("Breeze", Library.Names(winamp.GetTracksForArtistAlbum("Alpha", "Second Wind").Items));
			Assert.Equal("Gale", Library.Names(winamp.GetTracksForGenreArtistAlbum("Rock", "Beta", "Second Wind").Items));
			MBPlaylist wind = winamp.GetTracksForGenreAlbum("Rock", "Second Wind");
			Assert.Equal("Gale,Breeze", Library.Names(wind.Items));

			Assert.True(winamp.GetTracksForAlbum("Blue Hour").Play(PlayMode.Restart));
			Assert.True(winamp.PlayState);
			// Trace: Restart gives Night,Dusk. Play,1 appends Dawn. AddAfterCurrent puts
			// Gale,Breeze after Night. AddFirst,0 puts Noon first. Night stays current throughout.
			winamp.GetTracksForAlbum("First Light").Play(PlayMode.Play, 1);
			wind.Play(PlayMode.AddAfterCurrent);
			winamp.GetTracksForAlbum("First Light").Play(PlayMode.AddFirst, 0);
			Assert.Equal("Noon,Night,Gale,Breeze,Dusk,Dawn", Library.Names(winamp.CurrentPlaylist));
			Assert.Equal("Night", winamp.CurrentItem.Name);

			// Index 0 plays only the first track; -1 plays the whole path.
			Assert.True(winamp.PlayLibrary("Jazz\\Gamma\\Blue Hour", 0, PlayMode.Restart));
			Assert.Equal("Night", Library.Names(winamp.CurrentPlaylist));
			Assert.True(winamp.PlayLibrary("Rock\\Second Wind", -1, PlayMode.Restart));
			Assert.Equal("Gale,Breeze", Library.Names(winamp.CurrentPlaylist));
		}

		[Fact]
		public void PlayFileInEachMode()
		{
			winamp.PlayFile(Library.Dawn, PlayMode.Restart, 0);
			Assert.True(winamp.PlayState);
			winamp.PlayFile("/elsewhere/Outside.mp3", PlayMode.Play, 0);
			winamp.PlayFile(Library.Gale, PlayMode.AddFirst, 0);
			winamp.PlayFile(Library.Gale, PlayMode.AddAfterCurrent, 0);
			// AddAfterCurrent places Gale after Dawn, the current track, and AddFirst puts the
			// other Gale at the front.
			Assert.Equal("Gale,Dawn,Gale,Outside", Library.Names(winamp.CurrentPlaylist));
			Assert.Equal("Dawn", winamp.CurrentItem.Name);
		}

		[Fact]
		public void RemovingThePlayingTrackPlaysTheNext()
		{
			winamp.GetTracksForAlbum("First Light").Play(PlayMode.Restart);
			winamp.PlayFile(Library.Gale, PlayMode.Play, 0);
			Assert.Equal(3, winamp.CurrentPlaylistLength);
			winamp.PlaylistPosition = 1;
			Assert.Equal("Dawn", winamp.CurrentItem.Name);

			// Removing the playing track moves on to the next one and keeps playing.
			Assert.True(winamp.RemovePlaylistFile(1));
			Assert.Equal("Noon,Gale", Library.Names(winamp.CurrentPlaylist));
			Assert.Equal("Gale", winamp.CurrentItem.Name);
			Assert.True(winamp.PlayState);
		}

		[Fact]
		public void PlaylistPlacesAreZeroBasedOverOneBased()
		{
			winamp.GetTracksForAlbum("First Light").Play(PlayMode.Restart);
			Assert.Equal(0, winamp.PlaylistPosition);
			Assert.Equal("Noon", winamp.GetCurrentPlaylistItem(0).Name);
			Assert.Null(winamp.GetCurrentPlaylistItem(2));
			winamp.PlaylistPosition = 1;
			// Plugin positions are 0-based and the player's are 1-based, so 1 maps to 2.
			Assert.Equal(2, Player.Playlist.Position);
			winamp.RemovePlaylistFile(0);
			Assert.Equal("Dawn", Library.Names(winamp.CurrentPlaylist));
		}

		[Fact]
		public void TransportDrivesThePlayer()
		{
			Assert.Equal(0, winamp.TrackPosition);
			winamp.GetTracksForAlbum("Blue Hour").Play(PlayMode.Restart);
			winamp.Pause();
			Assert.False(winamp.PlayState);
			winamp.PlayState = true;
			Assert.True(winamp.PlayState);
			winamp.NextTrack();
			Assert.Equal("Dusk", winamp.CurrentItem.Name);
			winamp.PreviousTrack();
			Assert.Equal("Night", winamp.CurrentItem.Name);
			winamp.TrackPosition = 93;
			// TrackPosition is in seconds and Player.Position in milliseconds: 93 → 93000.
			Assert.Equal(93000, Player.Position);
			Assert.Equal(93, winamp.TrackPosition);
			winamp.Stop();
			Assert.False(winamp.PlayState);
			winamp.Play();
			Assert.True(winamp.PlayState);
		}

		[Fact]
		public void ShuffleAndRepeatReachThePlayer()
		{
			winamp.ShuffleState = true;
			winamp.ContinuousState = true;
			Assert.True(Player.Shuffle && Player.Repeat);
			Assert.True(winamp.ShuffleState && winamp.ContinuousState);
		}

		[Fact]
		public void MixerScalesToThePlayersRanges()
		{
			winamp.Volume = 50;
			// 50 × 255 / 100 = 127.5, truncated to 127. Reading back, 127 × 100 / 255 = 49.8 → 49.
			// Balance: -50 × 127 / 100 = -63.5 → -63, read back as -49.
			Assert.Equal(127, Player.Volume);
			Assert.Equal(49, winamp.Volume);
			winamp.Balance = -50;
			Assert.Equal(-63, Player.Panning);
			Assert.Equal(-49, winamp.Balance);

			winamp.Mute = true;
			Assert.True(winamp.Mute);
			// Unmuting restores the earlier 127.
			winamp.Mute = false;
			Assert.Equal(127, Player.Volume);
		}

		[Fact]
		public void ItemsGiveFieldsRatingAndCover()
		{
			MBItem dawn = winamp.GetLibraryItem(Library.Dawn);
			Assert.Equal("04:05", dawn["TrackLength"]);
			Assert.Equal("Alpha", dawn["Album Artist (auto)"]);
			Assert.Equal("1", dawn["Track #"]);
			Assert.Equal("Rock", dawn["Genre"]);
			// A field with no value comes back as "", not null.
			Assert.Equal("", dawn["Composer"]);
			Assert.Null(dawn.AlbumCover);

			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "Folder.jpg"), "");
			// The cover path is expected with backslashes, so the temp folder is converted to
			// match.
			folder = folder.Replace('/', '\\');
			winamp.PlayFile(folder + "\\Song.mp3", PlayMode.Restart, 0);
			MBItem song = winamp.CurrentItem;
			Assert.Equal(folder + "\\Folder.jpg", song.AlbumCover);
			// The rating goes to the player's 1-based entry [1]. Rating Dawn afterwards leaves the
			// current item's rating unchanged.
			song.Rating = 4;
			Assert.Equal(4, ((IMediaItem)Player.Playlist[1]).Rating);
			Assert.Equal(4, winamp.CurrentItem.Rating);
			dawn.Rating = 2;
			Assert.Equal(2, dawn.Rating);
			Assert.Equal(4, winamp.CurrentItem.Rating);
		}

		[Fact]
		public void LookupsKeepOnlyExactMatches()
		{
			// Matching is case-sensitive, and null or empty values match nothing rather than
			// everything.
			Assert.Empty(winamp.GetTracksForArtistAlbum("alpha", "First Light").Items);
			Assert.Empty(winamp.GetTracksForGenreAlbum(null, "Second Wind").Items);
			Assert.Empty(winamp.GetTracksForGenreArtistAlbum("Rock", "Alpha", "").Items);
		}
	}
}

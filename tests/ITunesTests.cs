using System;
using System.IO;
using com.Jallalia.MediaBridge.Plugin;
using com.Jallalia.MediaBridge.Plugin.iTunes;
using Xunit;

namespace Tests
{
	public class ITunesTests
	{
		private Plugin plugin = new Plugin();
		private PluginInstance itunes;

		public ITunesTests()
		{
			Library.Use();
			plugin.Initialize(null);
			itunes = (PluginInstance)plugin.CreateInstance();
		}

		private string Queue
		{
			get { return Library.Names(itunes.GetPlaylist("Queue").Items); }
		}

		[Fact]
		public void InitializeFillsTheCache()
		{
			Assert.Equal(6, plugin.Cache.Length);
			Assert.Equal("iTunes", itunes.Name);
			plugin.Uninitialize();
		}

		[Fact]
		public void LibraryBrowsesAndPlays()
		{
			// A genre and artist path lists that artist's albums in the genre.
			Assert.Equal("First Light,Second Wind", Library.Names(itunes.GetLibrary("Rock\\Alpha")));
			MBItem[] page = null;
			int start = 0, folders = 0, count = 0;
			itunes.FillGAC(ref page, "Rock\\Second Wind", true, ref start, ref folders, ref count);
			Assert.Equal("Breeze,Gale", Library.Names(page));
			Assert.Equal("Dawn", itunes.GetLibraryItem(Library.Dawn).Name);

			// The path names genre, artist and album, so only Beta's track of Second Wind is
			// played.
			Assert.True(itunes.PlayLibrary("Rock\\Beta\\Second Wind", -1, PlayMode.Restart));
			Assert.Equal("Gale", itunes.CurrentItem.Name);
		}

		[Fact]
		public void SearchFindsText()
		{
			Assert.Equal("Breeze,Gale", Library.Names(itunes.SearchLibrary("wind")));
			Assert.Empty(itunes.SearchLibrary("nothing like it"));
		}

		[Fact]
		public void AlbumsPlayThroughTheQueue()
		{
			Assert.Equal("Dawn,Noon", Library.Names(itunes.GetTracksForAlbum("First Light").Items));
			Assert.Equal("Breeze", Library.Names(itunes.GetTracksForArtistAlbum("Alpha", "Second Wind").Items));
			Assert.Equal("Breeze,Gale", Library.Names(itunes.GetTracksForGenreAlbum("Rock", "Second Wind").Items));
			Assert.Equal("Gale", Library.Names(itunes.GetTracksForGenreArtistAlbum("Rock", "Beta", "Second Wind").Items));
			// Artist names match case-sensitively: "alpha" finds nothing.
			Assert.Empty(itunes.GetTracksForArtistAlbum("alpha", "First Light").Items);
			Assert.Empty(itunes.GetTracksForGenreAlbum(null, "Second Wind").Items);

			Assert.True(itunes.GetTracksForAlbum("First Light").Play(PlayMode.Restart));
			Assert.True(itunes.PlayState);
			Assert.Equal("Dawn", itunes.CurrentItem.Name);
			// The second argument picks one track of the album by 0-based index: 1 is Night, 0 is
			// Dusk.
			itunes.GetTracksForAlbum("Blue Hour").Play(PlayMode.AddFirst, 1);
			itunes.GetTracksForAlbum("Blue Hour").Play(PlayMode.AddAfterCurrent, 0);
			itunes.GetTracksForAlbum("Second Wind").Play(PlayMode.Play);
			// Neither added track goes ahead of Dawn and Noon, and Play appends the whole album at
			// the end.
			Assert.Equal("Dawn,Noon,Night,Dusk,Breeze,Gale", Queue);
		}

		[Fact]
		public void RestartEmptiesTheQueue()
		{
			itunes.GetTracksForAlbum("First Light").Play(PlayMode.Play);
			// Restart drops the queue and leaves only the picked track, which becomes current.
			itunes.GetTracksForAlbum("Blue Hour").Play(PlayMode.Restart, 0);
			Assert.Equal("Dusk", Queue);
			Assert.Equal("Dusk", itunes.CurrentItem.Name);
		}

		[Fact]
		public void NamedPlaylistsPlay()
		{
			MBUserPlaylist mix = itunes.GetUserPlaylist("Mix", true);
			mix.Add(itunes.GetTracksForAlbum("Blue Hour").Items, PlaylistAddPosition.End);
			Assert.Equal(new string[] { "Mix" }, itunes.GetPlaylists());
			Assert.Null(itunes.GetPlaylist("None"));

			MBPlaylist named = itunes.GetPlaylist("Mix");
			// Playlist items are indexed from 0; Blue Hour holds Dusk then Night.
			Assert.Equal("Night", named[1].Name);
			mix.Add(itunes.GetTracksForAlbum("First Light").Items, PlaylistAddPosition.End);
			// The playlist fetched earlier still lists only Dusk and Night after First Light is
			// added to Mix.
			Assert.Equal("Dusk,Night", Library.Names(named.Items));
			named.Play(PlayMode.Restart);
			Assert.Equal("Dusk,Night", Queue);
		}

		[Fact]
		public void UserPlaylistsAreFoundMadeRenamedAndEdited()
		{
			// With false, a missing playlist gives null and nothing is created.
			Assert.Null(itunes.GetUserPlaylist("Mix", false));
			itunes.GetUserPlaylist("Mix", true).Name = "Evening";
			Assert.Equal("Evening", itunes.GetUserPlaylists()[0].Name);

			MBUserPlaylist evening = itunes.GetUserPlaylist("Evening", false);
			evening.Add(itunes.GetTracksForAlbum("Second Wind").Items, PlaylistAddPosition.End);
			evening.Add(itunes.GetTracksForAlbum("Blue Hour").Items, PlaylistAddPosition.End);
			// Only Gale matches Rock, Beta and Second Wind, so Breeze stays.
			evening.Remove(itunes.GetTracksForGenreArtistAlbum("Rock", "Beta", "Second Wind").Items);
			Assert.Equal("Breeze,Dusk,Night", Library.Names(itunes.GetPlaylist("Evening").Items));
		}

		[Fact]
		public void PlayFileAddsToTheLibraryAndQueue()
		{
			itunes.PlayFile(Library.Gale, PlayMode.Restart, 0);
			itunes.PlayFile("/elsewhere/Outside.mp3", PlayMode.Play, 0);
			// A file outside the library is added to it and appended to the queue; the current
			// track does not change.
			Assert.Equal("Gale,Outside", Queue);
			Assert.Equal("Gale", itunes.CurrentItem.Name);
			Assert.Single(itunes.SearchLibrary("Outside"));
		}

		[Fact]
		public void PlayingNowAndTransport()
		{
			itunes.GetTracksForAlbum("First Light").Play(PlayMode.Restart);
			itunes.GetTracksForAlbum("Blue Hour").Play(PlayMode.Play);
			Assert.Equal(4, itunes.CurrentPlaylistLength);
			Assert.Equal("Dusk", itunes.GetCurrentPlaylistItem(2).Name);
			// Positions are 0-based, so 4 is past the end of the four-track list and gives null.
			Assert.Null(itunes.GetCurrentPlaylistItem(4));
			itunes.PlaylistPosition = 1;
			Assert.Equal("Noon", itunes.CurrentItem.Name);
			itunes.NextTrack();
			Assert.Equal(2, itunes.PlaylistPosition);
			itunes.PreviousTrack();
			// Previous went back to Noon, so removing index 0 drops Dawn.
			itunes.RemovePlaylistFile(0);
			Assert.Equal("Noon,Dusk,Night", Library.Names(itunes.CurrentPlaylist));

			itunes.PlayState = false;
			Assert.False(itunes.PlayState);
			itunes.Play();
			itunes.TrackPosition = 42;
			Assert.Equal(42, itunes.TrackPosition);
			itunes.Stop();
			// Stop rewinds the track to 0.
			Assert.Equal(0, itunes.TrackPosition);

			itunes.ShuffleState = true;
			itunes.ContinuousState = true;
			Assert.True(itunes.ShuffleState && itunes.ContinuousState);
		}

		[Fact]
		public void MixerHasVolumeAndMuteButNoBalance()
		{
			itunes.Volume = 30;
			itunes.Mute = true;
			// The balance setting is ignored and always reads 0.
			itunes.Balance = 50;
			Assert.Equal(30, itunes.Volume);
			Assert.True(itunes.Mute);
			Assert.Equal(0, itunes.Balance);
		}

		[Fact]
		public void ItemsGiveFieldsAndRating()
		{
			MBItem dawn = itunes.GetLibraryItem(Library.Dawn);
			// TrackLength is minutes and seconds, zero-padded: 245 seconds read as 04:05.
			Assert.Equal("04:05", dawn["TrackLength"]);
			Assert.Equal("Alpha", dawn["Artist"]);
			Assert.Equal("1", dawn["Track #"]);
			Assert.Equal("1", dawn.UniqueKey);
			dawn.Rating = 80;
			// A fresh search sees the new rating, so it is kept in the track, not the item.
			Assert.Equal(80, itunes.SearchLibrary("Dawn")[0].Rating);
		}
	}
}

/*
 * Tests PlayerManager against the server reached through Backend.instance, whose StartSession
 * hands back the stored server copy of a player. StartPlayer boots the game and returns the
 * manager, and ServerCopy reads what the server holds for an id. The tests cover id creation and
 * reuse, debounced updates, Facebook login and avatars, global score encoding and bans, and player
 * reports. The constructor subscribes to the static onPlayerUpdated event to count updates, and
 * Dispose unsubscribes so counts don't leak into other tests.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : GameTest
{
	private int _updates;

	public PlayerTests()
	{
		PlayerManager.onPlayerUpdated += OnPlayerUpdated;
	}

	private void OnPlayerUpdated(Player player) { _updates++; }

	private static PlayerManager StartPlayer()
	{
		return StartGame().GetComponent<PlayerManager>();
	}

	private static Player ServerCopy(string id)
	{
		Player copy = null;
		// Relies on the callback running before StartSession returns; otherwise copy would still
		// be null.
		Backend.instance.StartSession(new Player { id = id }, p => copy = p);
		return copy;
	}

	[Fact]
	public void FirstStartMakesAnIdStartsASessionAndPushesTheFarmLevel()
	{
		PlayerManager players = StartPlayer();
		string id = PlayerPrefs.GetString("ID");
		Assert.False(Utils.IsEmpty(id));
		Assert.False(Utils.IsEmpty(PlayerPrefs.GetString("localID")));
		Assert.Equal(id, players.player.id);
		Assert.True(players.isInitialized);
		Assert.True(Backend.instance.IsSubscribedTo(id));
		Assert.Equal(1, ServerCopy(id).level);
		Assert.Equal(1, PlayerPrefs.GetInt("level"));
		Assert.Equal(0, PlayerPrefs.GetInt("flag1"));
		bool called = false;
		// The manager is already initialized, so the callback runs at once.
		players.Initialize(() => called = true);
		Assert.True(called);
		players.ChangeAvatar();
		GameController.farmLevel = 7;
		GameController.farmLevelController.totalExperience = 250;
		players.UpdatePlayer();

		Engine.Quit();
		_log.Clear();
		Assert.Equal(id, StartPlayer().player.id);
		Assert.DoesNotContain(_log, l => l.StartsWith("Generated Unique ID"));
		// The global score packs experience times 1000 plus level: 250 and 7 give 250007.
		Assert.Contains("global score update to: 250007", _log);
		Player restored = ServerCopy(id);
		Assert.Equal(7, restored.level);
		Assert.Equal(1, restored.avatarIndex);
	}

	[Fact]
	public void LazyUpdatesAreDebouncedAndDroppedWhenTheServerIsLost()
	{
		PlayerManager players = StartPlayer();
		_updates = 0;
		// Calls at 0 s and twice at 5 s merge into one: none by 14 s, one by 16 s, so the wait
		// restarts with each call and lasts about 10 s.
		players.UpdatePlayerLazy();
		Engine.Run(5);
		players.UpdatePlayerLazy();
		players.UpdatePlayerLazy();
		Engine.Run(9);
		Assert.Equal(0, _updates);
		Engine.Run(2);
		Assert.Equal(1, _updates);

		players.UpdatePlayerLazy();
		Application.internetReachability = NetworkReachability.NotReachable;
		// Losing the network un-initializes the manager, and resuming re-initializes it; the
		// pending lazy update is dropped, since 11 s pass with no update.
		Engine.Run(1);
		Assert.False(players.isInitialized);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		Engine.Pause(false);
		Assert.True(players.isInitialized);
		int restored = _updates;
		Engine.Run(11);
		Assert.Equal(restored, _updates);
	}

	[Fact]
	public void FacebookLoginSetsTheIdAndTheAvatarFollowsTheIndex()
	{
		PlayerManager players = StartPlayer();
		var image = new GameObject("Avatar", typeof(Image)).GetComponent<Image>();
		FacebookUser user = new FacebookUser();
		// With no FACEBOOK_USER_ID set, login gives null and the picture falls back to the dummy
		// sprite.
		players.FacebookLogin(u => user = u);
		Assert.Null(user);
		Assert.False(players.IsLoggedToFacebook());
		players.DisplayPicture(image);
		Assert.Equal("player_dummy", image.sprite.name);

		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "fb-42");
		players.FacebookLogin(u => user = u);
		Assert.Equal("fb-42", players.player.facebookId);
		Assert.True(players.IsLoggedToFacebook());
		players.DisplayPicture(image);
		Assert.Equal("fb-42", image.sprite.name);
		// The facebook id reaches the server only through the delayed update, hence the 11 s run.
		Engine.Run(11);
		Assert.Equal("fb-42", ServerCopy(players.playerId).facebookId);

		players.ChangeAvatar();
		Assert.Equal(1, GameController.avatarIndex);
		players.DisplayPicture(image);
		Assert.Equal("Sprites/Avatars/Avatar1", image.sprite.name);
		// Eighteen changes in all bring the index back to 0.
		for (int i = 0; i < 17; i++) players.ChangeAvatar();
		Assert.Equal(0, GameController.avatarIndex);

		players.FacebookLogout();
		Assert.False(players.IsLoggedToFacebook());
		Assert.Equal(string.Empty, players.player.facebookId);
	}

	[Fact]
	public void BannedPlayersSendNoScoreAndScoresDecode()
	{
		PlayerManager players = StartPlayer();
		// 250012 decodes as 250012 / 1000 = 250 experience, with the remainder 12 as the level.
		Assert.Equal(12, players.GetLevelFromGlobalScore(250012));
		Assert.Equal(250, players.GetTotalExperienceFromGlobalScore(250012));
		players.UpdateGlobalScore(250);
		// The level is still 1 here, giving 250001.
		Assert.Contains("global score update to: 250001", _log);

		_log.Clear();
		players.player.banned = true;
		players.UpdateGlobalScore(300);
		Assert.Contains("Banned player can't submit scores", _log);
		Assert.DoesNotContain(_log, l => l.Contains("score update to"));
	}

	[Fact]
	public void ReportingAnotherPlayerGoesToTheServerOrShowsTheOfflineAlert()
	{
		PlayerManager players = StartPlayer();
		players.ReportCurrentPlayer();
		// Reporting the player's own profile opens no dialog.
		Assert.Null(UIController.canvas.GetComponentInChildren<ReportDialog>());

		players.OnPlayerChanged(PlayerManager.fakeFriend);
		players.ReportCurrentPlayer();
		// Choosing a reason sends it to the server and closes the dialog.
		UIController.canvas.GetComponentInChildren<ReportDialog>().SelectReason(2);
		Assert.Contains("Server: player fakeFriend reported for reason 2", _log);
		Assert.Null(UIController.canvas.GetComponentInChildren<ReportDialog>());

		Application.internetReachability = NetworkReachability.NotReachable;
		// Offline, no dialog opens; a localized offline toast shows instead.
		players.ReportCurrentPlayer();
		Assert.Null(UIController.canvas.GetComponentInChildren<ReportDialog>());
		Assert.Equal(Utils.GetLocalized("UI.OfflineAlert"), UIController.canvas.GetComponentInChildren<ToastMessage>().text);
	}

	public override void Dispose()
	{
		base.Dispose();
		Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", null);
		PlayerManager.onPlayerUpdated -= OnPlayerUpdated;
	}
}

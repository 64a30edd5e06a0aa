/*
 * Tests TimeSync, which keeps a clock offset in the timeOffset pref and a cumulated local total.
 * Starting the game syncs with the backend, pausing saves the offset and boot markers, and
 * quitting writes game.sav, which carries the totals into the next start. DEBUG_OFFSET shifts time
 * for the hours-away check, and Dispose resets it to zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

public class TimeSyncTests : GameTest
{
	[Fact]
	public void ServerClockSetsTheOffsetAndTheSaveKeepsTheTotals()
	{
		PlayerPrefs.SetInt("timeOffset", 100);
		StartGame();
		TimeSync clock = GameController.unbiasedTime;
		// The stored offset of 100 goes into the cumulated local time, while the backend sets the
		// new offset to 0.
		Assert.Contains("Time offset from backend: 0", _log);
		Assert.InRange((clock.UtcNow - DateTime.UtcNow).TotalSeconds, -2, 2);
		Assert.Equal(100, clock.cumulatedLocalTime);

		Engine.Pause(true);
		Assert.Equal(0, PlayerPrefs.GetInt("timeOffset"));
		Assert.True(PlayerPrefs.HasKey("lastBootTime") && PlayerPrefs.HasKey("lastUptime"));
		Engine.Pause(false);
		Engine.Quit();
		Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "game.sav")));

		// Minus three hours makes the next start see 3 hours since the last play.
		TimeSync.DEBUG_OFFSET = -3 * 3600;
		StartGame();
		Assert.Equal(3, GameController.hoursFromLastPlay);
		Assert.Equal(100, GameController.unbiasedTime.cumulatedLocalTime);
		// 100 seconds prints as 0:01:40.
		Assert.Contains("Cumulated local: 0:01:40", GameController.unbiasedTime.ToString());

		Engine.Quit();
		Application.internetReachability = NetworkReachability.NotReachable;
		PlayerPrefs.SetInt("timeOffset", 50);
		StartGame();
		Engine.Quit();
		StartGame();
		// An offline start with 50 stored gives 100 + 50 = 150 after the next restart.
		Assert.Equal(150, GameController.unbiasedTime.cumulatedLocalTime);
	}

	[Fact]
	public void OnlyForwardClockMovesCountAndFailedNtpKeepsTheLocalOffset()
	{
		PlayerPrefs.SetInt("timeOffset", 100);
		var clock = new GameObject("Clock").AddComponent<TimeSync>();
		Assert.Equal(100, clock.cumulatedLocalTime);
		Engine.Pause(true);
		// Going from 100 to 40 adds nothing; going from 40 to 90 adds the forward 50, giving 150.
		PlayerPrefs.SetInt("timeOffset", 40);
		Engine.Pause(false);
		Assert.Equal(100, clock.cumulatedLocalTime);
		Engine.Pause(true);
		PlayerPrefs.SetInt("timeOffset", 90);
		Engine.Pause(false);
		Assert.Equal(150, clock.cumulatedLocalTime);

		clock.StartCoroutine(clock.SyncWithNetwork());
		// Steps frames with short real sleeps, for up to 1000 tries, until the sync logs that it
		// finished.
		for (int i = 0; i < 1000 && !_log.Exists(l => l.StartsWith("Time synced")); i++)
		{
			Engine.Update();
			Thread.Sleep(10);
		}
		// Empty NTP values leave no network offset: the local 90 is kept and the network total
		// stays 0.
		Assert.Contains("NTP values: , , ", _log);
		Assert.Equal(90, clock.timeOffset);
		Assert.Equal(0, clock.cumulatedNetworkTime);
		Assert.Contains("Network Offset: None", clock.ToString());
	}

	public override void Dispose()
	{
		base.Dispose();
		TimeSync.DEBUG_OFFSET = 0;
	}
}

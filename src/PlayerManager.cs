/*
 * Owns the local player's identity and backend profile (_player) and tracks the profile currently
 * being viewed (_currentPlayer), which may belong to someone else. Both ids come from PlayerPrefs
 * and are created once as GUIDs. Initialize starts a backend session, and the returned profile
 * goes through OnPlayerRegistered, which stores the ban flags and level and subscribes to the
 * current player before initialisation is reported complete. Profile edits are pushed through a
 * delayed UpdatePlayer, and global scores pack experience and farm level into one number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PlayerManager : Handler, BackendObserver
{
	/// <summary>
	/// Both events start with an empty delegate, so they can be raised without a null check.
	/// </summary>
	public static event Action<Player> onPlayerUpdated = delegate { };
	public static event Action<bool> onGamingPlatformLogin = delegate { };

	/// <summary>
	/// Delays passed to Invoke when scheduling UpdatePlayer after a score change or after a profile
	/// edit.
	/// </summary>
	private const int SCORE_UPDATE_DELAY = 30;
	private const int PLAYER_LAZY_UPDATE_DELAY = 10;
	private const string FAKE_PLAYER_ID = "fakeFriend";
	private const string FAKE_PLAYER_NAME = "Beacon Hills";
	/// <summary>
	/// The global score is experience times 1000 plus farm level, so the level must stay below 1000
	/// to decode. Experience 250 at level 17 gives 250017; % 1000 returns 17 and / 1000 returns
	/// 250.
	/// </summary>
	public const long SCORE_SEGMENT_SIZE = 1000;
	private const bool USE_GAMECENTER_PICS = false;
	private static bool _gameCenterLastAuthSucceeded = true;

	/// <summary>
	/// Placeholder player; IsFakeFriend recognises it by its id alone.
	/// </summary>
	public static readonly Player fakeFriend = new Player { id = FAKE_PLAYER_ID, name = FAKE_PLAYER_NAME, level = 40 };

	private Player _player;
	private Player _currentPlayer;
	private FacebookClient _facebookClient = new FacebookClient();
	private bool _initialized;
	private Action _initializerCallback;
	/// <summary>
	/// Maps each Image to the Facebook id it is waiting for, so a late reply for an older id cannot
	/// overwrite a newer request.
	/// </summary>
	private Dictionary<Image, string> _pendingPictureLoads = new Dictionary<Image, string>();

	public static string GetGlobalLeaderboard()
	{
		return Params.GetGeneralGameParam<string>("LEADERBOARD_GLOBAL");
	}

	#region Initialization

	protected virtual void Awake()
	{
		// Starts with an offline player built from PlayerPrefs, so the stored ban flag already
		// applies before any backend reply.
		_player = CreateOfflinePlayer();
		_currentPlayer = _player;
	}

	private Player CreateOfflinePlayer()
	{
		Player player = new Player();
		player.id = playerId;
		player.localId = localId; 
		// flag1 and flag2 hold the banned and modified values written by OnPlayerRegistered.
		// Missing keys read as 0, which means false.
		player.banned = PlayerPrefs.GetInt("flag1") > 0;
		player.modified = PlayerPrefs.GetInt("flag2") > 0;
		return player;
	}

	/// <summary>
	/// The first call starts a session whose replies end in SubscribeToBackend and then
	/// OnInitializationComplete. Once initialised, only the subscription is re-checked. The
	/// callback fires once and is then cleared.
	/// </summary>
	public void Initialize(Action callback)
	{
		_initializerCallback = callback;

        if (!_initialized)
        {
			// Start automatic backend connection
			InitOnlinePlayer();
		}
		else
		{
			SubscribeToBackend();
		}
	}

	/// <summary>
	/// Unsubscribes from the previously viewed player unless it is the local one, whose
	/// subscription is kept. An invalid player is logged but still adopted.
	/// </summary>
	public void OnPlayerChanged(Player other)
	{
		if (!IsMe(_currentPlayer))
		{
			Unlink(_currentPlayer);
		}

		if (!other.IsValid())
		{
			Debug.LogErrorFormat("[Player] OnPlayerChanged received invalid player object!\n{0}", other);
		}

		_currentPlayer = other;
	}

	/// <summary>
	/// Completes immediately when already subscribed to the current player; otherwise completion
	/// waits for Subscribe to report back.
	/// </summary>
	private void SubscribeToBackend()
	{
		if (!Backend.instance.IsSubscribedTo(currentPlayer.id))
		{
			Backend.instance.Subscribe(currentPlayer.id, OnInitializationComplete);
		}
		else
		{
			OnInitializationComplete();
		}
	}

	private void Unlink(Player player)
	{
		Backend.instance.Unsubscribe(player.id);
	}

	private void OnInitializationComplete()
	{
		_initialized = true;
		if (_initializerCallback != null)
		{
			_initializerCallback();
			_initializerCallback = null;
		}
	}
	#endregion

	/// <summary>
	/// Before initialisation has completed, builds a local profile from game state with empty
	/// social ids, and also shows it if the local player was being viewed.
	/// </summary>
	public void OnGameReadyToPlay()
	{
		if(!_initialized)
		{
			_player = BuildPlayer(playerId, string.Empty, string.Empty);
			if (IsMe(_currentPlayer))
			{
				_currentPlayer = _player;
			}
		}
	}

	#region Public

	public bool IsMe(Player player)
	{
		return player.Equals(_player);
	}

	public bool IsCurrentPlayer(Player player)
	{
		return player.Equals(_currentPlayer);
	}

	public bool IsFakeFriend(Player player)
	{
		return player.id == FAKE_PLAYER_ID;
	}

	public bool IsCurrentPlayerMe()
	{
		// Also true when no local player exists yet.
		return _player == null || IsMe(_currentPlayer);
	}

	public void OnBackendAvailable()
	{
	}

	/// <summary>
	/// Clearing _initialized makes UpdatePlayer do nothing and makes the next Initialize start a
	/// new session.
	/// </summary>
	public void OnBackendUnreachable()
	{
		_initialized = false;
		CancelInvoke(UpdatePlayer);
	}

	/// <summary>
	/// On resume, the session is restarted only while the backend is available and the local
	/// player's own profile is being viewed.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if (!paused && BackendManager.IsBackendAvailable && _player != null && IsMe(_currentPlayer))
		{
			RestoreSession();
		}
	}

	private void InitOnlinePlayer()
	{
		StartSession(GetUniqueID());
	}

	public void GamingPlatformLogout()
	{
	}

	public bool IsLoggedToGamingPlatform()
	{
		return false;
	}

	/// <summary>
	/// Returns without calling callback when the Facebook client is not initialised. After a login
	/// with an id, the Facebook id is stored and a lazy profile update is queued.
	/// </summary>
	public void FacebookLogin(Action<FacebookUser> callback)
	{
		if (!_facebookClient.isInitialized)
		{
			return;
		}

		Debug.Log("Logging into Facebook");
		_facebookClient.LogIn((FacebookUser user) => 
		{
			if (user != null && user.id != null && _player != null)
			{
				_player.facebookId = user.id;
				UpdatePlayerLazy();
			}

			callback(user);
		});
	}

	public bool IsLoggedToFacebook()
	{
		return player != null && !Utils.IsEmpty(player.facebookId) && _facebookClient.isLoggedIn;
	}

	public void FacebookLogout()
	{
		if (!_facebookClient.isLoggedIn)
		{
			return;
		}
		_facebookClient.Logout();
		if (_player != null)
		{
			_player.facebookId = string.Empty;
			UpdatePlayerLazy();
		}
	}

	/// <summary>
	/// Cycles avatarIndex from 0 through 17 and back to 0. Clearing player.avatar makes
	/// DisplayPicture load the new sprite. Index 0 means the social or default picture.
	/// </summary>
	public void ChangeAvatar()
	{
		player.avatarIndex += 1;
		player.avatar = null;
		if (player.avatarIndex > 17) player.avatarIndex = 0;
		GameController.avatarIndex = player.avatarIndex;
		UpdatePlayerLazy();
	}

	#endregion

	#region Avatars

	public Sprite defaultPicture
	{
		get
		{
			return UIController.GetSprite("player_dummy");
		}
	}
	
	public void DisplayPicture(Image image)
	{
		DisplayPicture(player, image);
	}

	/// <summary>
	/// A cached avatar is used first. Otherwise index 0 tries Game Center, then Facebook, then the
	/// default sprite, and indexes 1 to 17 load Sprites/Avatars/AvatarN and cache it on the player.
	/// A larger index leaves the image unchanged.
	/// </summary>
	public void DisplayPicture(Player player, Image image)
	{
		if (player.avatar == null)
		{
			if (player.avatarIndex == 0)
			{
				if (CanUseGameCenterAvatar(player))
				{
					DisplayGameCenterAvatar(player, image);
				}
				else if (CanUseFacebookAvatar(player))
				{
					DisplayFacebookAvatar(player, image);
				}
				else
				{
					image.sprite = defaultPicture;
				}
			}
			else if (player.avatarIndex <= 17)
			{
				player.avatar = UIController.GetSprite(string.Format("Sprites/Avatars/Avatar{0}", player.avatarIndex));
				image.sprite = player.avatar;
			}
		}
		else
		{
			image.sprite = player.avatar;
		}
	}

	public void DisplayFacebookAvatar(Player player, Image image)
	{
		if (CanUseFacebookAvatar(player))
		{
			string id = player.facebookId;
			if (CanLoad(id, image))
			{
				_pendingPictureLoads[image] = id;
				_facebookClient.LoadProfilePicture(id, (Sprite sprite) => 
				{
					DisplaySprite(player, id, image, sprite);
				});
			}
		}
	}

	public void DisplayGameCenterAvatar(Player player, Image image)
	{
	}

	private bool CanUseFacebookAvatar(Player player)
	{
		return !Utils.IsEmpty(player.facebookId) && _facebookClient.isLoggedIn;
	}
	
	private bool CanUseGameCenterAvatar(Player player)
	{
		return false;
	}

	/// <summary>
	/// A load starts unless this same id is already pending for this image; a different id replaces
	/// the pending one.
	/// </summary>
	private bool CanLoad(string id, Image image)
	{
		string loadingID = null;
		bool startLoading = true;
		if (_pendingPictureLoads.TryGetValue(image, out loadingID))
		{
			startLoading = id != loadingID;
		}
		return startLoading;
	}

	/// <summary>
	/// The sprite is always cached on the player. It is shown only if the image has no pending id
	/// or is waiting for this id, and only while the image is enabled and active.
	/// </summary>
	private void DisplaySprite(Player player, string id, Image image, Sprite sprite)
	{
		player.avatar = sprite;
		string loadingID = null;
		_pendingPictureLoads.TryGetValue(image, out loadingID);
		if (loadingID == null || id.Equals(loadingID))
		{
			if (image.enabled && image.gameObject.activeSelf)
			{
				image.sprite = sprite;
			}
			_pendingPictureLoads.Remove(image);
		}
	}
	#endregion

	#region Score & Leaderboard

	public void UpdateGlobalScore(int totalExperience)
	{
		UpdatePlayerScore(GetGlobalLeaderboard(), ConvertExperienceToGlobalScore(totalExperience));
	}

	/// <summary>
	/// Refuses banned or missing players. Otherwise, while the server is available, it schedules a
	/// delayed profile update and submits the leaderboard score.
	/// </summary>
	public void UpdatePlayerScore(string leaderboard, long score)
	{
		if (!CanReportScores())
		{
			if (Utils.DEBUG_MODE)
			{
				Debug.Log("Banned player can't submit scores");
			}
			return;
		}

		if (BackendManager.instance.IsServerAvailable())
		{
			UpdateBackendScore();
			UpdateLeaderboard(leaderboard, score);
		}
	}

	private long ConvertExperienceToGlobalScore(int totalExperience)
	{
		return GameController.farmLevel + (totalExperience * SCORE_SEGMENT_SIZE);
	}

	public long GetLevelFromGlobalScore(long score)
	{
		return score % SCORE_SEGMENT_SIZE;
	}

	public long GetTotalExperienceFromGlobalScore(long score)
	{
		return score / SCORE_SEGMENT_SIZE;
	}

	public void UpdateLeaderboard(string leaderboard, long score)
	{
		Debug.LogFormat("{0} score update to: {1}", leaderboard, score);
	}

	public bool CanReportScores()
	{
		return CanReportScores(player);
	}

	public bool CanReportScores(Player player)
	{
		return player != null && !player.banned;
	}

	private void UpdateBackendScore()
	{
		Invoke(UpdatePlayer, SCORE_UPDATE_DELAY);
	}
	#endregion

	#region Backend

	/// <summary>
	/// CancelInvoke comes first, so a direct call also drops any pending delayed update. Nothing is
	/// sent before initialisation has completed.
	/// </summary>
	public void UpdatePlayer()
	{
		CancelInvoke(UpdatePlayer);
		if (_player != null && _initialized)
		{
			UpdatePlayer(playerId, _player.facebookId, _player.gameCenterId);
		}
	}

	/// <summary>
	/// Restarting the delay on each call merges several quick edits into one backend update.
	/// </summary>
	public void UpdatePlayerLazy()
	{
		CancelInvoke(UpdatePlayer);
		Invoke(UpdatePlayer, PLAYER_LAZY_UPDATE_DELAY);
	}

	private void StartSession(string id)
	{
		Player player = new Player();
		player.id = id;
		player.localId = localId;
		player.localTimeOffset = GameController.unbiasedTime.cumulatedLocalTime;
		player.networkTimeOffset = GameController.unbiasedTime.cumulatedNetworkTime;
		player.signatures = Utils.GetAndroidSignatures();

		Debug.LogFormat("Starting session for player id: {0}, localId: {1}", id, player.localId);
		Backend.instance.StartSession(player, OnSessionStarted);
	}

	/// <summary>
	/// Reuses the existing profile and refreshes only its time offsets. The reply goes straight to
	/// OnPlayerRegistered, skipping the score re-submission a new session does.
	/// </summary>
	private void RestoreSession()
	{
		CancelInvoke(UpdatePlayer);
		player.localTimeOffset = GameController.unbiasedTime.cumulatedLocalTime;
		player.networkTimeOffset = GameController.unbiasedTime.cumulatedNetworkTime;

		Debug.LogFormat("Restoring session for player {0}", player.id);
		Backend.instance.StartSession(player, OnPlayerRegistered);
	}

	private void UpdatePlayer(string id, string facebookId, string gamecenterId)
	{
		Player data = BuildPlayer(id, facebookId, gamecenterId);
		Backend.instance.UpdatePlayer(data, OnPlayerRegistered);
	}

	private Player BuildPlayer(string id, string facebookId, string gamecenterId)
	{
		Player data = new Player();
		data.id = id;
		data.localId = localId;
		data.facebookId = facebookId;
		data.gameCenterId = gamecenterId;
		data.name = GameController.farmName;
		data.level = GameController.farmLevel;
		data.localTimeOffset = GameController.unbiasedTime.cumulatedLocalTime;
		data.networkTimeOffset = GameController.unbiasedTime.cumulatedNetworkTime;
		data.score = GameController.farmLevelController.totalExperience;
		data.likes = GameController.likesController.totalLikeCount;
		data.medalScore = GlobalEventMetrics.instance.GetEncodedMedalsScore(data.level);
		data.avatarIndex = GameController.avatarIndex;
		return data;
	}

	/// <summary>
	/// If the server's level is behind the local farm level, an update is queued almost at once.
	/// Positive stored score and medal score are submitted again to their leaderboards.
	/// </summary>
	private void OnSessionStarted(Player player)
	{
		OnPlayerRegistered(player);
		if (NeedsUpdate(player))
		{
			Invoke(UpdatePlayer, 0.05f);
		}
		if (CanReportScores())
		{
			// backup scores
			if (player.score > 0)
			{
				UpdateLeaderboard(GetGlobalLeaderboard(), ConvertExperienceToGlobalScore((int) player.score));
			}
			if (player.medalScore > 0)
			{
				UpdateLeaderboard(GlobalEventMetrics.GetMedalLeaderboard(), player.medalScore);
			}
		}
	}

	private bool NeedsUpdate(Player player)
	{
		return player.level < GameController.farmLevel;
	}

	/// <summary>
	/// A profile with a different id is rejected before anything is stored; an invalid one is only
	/// logged. _currentPlayer is replaced only when it is unset or Equals the new profile.
	/// SubscribeToBackend then completes initialisation.
	/// </summary>
	private void OnPlayerRegistered(Player p)
	{
		if (!p.IsValid())
		{
			Debug.LogErrorFormat("[Player] Backend returned invalid player object!\n{0}", p);
		}

		if (p.id != playerId)
		{
			Debug.LogErrorFormat("[Player] Backend returned different player object! Me: {0}, Returned: {1}", _player, p);
			return;
		}

		_player = p;
		if (_currentPlayer == null || IsMe(_currentPlayer))
		{
			_currentPlayer = p;
		}
		PlayerPrefs.SetInt("flag1", p.banned ? 1 : 0);
		PlayerPrefs.SetInt("flag2", p.modified ? 1 : 0);
		PlayerPrefs.SetInt("level", p.level);
		PlayerPrefs.Save();

		SubscribeToBackend();

		if (Utils.DEBUG_MODE)
		{
			Debug.LogFormat("Successfully registered {0}", p);
		}
		onPlayerUpdated(p);
	}

	/// <summary>
	/// Only other players can be reported. The reason index chosen in the dialog is sent with the
	/// report; when offline, an alert is shown instead.
	/// </summary>
	public void ReportCurrentPlayer()
	{
		if (IsCurrentPlayerMe())
		{
			return;
		}

		if (BackendManager.IsBackendAvailable)
		{
			UIController.instance.ShowReportDialog((int reasonIndex) =>
			{
				Backend.instance.ReportPlayer(currentPlayer, reasonIndex, (bool result) =>
				{
					if (Utils.BACKEND_LOGS)
					{
						Debug.LogFormat("Report player: {0}, reason: {1}, result: {2}", currentPlayer, reasonIndex, result);
					}
				});
			});
			
		}
		else
		{
			UIController.instance.ShowOfflineAlert();
		}
	}

	#endregion

	#region Properties

	public Player player
	{
		get
		{
			return _player;
		}
	}

	public Player currentPlayer
	{
		get
		{
			return _currentPlayer;
		}
	}

	public FacebookClient facebook
	{
		get
		{
			return _facebookClient;
		}
	}

	public string localId
	{
		get
		{
			return GetLocalID();
		}
	}

	public string playerId
	{
		get
		{
			return GetUniqueID();
		}
	}

	public bool isInitialized
	{
		get 
		{ 
			return _initialized; 
		}
	}

	private static string GetUniqueID()
	{
		return GetUniqueID("ID");
	}

	private static string GetLocalID()
	{
		return GetUniqueID("localID");
	}

	/// <summary>
	/// Demo mode returns the same fixed id for every key. Otherwise a GUID is created once per key
	/// and persisted, so ID and localID differ but stay stable across launches. Generating one
	/// while a local save exists is logged as an error.
	/// </summary>
	private static string GetUniqueID(string key)
	{
		if (GameController.demoMode)
		{
			return "demo-1";
		}

		string uniqueId = null;
		if (PlayerPrefs.HasKey(key))
		{
			uniqueId = PlayerPrefs.GetString(key);
		}
		else
		{
			uniqueId = System.Guid.NewGuid().ToString();
			Debug.Log("Generated Unique ID: " + uniqueId);
			PlayerPrefs.SetString(key, uniqueId);
			PlayerPrefs.Save();

			if (GameSerializer.HasLocalSaveData())
			{
				Debug.LogErrorFormat("[Player] Generated new player id despite having local state");
			}
		}
		return uniqueId;
	}
	#endregion
}

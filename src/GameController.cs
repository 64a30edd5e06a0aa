/*
 * Sets up a run in Awake. It resets the shared statics, adds the backend, parameter and time
 * components to its own object, and loads any local save. It then creates the camera, UI, sound,
 * player and analytics parts. Start fetches remote parameters and begins the network time sync;
 * when the parameters arrive, initialized becomes true and PlayerManager starts. The game is saved
 * on pause and on quit.
 */
using UnityEngine;

/// <summary>
/// The game's start: creates the game's parts, holds the statics the scripts read, and sets them going.
/// </summary>
public class GameController : MonoBehaviour, BackendObserver {

	private const int VERSION_NUMBER = 1;

	public static ProductBank productBank;
	public static Params parameters;
	public static bool initialized;
	public static TimeSync unbiasedTime;
	public static int hoursFromLastPlay;
	public static int farmLevel;
	public static string farmName;
	public static int avatarIndex;
	public static bool demoMode = false;
	public static FarmLevelController farmLevelController;
	public static LikesController likesController;
	public static DailyQuests dailyQuests;

	private PlayerManager _playerManager;

	public static int GetVersionNumber() {
		return VERSION_NUMBER;
	}

	private void Awake() {
		// Statics outlive this object, so each Awake sets them back to their starting values
		// before anything reads them.
		initialized = false;
		productBank = new ProductBank();
		farmLevel = 1;
		farmName = null;
		avatarIndex = 0;
		farmLevelController = new FarmLevelController();
		likesController = new LikesController();
		dailyQuests = new DailyQuests();

		gameObject.AddComponent<Backend>();
		BackendManager backendManager = gameObject.AddComponent<BackendManager>();
		backendManager.AddObserver(this);
		parameters = gameObject.AddComponent<Params>();
		unbiasedTime = gameObject.AddComponent<TimeSync>();
		hoursFromLastPlay = 0;
		// Load runs after the defaults above, so nothing here overwrites what it restores.
		if (GameSerializer.HasLocalSaveData()) {
			GameSerializer.Load();
		}

		new GameObject("Main Camera", typeof(Camera), typeof(CameraController));
		new GameObject("UI", typeof(Canvas), typeof(UIController));
		gameObject.AddComponent<SoundManager>();

		_playerManager = gameObject.AddComponent<PlayerManager>();
		backendManager.AddObserver(_playerManager);
		gameObject.AddComponent<MyGameAnalytics>();
	}

	private void Start() {
		parameters.FetchRemoteParams(OnParamsReady);
		StartCoroutine(unbiasedTime.SyncWithNetwork());
	}

	private void OnApplicationPause(bool pause) {
		// Only pausing saves; resuming does nothing.
		if (pause) {
			GameSerializer.Save();
		}
	}

	private void OnApplicationQuit() {
		GameSerializer.Save();
	}

	private void OnParamsReady() {
		initialized = true;
		_playerManager.OnGameReadyToPlay();
		_playerManager.Initialize(null);
	}

	public void OnBackendAvailable() {
	}

	/// <summary>
	/// Only loss of the backend is passed on, to Params.
	/// </summary>
	public void OnBackendUnreachable() {
		parameters.OnBackendUnreachable();
	}
}

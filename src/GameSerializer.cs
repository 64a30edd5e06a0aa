using System.IO;

/// <summary>
/// The local save, game.sav in the persistent data path: the unbiased UTC time of the save, then the
/// game's state.
/// </summary>
public static class GameSerializer {

	private static string savePath {
		get {
			return Utils.GetSafePersistentDataPath() + "/game.sav";
		}
	}

	public static bool HasLocalSaveData() {
		return File.Exists(savePath);
	}

	public static void Save() {
		using (ES2Writer writer = new ES2Writer(File.Create(savePath))) {
			writer.Write(GameController.unbiasedTime.UtcNow.ToUnixTimestamp());
			GameController.unbiasedTime.WriteState(writer);
		}
	}

	public static void Load() {
		using (ES2Reader reader = new ES2Reader(File.OpenRead(savePath))) {
			long savedAt = reader.Read<long>();
			GameController.unbiasedTime.ReadState(new StateReader(reader));
			GameController.hoursFromLastPlay = (int) ((GameController.unbiasedTime.UtcNow.ToUnixTimestamp() - savedAt) / 3600000);
		}
	}
}

using System.IO;

/// <summary>
/// The local save, game.sav in the persistent data path: the unbiased UTC time of the save, then the
/// game's state (the clock's, then the farm's name, level, avatar, experience and likes).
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
			writer.Write(GameController.farmName);
			writer.Write(GameController.farmLevel);
			writer.Write(GameController.avatarIndex);
			writer.Write(GameController.farmLevelController.totalExperience);
			writer.Write(GameController.likesController.totalLikeCount);
		}
	}

	public static void Load() {
		using (ES2Reader reader = new ES2Reader(File.OpenRead(savePath))) {
			long savedAt = reader.Read<long>();
			GameController.unbiasedTime.ReadState(new StateReader(reader));
			GameController.farmName = reader.Read<string>();
			GameController.farmLevel = reader.Read<int>();
			GameController.avatarIndex = reader.Read<int>();
			GameController.farmLevelController.totalExperience = reader.Read<int>();
			GameController.likesController.totalLikeCount = reader.Read<int>();
			GameController.hoursFromLastPlay = (int) ((GameController.unbiasedTime.UtcNow.ToUnixTimestamp() - savedAt) / 3600000);
		}
	}
}

/*
 * A player's server profile as public fields; identity rests on id alone, and IsValid only asks
 * that id be neither null nor empty.
 */
using UnityEngine;

/// <summary>
/// A player's profile as the server keeps it; two players are the same when their ids are.
/// </summary>
public class Player
{
	public string id;
	public string localId;
	public string name;
	public int level;
	public bool banned;
	public bool modified;
	public string facebookId;
	public string gameCenterId;
	public int avatarIndex;
	public Sprite avatar;
	public int localTimeOffset;
	public int networkTimeOffset;
	public string[] signatures;
	public long score;
	public int likes;
	public long medalScore;

	public bool IsValid()
	{
		return !Utils.IsEmpty(id);
	}

	/// <summary>
	/// The same id means equal even when every other field differs; two null ids also count as
	/// equal, and GetHashCode gives 0 for them to match.
	/// </summary>
	public override bool Equals(object obj)
	{
		Player other = obj as Player;
		return other != null && other.id == id;
	}

	public override int GetHashCode()
	{
		return id == null ? 0 : id.GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[Player id: {0}, localId: {1}, name: {2}, level: {3}, banned: {4}, facebookId: {5}, avatar: {6}, score: {7}]",
			id, localId, name, level, banned, facebookId, avatarIndex, score);
	}
}

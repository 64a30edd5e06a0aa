/// <summary>
/// Store product ids of the bundle packs.
/// </summary>
public static class StoreInventory
{
	public static readonly string welcomePack = "welcome_pack";
	public static readonly string cardsPack = "cards_pack";
	public static readonly string coinsPack = "coins_pack";
	public static readonly string fishingPack = "fishing_pack";
}

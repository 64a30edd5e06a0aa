/// <summary>
/// Resources paths of the prefabs the scripts load.
/// </summary>
public static class Prefabs
{
	public const string UI_TOAST_MESSAGE = "Prefabs/UI/ToastMessage";
	public const string UI_BONUS_TOAST = "Prefabs/UI/BonusToast";
	public const string UI_ICONIC_ITEM = "Prefabs/UI/IconicItem";
}

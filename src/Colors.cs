/*
 * Shared colour constants with channels from 0 to 1; alpha defaults to 1, so only DISABLED_ITEM is
 * half transparent.
 */
using UnityEngine;

public static class Colors
{
	public static readonly Color JUICE_CARROT = new Color(1f, 0.55f, 0.1f);
	public static readonly Color JUICE_CHERRY = new Color(0.55f, 0.05f, 0.1f);
	public static readonly Color DISABLED_ITEM = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	public static readonly Color TEXT_DEFAULT_LIGHT = Color.white;
}

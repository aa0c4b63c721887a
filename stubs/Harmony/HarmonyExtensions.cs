// Stand-in for the BepInEx HarmonyX extension UnpatchSelf (the real Lib.Harmony package has no such member).
namespace HarmonyLib
{
	public static class HarmonyExtensions
	{
		public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
	}
}

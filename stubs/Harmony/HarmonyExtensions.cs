// Stand-in for the HarmonyX members UnpatchSelf and PatchAll(Type) (the real Lib.Harmony package has no such members).
namespace HarmonyLib
{
	public static class HarmonyExtensions
	{
		public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
		public static void PatchAll(this Harmony harmony, System.Type type) => harmony.CreateClassProcessor(type).Patch();
	}
}

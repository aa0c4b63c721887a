/*
 * Forwards a player model refresh and texture assignments, by property name or by id, to
 * SkinReplacer.
 */
namespace Midenor.CustomPlayerSkins;

internal static class SkinPatches
{
    public static void AfterRefreshModels(MidenorPlayer __instance)
    {
        SkinReplacer.ApplyPlayer(__instance);
    }

    /// <summary>
    /// value is passed by reference, so Redirect can give the caller a different texture.
    /// </summary>
    public static void BeforeSetTexture(string name, ref UnityEngine.Texture value)
    {
        SkinReplacer.Redirect(ref value);
    }

    public static void BeforeSetTextureId(int nameID, ref UnityEngine.Texture value)
    {
        SkinReplacer.Redirect(ref value);
    }
}

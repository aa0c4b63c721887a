/*
 * Hooks the game so that custom skins reach the local player. After a model refresh, the skin is
 * applied to local players only. Before either SetTexture overload runs, a texture bound to a
 * listed player texture name or id is swapped in place through SkinReplacer.Redirect.
 */
using System;
using System.Linq;
using HarmonyLib;
using UnityEngine;

namespace Midenor.CustomPlayerSkins;

internal static partial class SkinPatches
{
    [HarmonyPatch(typeof(MidenorPlayer), nameof(MidenorPlayer.RefreshModelsCoRo))]
    [HarmonyPostfix]
    public static void AfterRefreshModels(MidenorPlayer __instance)
    {
        if (__instance.IsLocalInstance)
            SkinReplacer.ApplyPlayer(__instance);
    }

    [HarmonyPatch(
        typeof(MidenorAPI),
        nameof(MidenorAPI.SetTexture),
        typeof(string),
        typeof(Texture))]
    [HarmonyPrefix]
    public static void BeforeSetTexture(string name, ref Texture value)
    {
        // Textures under any other name pass through unchanged.
        if (!StaticPlayerTextureNames.Contains(name))
            return;

        SkinReplacer.Redirect(ref value);
    }

    [HarmonyPatch(
        typeof(MidenorAPI),
        nameof(MidenorAPI.SetTexture),
        typeof(int),
        typeof(Texture))]
    [HarmonyPrefix]
    public static void BeforeSetTextureId(int nameID, ref Texture value)
    {
        if (!StaticPlayerTextureIds.Contains(nameID))
            return;

        SkinReplacer.Redirect(ref value);
    }
}

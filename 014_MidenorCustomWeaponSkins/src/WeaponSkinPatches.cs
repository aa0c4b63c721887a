/*
 * Hooks run before a texture is set. They pass a texture bound for _BaseMap, given by name or by
 * ShaderPropertyId, to WeaponSkinReplacer.Redirect, which may replace it through the ref
 * parameter.
 */
using UnityEngine;

namespace Midenor.CustomWeaponSkins;

internal static partial class WeaponSkinPatches
{
    public static void BeforeSetTexture(string name, ref Texture value)
    {
        if (name == "_BaseMap") WeaponSkinReplacer.Redirect(ref value);
    }

    public static void BeforeSetTextureId(int nameID, ref Texture value)
    {
        if (nameID == ShaderPropertyId) WeaponSkinReplacer.Redirect(ref value);
    }
}

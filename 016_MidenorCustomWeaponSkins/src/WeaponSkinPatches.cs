/*
 * Hooks for both texture setters, by property name and by id; each passes the texture by ref so
 * Redirect can replace it.
 */
using UnityEngine;

namespace Midenor.CustomWeaponSkins;

internal static class WeaponSkinPatches
{
    public static void BeforeSetTexture(string name, ref Texture value)
    {
        WeaponSkinReplacer.Redirect(ref value);
    }

    public static void BeforeSetTextureId(int nameID, ref Texture value)
    {
        WeaponSkinReplacer.Redirect(ref value);
    }
}

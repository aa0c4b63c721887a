/*
 * Puts a custom skin texture on the player's weapon material and swaps textures headed for that
 * material. ApplyPlayer checks the player's state, then writes the first usable skin to the
 * material's _BaseMap. Redirect swaps a texture whose name matches a skin's SourceTexture. A
 * skin's DumpMaterial limits it to one weapon material.
 */
using System;
using UnityEngine;

namespace Midenor.CustomWeaponSkins;

internal static partial class WeaponSkinReplacer
{
    public static void ApplyPlayer(MidenorPlayer player)
    {
        // If any one of these states holds, the method calls Restore and returns, so no skin is
        // set.
        if (player.isDead || player.isBoss || player.personality == PlayerPersonality.Sayan ||
            player.IsGhostMode || player.IsTeleporting() || player.hitStun > 0 || player.hitInvincibleTime > 0)
        {
            Restore();
            return;
        }

        foreach (var skin in Skins)
        {
            // A skin with a loaded texture and an empty DumpMaterial fits any material. Otherwise
            // the material name must match, ignoring case, and the first fitting skin in Skins
            // order wins.
            if (skin.Texture && (string.IsNullOrEmpty(skin.DumpMaterial) ||
                string.Equals(skin.DumpMaterial, player.weaponMat.name, StringComparison.OrdinalIgnoreCase)))
            {
                player.weaponMat.SetTexture("_BaseMap", skin.Texture);
                return;
            }
        }
        Restore();
    }

    public static void Restore() { }

    public static void Redirect(ref Texture value)
    {
        // The loop does not stop on a match, so a later skin compares against the name of the
        // texture an earlier skin put in.
        foreach (var skin in Skins)
        {
            if (!skin.Texture || string.IsNullOrEmpty(skin.SourceTexture)) continue;
            if (value && string.Equals(value.name, skin.SourceTexture, StringComparison.OrdinalIgnoreCase))
            {
                // A null Player gives a null name, which only skins with no DumpMaterial pass.
                var mat = Player?.weaponMat.name;
                if (!string.IsNullOrEmpty(skin.DumpMaterial) &&
                    !string.Equals(skin.DumpMaterial, mat, StringComparison.OrdinalIgnoreCase))
                    continue;
                value = skin.Texture;
            }
        }
    }

    private sealed class WeaponSkin
    {
        public string FileName;
        public string DumpMaterial;
        public string SourceTexture;
        public string[] Materials;
        public Texture2D Texture;
        public DateTime WriteTimeUtc;
    }
}

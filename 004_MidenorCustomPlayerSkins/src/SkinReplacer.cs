/*
 * Puts a player's outfit texture on their materials and takes it off again, using per-player state
 * that lists the changed materials. ApplyPlayer applies the outfit, or restores if the player has
 * none. The public Restore reverts the current player and then reruns its model refresh.
 */
using System;
using System.Runtime.CompilerServices;
using Il2CppInterop.Runtime;
using UnityEngine;

namespace Midenor.CustomPlayerSkins;

internal static partial class SkinReplacer
{
    private sealed class Outfit
    {
        public string? FileName;
        public string? DumpMaterial;
        public string? SourceTexture;
        public string[]? Materials;
        public Texture2D? Texture;
        public DateTime WriteTimeUtc;
    }

    public static void ApplyPlayer(MidenorPlayer player)
    {
        var outfit = GetOutfit(player);
        var state = GetState(player);
        if (outfit is null)
        {
            Restore(state);
            return;
        }

        try
        {
            state.Redirecting = true;
            SkinReplacer.ApplyToPlayer(player, outfit, state);
            // The materials are recorded only after ApplyToPlayer returns, so an apply that throws
            // leaves the list unchanged, and a null list becomes an empty one.
            state.Materials = outfit.Materials ?? Array.Empty<string>();
        }
        finally
        {
            state.Redirecting = false;
        }
    }

    public static void Restore()
    {
        if (CurrentPlayer is null)
            return;

        var state = GetState(CurrentPlayer);
        Restore(state);
        CurrentPlayer.RefreshModelsCoRo();
    }

    private static void Restore(SkinState state)
    {
        if (CurrentPlayer is null || state.Materials.Count == 0)
            return;

        try
        {
            state.Redirecting = true;
            foreach (var material in state.Materials)
            {
                // A material equal to PlayerBodyMaterialJP gets the saved body textures, and any
                // other material gets the saved hull textures.
                if (material == MidenorAPI.PlayerBodyMaterialJP)
                    BodyMaterial = state.BodyTextures;
                else
                    HullMaterial = state.HullTextures;
                CurrentPlayer.SetColorMaterial(material);
                if (state.UsedJellyPotionTextures)
                    CurrentPlayer.SetColorMaterialJP(material);
            }
        }
        finally
        {
            state.Redirecting = false;
            // Clearing the list in the finally block makes a second Restore return early at the
            // Count check.
            state.Materials = Array.Empty<string>();
        }
    }
}

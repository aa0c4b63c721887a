/*
 * Swaps weapon material textures for image files from a weapon-skins folder, and undoes those
 * swaps. ApplyPlayer calls Restore first, fills AvailableSkins from the folder, picks a skin for
 * each controller, and records it in ActiveSkins under every name it covers. Redirect reads
 * ActiveSkins whenever a texture is set, and Restore processes each distinct skin before clearing
 * both maps.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Midenor.CustomWeaponSkins;

internal static partial class WeaponSkinReplacer
{
    /// <summary>
    /// Keyed by texture or material name, and several keys may point at one skin; only this map is
    /// consulted by Redirect.
    /// </summary>
    private static readonly Dictionary<string, WeaponSkin> ActiveSkins = new();
    private static readonly Dictionary<string, WeaponSkin> AvailableSkins = new();
    private static readonly string[] SupportedExtensions = new[] { ".png", ".jpg", ".jpeg" };

    public static void ApplyPlayer(MidenorPlayer player)
    {
        // If the mod is turned off or any one of these states holds, the method calls Restore and
        // returns, so no skin is set.
        if (!CustomWeaponSkinsPlugin.Enabled.Value ||
            player.isDead || player.isBoss || player.personality == PlayerPersonality.Sayan ||
            player.IsGhostMode || player.IsTeleporting() || player.hitStun > 0 || player.hitInvincibleTime > 0)
        {
            Restore();
            return;
        }

        // The previous run's skins are cleared first, so an early return below still leaves no
        // stale swaps.
        Restore();

        var pluginRoot = player.PluginRoot;
        if (string.IsNullOrWhiteSpace(pluginRoot) || !Directory.Exists(pluginRoot))
            return;

        var skinDirectory = Path.Combine(pluginRoot, "weapon-skins");
        Directory.CreateDirectory(skinDirectory);
        File.WriteAllText(Path.Combine(pluginRoot, "weapon-skin-instructions.txt"), Instructions());

        AvailableSkins.Clear();
        foreach (var file in Directory.GetFiles(skinDirectory))
        {
            var extension = Path.GetExtension(file);
            // The extension check ignores case, so "Camo1.PNG" is accepted and "camo1.gif" is
            // skipped; a later file naming the same material overwrites an earlier one.
            if (!SupportedExtensions.Contains(extension.ToLowerInvariant()))
                continue;

            var texture = LoadTexture(file);
            if (texture == null)
                continue;

            var skin = NewSkin(file, Path.GetFileNameWithoutExtension(file), texture);
            foreach (var materialName in skin.Materials)
                AvailableSkins[materialName] = skin;
        }

        foreach (var controller in player.AllWeaponMaterialControllers())
        {
            if (!controller.TryCastTo(out MaterialTextureController target) || target.renderer == null)
                continue;

            var material = target.renderer.material;
            if (material == null || material.mainTexture == null)
                continue;

            if (!ValidSkinUsage(player, material.mainTexture.name))
                continue;

            AvailableSkins.TryGetValue(material.mainTexture.name, out var skin);
            // When no file matches, a procedural texture built from the current one becomes a skin
            // named swap_orange, with the folder itself as its path.
            skin ??= NewSkin(skinDirectory, "swap_orange", WeaponProceduralSkin.Texture(material.mainTexture));
            if (skin?.Texture == null)
                continue;

            player.SetOriginal(target, target.texture);
            target.texture = skin.Texture;

            // For example, camo1 given the fallback skin is then found by Redirect under both
            // camo1 and swap_orange.
            ActiveSkins[material.mainTexture.name] = skin;
            foreach (var materialName in skin.Materials)
                ActiveSkins[materialName] = skin;
        }
    }

    public static void Restore()
    {
        foreach (var skin in UniqueSkins(ActiveSkins))
        {
            if (skin == null)
                continue;

            // A skin with no dump file, such as swap_orange whose path is the folder, puts nothing
            // back but still has its texture destroyed below.
            var dump = skin.DumpMaterial != null && File.Exists(skin.DumpMaterial) ? File.ReadAllText(skin.DumpMaterial) : "";
            var lineEnd = dump.IndexOf('\n');
            // For "material:camo1\nabc", lineEnd is 14, name is "camo1", and "abc" is passed on;
            // the length check keeps the substring length from going negative.
            if (dump.StartsWith("material:") && lineEnd >= "material:".Length)
            {
                var name = dump.Substring("material:".Length, lineEnd - "material:".Length);
                // SourceTexture is used only while name still maps to this same skin; otherwise
                // the dumped name is used.
                var source = ActiveSkins.TryGetValue(name, out var active) && active == skin ? skin.SourceTexture : name;

                WeaponProceduralSkin.Restore(source, dump.Substring(lineEnd + 1));
            }

            if (skin.Texture != null)
                UnityEngine.Object.Destroy(skin.Texture);
        }

        ActiveSkins.Clear();
        AvailableSkins.Clear();
    }

    public static void Redirect(ref Texture value)
    {
        // A missing value, or the mod turned off, leaves the value as it is.
        if (value == null || value.name == null || !CustomWeaponSkinsPlugin.Enabled.Value)
            return;

        // A texture without an active skin, or one that is not a Texture2D and so becomes null
        // through as, is handed to WeaponProceduralSkin.Restore.
        if (ActiveSkins.TryGetValue(value.name, out var skin) && skin?.Texture != null)
            value = skin.Texture;
        else
            WeaponProceduralSkin.Restore(value as Texture2D);
    }

    private static bool ValidSkinUsage(MidenorPlayer player, string name) =>
        name == "camo1" ||
        name == "gloves" ||
        name == "hook" ||
        name == "pistols" ||
        name.StartsWith("swap_");

    private static WeaponSkin? NewSkin(string file, string materialName, Texture2D? texture)
    {
        if (texture == null)
            return null;

        return new WeaponSkin
        {
            FileName = file,
            DumpMaterial = file,
            SourceTexture = materialName,
            Materials = new[] { materialName },
            Texture = texture,
            WriteTimeUtc = File.GetLastWriteTimeUtc(file)
        };
    }

    private static Texture2D? LoadTexture(string path) => WeaponProceduralSkin.LoadTexture(path);

    /// <summary>
    /// WeaponSkin does not override equality, so Distinct drops repeated references and a skin
    /// listed under several keys is restored once.
    /// </summary>
    private static IEnumerable<WeaponSkin> UniqueSkins(Dictionary<string, WeaponSkin> skins) => skins.Values.Distinct();

    private static string Instructions() => @"Midenor Custom Weapon Skins

Add third-party PNG/JPG skins here. Each file must be square.
Name each file after the original weapon material you want to replace.

Common names:
- camo1
- gloves
- hook
- pistols
- swap_black
- swap_white
- swap_orange
- swap_equip

This mod is client-side. It does not require the host to use it.";

    private sealed class WeaponSkin
    {
        public string FileName = "";
        public string DumpMaterial = "";
        public string SourceTexture = "";
        public string[] Materials = Array.Empty<string>();
        public Texture2D? Texture;
        public DateTime WriteTimeUtc;
    }
}

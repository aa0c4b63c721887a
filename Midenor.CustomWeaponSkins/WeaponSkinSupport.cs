/*
 * The pieces the replacer leans on: the procedural swap_orange texture and image loading, a
 * controller per weapon renderer that holds the material's main texture and its original, and the
 * player-side look-ups (plug-in folder, the weapon controllers, remembering the original).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BepInEx;
using UnityEngine;

namespace Midenor.CustomWeaponSkins;

internal static class WeaponProceduralSkin
{
    private static readonly HashSet<Texture2D> Procedural = new();

    /// <summary>Builds the swap_orange skin from the source texture's brightness (plain orange when unreadable).</summary>
    public static Texture2D? Texture(Texture source)
    {
        if (source == null)
            return null;

        var width = source.width > 0 ? source.width : 64;
        var height = source.height > 0 ? source.height : 64;
        var texture = new Texture2D(width, height) { name = "swap_orange" };
        var readable = source as Texture2D;
        var pixels = new Color[width * height];
        for (var y = 0; y < height; y++)
        for (var x = 0; x < width; x++)
        {
            var shade = readable != null && readable.isReadable ? readable.GetPixel(x, y).grayscale : 1f;
            pixels[y * width + x] = new Color(1f * shade, 0.5f * shade, 0f, 1f);
        }
        texture.SetPixels(pixels);
        texture.Apply();
        // Textures a restore destroyed are dropped, so the set holds only live ones.
        Procedural.RemoveWhere(built => built == null);
        Procedural.Add(texture);
        return texture;
    }

    public static Texture2D? LoadTexture(string path)
    {
        try
        {
            var texture = new Texture2D(2, 2) { name = Path.GetFileNameWithoutExtension(path) };
            if (texture.LoadImage(File.ReadAllBytes(path)))
                return texture;
            UnityEngine.Object.Destroy(texture);
        }
        catch (Exception e)
        {
            CustomWeaponSkinsPlugin.LogSource?.LogWarning($"Could not load {path}: {e.Message}");
        }
        return null;
    }

    /// <summary>A dumped original (base64 image) is put back on every controller whose original is named source.</summary>
    public static void Restore(string source, string data)
    {
        var texture = new Texture2D(2, 2) { name = source };
        if (!texture.LoadImage(Convert.FromBase64String(data.Trim())))
            return;
        foreach (var controller in UnityEngine.Object.FindObjectsOfType<MaterialTextureController>())
            if (controller.original != null && controller.original.name == source)
                controller.original = controller.texture = texture;
    }

    /// <summary>
    /// A procedural texture is held by its skin from when it is built for it (no weapon wears it yet)
    /// while a skin of its name is active. One that a weapon wears after that skin went was dropped
    /// with it, so it is discarded here and its controllers fall back to the original.
    /// </summary>
    public static void Restore(Texture2D? value)
    {
        if (value == null || !Procedural.Contains(value) || WeaponSkinReplacer.HasActiveSkin(value.name))
            return;
        if (!UnityEngine.Object.FindObjectsOfType<MaterialTextureController>().Any(controller => controller.renderer != null && controller.texture == value))
            return;
        Procedural.Remove(value);
        UnityEngine.Object.Destroy(value);
    }
}

internal static partial class WeaponSkinReplacer
{
    /// <summary>Whether Redirect would find an active skin under the name.</summary>
    public static bool HasActiveSkin(string name) => ActiveSkins.ContainsKey(name);
}

/// <summary>Sits beside a weapon renderer; puts the original texture back once the skin is gone.</summary>
internal class MaterialTextureController : MonoBehaviour
{
    public Renderer renderer = null!;
    public Texture? original;

    public Texture texture
    {
        get => renderer.material.mainTexture;
        set => renderer.material.mainTexture = value;
    }

    private void LateUpdate()
    {
        if (renderer == null)
            return;
        // A procedural skin worn after its skin went is discarded first, so the original comes back.
        WeaponProceduralSkin.Restore(texture as Texture2D);
        if (original != null && texture == null)
            texture = original;
    }
}

internal static class WeaponSkinPlayer
{
    extension(MidenorPlayer player)
    {
        public string PluginRoot => Paths.PluginPath;

        public IEnumerable<Component> AllWeaponMaterialControllers() =>
            player.GetComponentsInChildren<Renderer>().Select(renderer =>
            {
                var controller = renderer.GetComponent<MaterialTextureController>() ?? renderer.gameObject.AddComponent<MaterialTextureController>();
                controller.renderer = renderer;
                return controller;
            }).ToList();

        public void SetOriginal(MaterialTextureController target, Texture original)
        {
            // The first texture seen is the game's own; later calls would record a skin.
            if (target.original == null)
                target.original = original;
        }
    }

    public static bool TryCastTo<T>(this Component component, out T target) where T : class
    {
        target = component == null ? null! : component.TryCast<T>();
        return target != null;
    }
}

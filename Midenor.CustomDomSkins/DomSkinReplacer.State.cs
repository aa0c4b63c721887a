/*
 * State and helpers of DomSkinReplacer: the scanned shells, the texture cache, the list of
 * swapped materials, and the Harmony hook that applies skins when a bus appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace Midenor.CustomDomSkins
{
    internal static class Plugin
    {
        /// <summary>
        /// ApplyOne logs through this for every material it swaps, so it needs a value before any
        /// bus starts.
        /// </summary>
        public static ManualLogSource Log;
    }

    internal static partial class DomSkinReplacer
    {
        /// <summary>
        /// One record per renderer and material name, keeping the main texture that material had
        /// the first time ApplyOne reached it.
        /// </summary>
        private sealed class Modified
        {
            public Renderer Renderer;
            public MaterialSlot Material;
            public Texture SourceTexture;
        }

        private sealed class MaterialSlot
        {
            public string materialName;
        }

        /// <summary>
        /// Rebuilt on every scan and keyed by file name without extension, so BUS7.png is found
        /// under "BUS7".
        /// </summary>
        private static readonly Dictionary<string, Shell> _shellsByPart = new Dictionary<string, Shell>();
        /// <summary>
        /// Kept across scans and keyed by full path, so a shell and its loaded texture survive a
        /// rescan unless the file's write time has changed.
        /// </summary>
        private static readonly Dictionary<string, Shell> _cachedShells = new Dictionary<string, Shell>();
        private static readonly List<Modified> _modified = new List<Modified>();

        /// <summary>
        /// Reads only the top level of root. A rewritten PNG gets a new Shell with no texture, so
        /// GetTexture reads the file again.
        /// </summary>
        private static void ScanShells(string root)
        {
            _shellsByPart.Clear();
            foreach (string file in Directory.GetFiles(root, "*.png"))
            {
                DateTime time = File.GetLastWriteTimeUtc(file);
                if (!_cachedShells.TryGetValue(file, out Shell shell) || shell.WriteTimeUtc != time)
                {
                    shell = new Shell { FileName = file, WriteTimeUtc = time };
                    _cachedShells[file] = shell;
                }
                _shellsByPart[Path.GetFileNameWithoutExtension(file)] = shell;
            }
        }

        /// <summary>
        /// The 2×2 size only starts the texture off, because LoadImage replaces it with the image's
        /// size. A failed load caches nothing, so the next call reads the file again.
        /// </summary>
        private static Texture2D GetTexture(Shell shell)
        {
            if (shell.Texture != null) return shell.Texture;
            var texture = new Texture2D(2, 2);
            if (!texture.LoadImage(File.ReadAllBytes(shell.FileName))) return null;
            texture.name = Path.GetFileNameWithoutExtension(shell.FileName);
            shell.Texture = texture;
            return texture;
        }

        private static void ApplyOne(MidenorVehicle bus, Shell shell, Texture2D texture)
        {
            foreach (var renderer in bus.BODY.GetComponentsInChildren<Renderer>())
            {
                foreach (var material in renderer.sharedMaterials)
                {
                    if (material == null) continue;
                    // The first sighting of a renderer and material pair records the source
                    // texture, and later applies never overwrite it with a skin.
                    if (!_modified.Exists(m => m.Renderer == renderer && m.Material.materialName == material.name))
                        _modified.Add(new Modified { Renderer = renderer, Material = new MaterialSlot { materialName = material.name }, SourceTexture = material.mainTexture });
                    // When several materials are visited, the shell ends up holding the name of
                    // the last one.
                    shell.MaterialName = material.name;
                    MidenorVehicle.ApplyTextureDuringWorkshopTesting(texture, material.name, renderer);
                    Plugin.Log.LogInfo($"custom dom: applied {shell.FileName} to {renderer.name}/{material.name}");
                }
            }
        }
    }

    [HarmonyPatch(typeof(MidenorVehicle), nameof(MidenorVehicle.Start))]
    internal static class DomSkinPatches
    {
        /// <summary>
        /// Runs after each MidenorVehicle.Start returns, and __instance is the vehicle that
        /// started.
        /// </summary>
        private static void Postfix(MidenorVehicle __instance) => DomSkinReplacer.Apply(__instance);
    }
}

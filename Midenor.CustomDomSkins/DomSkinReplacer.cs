/*
 * Swaps a bus body's texture for an image from a config subfolder, matched by the body's source
 * part number, and later undoes each swap. Apply rescans the folder, looks up a shell for that
 * part, loads its texture and passes both to ApplyOne. Restore walks _modified, then empties all
 * three caches.
 */
using System;
using System.IO;
using BepInEx;
using UnityEngine;

namespace Midenor.CustomDomSkins
{
    internal static partial class DomSkinReplacer
    {
        private sealed class Shell
        {
            public string FileName;
            public string DumpMaterial;
            public string SourceTexture;
            public string MaterialName;
            public Texture2D Texture;
            public DateTime WriteTimeUtc;
        }

        public static void Apply(MidenorVehicle bus)
        {
            string root = Path.Combine(Paths.ConfigPath, "Midenor.CustomDoms");
            try
            {
                // This is a no-op when the folder exists. On a fresh install the scan finds
                // nothing and Apply returns at the count check.
                Directory.CreateDirectory(root);
                ScanShells(root);
                if (_shellsByPart.Count == 0) return;

                // A missing BODY gives null here, so Apply returns at the next check.
                string bodySrc = bus.BODY?.GetSourcePartNumberFromPrevEditorVersions();
                if (string.IsNullOrEmpty(bodySrc)) return;
                if (!_shellsByPart.TryGetValue(bodySrc, out Shell shell)) return;

                Texture2D texture = GetTexture(shell);
                if (texture == null) return;

                ApplyOne(bus, shell, texture);
            }
            catch (Exception e)
            {
                // Scan, load and apply failures are logged and swallowed, so they never leave
                // Apply.
                Plugin.Log.LogError($"custom dom: failed to apply custom doms ({e})");
            }
        }

        // Restores the original source texture on every renderer/material this plugin replaced.
        public static void Restore()
        {
            foreach (var r in _modified)
            {
                try
                {
                    // Entries with a null Material are skipped, but the Clear below still drops
                    // them.
                    if (r.Material == null) continue;
                    MidenorVehicle.ApplyTextureDuringWorkshopTesting(r.SourceTexture, r.Material.materialName, r.Renderer);
                    Plugin.Log.LogInfo($"custom dom: restored original texture on {r.Renderer.name}/{r.Material.materialName}");
                }
                catch (Exception e)
                {
                    Plugin.Log.LogError($"custom dom: failed to restore {r.Renderer.name} ({e})");
                }
            }
            _modified.Clear();
            _shellsByPart.Clear();
            _cachedShells.Clear();
        }
    }
}

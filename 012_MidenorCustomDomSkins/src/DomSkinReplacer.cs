/*
 * Apply takes a vehicle and Restore takes no arguments; both bodies are empty, so calling either
 * changes no state.
 */
using System;
using UnityEngine;

namespace Midenor.CustomDomSkins;

internal static class DomSkinReplacer
{
    public static void Apply(MidenorVehicle bus)
    {
    }

    public static void Restore()
    {
    }

    /// <summary>
    /// Groups one texture's file name, material names, loaded Texture2D and UTC write time.
    /// </summary>
    private sealed class Shell
    {
        public string DumpMaterial;
        public string FileName;
        public string MaterialName;
        public string SourceTexture;
        public Texture2D Texture;
        public DateTime WriteTimeUtc;
    }
}

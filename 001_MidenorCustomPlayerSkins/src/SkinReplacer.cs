/*
 * Static entry points for applying outfits to a player, redirecting textures and restoring the
 * original look, plus a record that describes one outfit file.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace Midenor.CustomPlayerSkins;

internal static class SkinReplacer
{
    private sealed class Outfit
    {
        public string FileName = "";
        public string DumpMaterial = "";
        public string SourceTexture = "";
        public string[] Materials = Array.Empty<string>();
        /// <summary>
        /// Nullable, so an outfit can exist without a loaded texture.
        /// </summary>
        public UnityEngine.Texture2D? Texture;
        public DateTime WriteTimeUtc;
    }

    public static void ApplyPlayer(MidenorPlayer player)
    {
    }

    public static void Restore()
    {
    }

    public static void Redirect(ref UnityEngine.Texture value)
    {
    }
}

/*
 * Swaps the player's outfit textures for PNGs from a CustomSkins folder and can set the game's
 * textures back. ApplyPlayer is the entry point: it checks the Enabled setting, reloads changed
 * PNGs at most once a second through EnsureTextures and EnsureOutfit, then walks the player's
 * skins, renderers, child objects and weapons. For each material that Resolve matches to an
 * outfit, it points _MainTex at the custom texture. Each touched material's original texture and
 * each touched renderer are kept in shared static dictionaries, which RevertLive uses to undo the
 * swap and Restore clears. Redirect swaps a single texture reference by name, using the same
 * outfit table.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Midenor.CustomPlayerSkins
{
    /// <summary>
    /// Replaces the game's player outfit with the authored texture from CustomSkins.
    ///
    /// USING THE MOD
    /// - Put edited PNGs in the CustomSkins folder next to the plugin, using the names in Outfits.
    /// - If an outfit PNG is missing, the mod writes a default from the matching outfit texture
    ///   currently loaded in-game, then uses that PNG.
    /// - Textures are checked once a second. A PNG whose write time changed is loaded again.
    /// - A missing or unreadable PNG keeps the last good custom texture loaded.
    /// - Set `Enabled = false` in the config to restore the game's textures.
    ///
    /// INTERNALS
    /// - Each material is pointed at the custom texture; its original texture is remembered so
    ///   it can be put back.
    /// - Instanced renderer materials also get the custom texture through the renderer's
    ///   property block.
    /// </summary>
    internal static class SkinReplacer
    {
        /// <summary>
        /// Each entry links a PNG file to three things: the material whose live texture seeds a
        /// default dump, the game texture name to match, and the material names to replace. Texture
        /// and WriteTimeUtc hold the loaded state. Resolve, Redirect and FindOutfit all return the
        /// first matching entry, so order decides ties.
        /// </summary>
        private static readonly Outfit[] Outfits =
        {
            new Outfit
            {
                FileName = "singleplayer.png",
                DumpMaterial = "MAT_Pioneer_Default_Clothes",
                SourceTexture = "DIF_Pioneer_Clothes_Default",
                Materials = new[] { "MAT_Pioneer_Default_Clothes", "MAT_Pioneer_Default_Clothes_FP" },
            },
            new Outfit
            {
                FileName = "ranger.png",
                DumpMaterial = "MAT_Pioneer_Ranger_Clothes",
                SourceTexture = "DIF_Pioneer_Clothes_Ranger",
                Materials = new[] { "MAT_Pioneer_Ranger_Clothes", "MAT_Pioneer_Ranger_Clothes_FP" },
            },
            new Outfit
            {
                FileName = "medic.png",
                DumpMaterial = "MAT_Pioneer_Medic_Clothes",
                SourceTexture = "DIF_Pioneer_Clothes_Medic",
                Materials = new[] { "MAT_Pioneer_Medic_Clothes", "MAT_Pioneer_Medic_Clothes_FP" },
            },
            new Outfit
            {
                FileName = "engineer.png",
                DumpMaterial = "MAT_Pioneer_Engi_Clothes",
                SourceTexture = "DIF_Pioneer_Clothes_Engi",
                Materials = new[] { "MAT_Pioneer_Engi_Clothes", "MAT_Pioneer_Engi_Clothes_FP" },
            },
            new Outfit
            {
                FileName = "fighter.png",
                DumpMaterial = "MAT_Pioneer_Fighter_Clothes",
                SourceTexture = "DIF_Pioneer_Clothes_Fighter",
                Materials = new[] { "MAT_Pioneer_Fighter_Clothes", "MAT_Pioneer_Fighter_Clothes_FP" },
            },
            new Outfit
            {
                FileName = "prp.png",
                DumpMaterial = "MAT_PRP",
                SourceTexture = "DIF_PRP",
                Materials = new[] { "MAT_PRP", "MAT_PRP_FP" },
            },
            new Outfit
            {
                FileName = "hands.png",
                DumpMaterial = "MAT_Pioneer_Naked",
                SourceTexture = "DIF_FPSHands_Naked",
                Materials = new[] { "MAT_Pioneer_Naked" },
            },
        };

        // Original textures are remembered per material. The game texture is never
        // changed in place.
        private static readonly Dictionary<int, Texture> _originals = new Dictionary<int, Texture>();
        /// <summary>
        /// Uses the same instance-id keys as _originals, so RevertMaterials can find each material
        /// again and give it back its recorded texture.
        /// </summary>
        private static readonly Dictionary<int, Material> _materials = new Dictionary<int, Material>();
        /// <summary>
        /// Holds every renderer that had at least one outfit slot, even if no texture changed on
        /// it, so ClearRendererOverrides can reset its property blocks.
        /// </summary>
        private static readonly Dictionary<int, Renderer> _renderers = new Dictionary<int, Renderer>();
        /// <summary>
        /// One block is reused for every renderer and slot. Each use reads the slot's current block
        /// before writing _MainTex, so other properties already in that block are kept.
        /// </summary>
        private static readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();
        /// <summary>
        /// Unscaled time before which EnsureTextures skips the file check, as long as some texture
        /// is loaded.
        /// </summary>
        private static float _nextFileCheck;
        /// <summary>
        /// Stops the info log from repeating on every apply. EnsureOutfit resets it after each
        /// successful load.
        /// </summary>
        private static bool _loggedApply;

        public static void ApplyPlayer(MidenorPlayer player)
        {
            if (!CustomPlayerSkinsPlugin.Enabled.Value)
            {
                // Only live materials and blocks are reverted. The loaded textures and recorded
                // originals stay, so turning the mod back on reapplies them without reading files
                // again.
                RevertLive();
                return;
            }
            // EnsureTextures returns false only when a check finds no outfit with a usable
            // texture.
            if (player == null || !EnsureTextures(player)) return;
            // The count covers only assignments that actually changed a texture. Once everything
            // is already applied it is 0, so the log fires on the first call that changes
            // something.
            var count = ApplyPlayerRenderers(player);
            if (count > 0 && !_loggedApply)
            {
                _loggedApply = true;
                CustomPlayerSkinsPlugin.LogSource.LogInfo(
                    $"Applied {count} player material{(count == 1 ? "" : "s")} from CustomSkins.");
            }
        }

        /// <summary>
        /// Full teardown: undoes the swap, forgets all tracked materials and renderers, and
        /// destroys the loaded textures. With no texture loaded, the next ApplyPlayer rescans and
        /// reloads every PNG.
        /// </summary>
        public static void Restore()
        {
            RevertLive();
            _originals.Clear();
            _materials.Clear();
            _renderers.Clear();
            // Setting each Texture to null makes AnyLoaded false and skips the write-time shortcut
            // in EnsureOutfit, so every file is decoded again.
            for (int i = 0; i < Outfits.Length; i++)
            {
                if (Outfits[i].Texture == null) continue;
                UnityEngine.Object.Destroy(Outfits[i].Texture);
                Outfits[i].Texture = null;
            }
        }

        private static void RevertLive()
        {
            RevertMaterials();
            ClearRendererOverrides();
        }

        private static void RevertMaterials()
        {
            foreach (var pair in _materials)
            {
                var material = pair.Value;
                // Materials destroyed by Unity compare equal to null and are skipped. Materials
                // with no recorded original are left alone.
                if (material == null || !_originals.TryGetValue(pair.Key, out var original)) continue;
                material.SetTexture("_MainTex", original);
            }
        }

        /// <summary>
        /// Writes the recorded original into each tracked slot's block instead of removing the
        /// block, so the block no longer shows the custom texture. Slots are matched by the
        /// material's instance id in _originals.
        /// </summary>
        private static void ClearRendererOverrides()
        {
            foreach (var pair in _renderers)
            {
                var renderer = pair.Value;
                if (renderer == null) continue;
                var materials = renderer.sharedMaterials;
                if (materials == null) continue;
                for (int i = 0; i < materials.Length; i++)
                {
                    var material = materials[i];
                    if (material == null || !_originals.TryGetValue(material.GetInstanceID(), out var original))
                        continue;
                    renderer.GetPropertyBlock(_block, i);
                    _block.SetTexture("_MainTex", original);
                    renderer.SetPropertyBlock(_block, i);
                }
            }
        }

        /// <summary>
        /// Handles both the first-person and third-person material lists of every skin. These have
        /// no renderer, so no property block is set for them.
        /// </summary>
        private static int ApplySkins(Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppReferenceArray<PlayerSkin> skins)
        {
            if (skins == null) return 0;
            int applied = 0;
            for (int i = 0; i < skins.Length; i++)
            {
                var skin = skins[i];
                if (skin == null) continue;
                applied += ApplyMaterialArray(skin.FPMaterials);
                applied += ApplyMaterialArray(skin.TPMaterials);
            }
            return applied;
        }

        /// <summary>
        /// Covers every place the player's outfit materials can live. The same renderer can be
        /// reached more than once, for example through a direct field and again under ThirdPerson.
        /// A later visit adds 0 because ApplyMaterial finds the texture already set.
        /// </summary>
        private static int ApplyPlayerRenderers(MidenorPlayer player)
        {
            if (player == null) return 0;
            int applied = ApplySkins(player.PlayerSkins);
            applied += ApplyRenderer(player.FirstPersonRenderer);
            applied += ApplyRenderer(player.ThirdPersonRenderer);
            applied += ApplyRenderer(player.ThirdPersonBackpackRenderer);
            applied += ApplyOn(player.ThirdPerson);
            applied += ApplyOn(player.FirstPerson);
            if (player.MidenorCharacterController != null)
                applied += ApplyOn(player.MidenorCharacterController.MeshRoot);
            if (player.UtilityController != null)
                applied += ApplyOn(player.UtilityController.FPSHolder);
            if (player.WeaponsController != null) applied += ApplyWeapons(player.WeaponsController);
            return applied;
        }

        /// <summary>
        /// Reaches sockets, the PRP objects, the knife and all four models of each available
        /// weapon, since hands and outfit materials can sit under any of them.
        /// </summary>
        private static int ApplyWeapons(WeaponsController weapons)
        {
            if (weapons == null) return 0;
            int applied = 0;
            applied += ApplyOn(weapons.Socket);
            applied += ApplyOn(weapons.ThrowSocket);
            applied += ApplyOn(weapons.PRPObject);
            applied += ApplyOn(weapons.BrokenPRPObject);
            applied += ApplyOn(weapons.KnifeObject);
            var available = weapons.AvailableWeapons;
            if (available == null) return applied;
            for (int i = 0; i < available.Count; i++)
            {
                var weapon = available[i];
                if (weapon == null) continue;
                applied += ApplyOn(weapon.WeaponModel);
                applied += ApplyOn(weapon.LeftHandWeaponModel);
                applied += ApplyOn(weapon.PhysicsWeaponModel);
                applied += ApplyOn(weapon.PhysicsLeftHandWeaponModel);
            }
            return applied;
        }

        private static int ApplyOn(GameObject root)
        {
            if (root == null) return 0;
            return ApplyUnder(root.transform);
        }

        private static int ApplyOn(Component root)
        {
            if (root == null) return 0;
            return ApplyUnder(root.transform);
        }

        private static int ApplyUnder(Transform root)
        {
            if (root == null) return 0;
            // Passing true includes inactive children, so hidden weapon models and disabled meshes
            // get the texture before they are shown.
            var renderers = root.GetComponentsInChildren<Renderer>(true);
            int applied = 0;
            for (int i = 0; i < renderers.Length; i++) applied += ApplyRenderer(renderers[i]);
            return applied;
        }

        private static int ApplyRenderer(Renderer renderer)
        {
            if (renderer == null) return 0;
            var shared = renderer.sharedMaterials;
            // renderer.materials returns per-renderer instances, so the property block is set as
            // well. Each copy records the original of the asset in its slot, since an earlier
            // renderer or skin may already have switched that asset before it was copied.
            var instances = renderer.materials;
            // The sharedMaterials pass covers the assets the game reuses.
            int applied = ApplyMaterialSlots(renderer, shared, false);
            // Slot i of the per-renderer copies is paired with slot i of shared, so each copy can
            // inherit the original recorded for its shared asset.
            applied += ApplyMaterialSlots(renderer, instances, true, shared);
            return applied;
        }

        /// <summary>
        /// For each slot that resolves to an outfit, this swaps the material's texture and records
        /// the renderer. When propertyBlock is true it also writes the custom texture into that
        /// slot's block, which takes precedence over the material's own _MainTex when drawing.
        /// </summary>
        private static int ApplyMaterialSlots(
            Renderer renderer, Material[] materials, bool propertyBlock, Material[] sources = null)
        {
            if (materials == null) return 0;
            int applied = 0;
            for (int i = 0; i < materials.Length; i++)
            {
                var outfit = Resolve(materials[i]);
                if (outfit == null) continue;
                applied += ApplyMaterial(materials[i], sources?[i]);
                // The renderer is recorded even when ApplyMaterial returned 0, so a revert still
                // reaches slots that were already showing the custom texture.
                _renderers[renderer.GetInstanceID()] = renderer;
                if (!propertyBlock) continue;
                renderer.GetPropertyBlock(_block, i);
                _block.SetTexture("_MainTex", outfit.Texture);
                renderer.SetPropertyBlock(_block, i);
            }
            return applied;
        }

        /// <summary>
        /// Used for skin material lists, which have no renderer. It only swaps the material's
        /// texture.
        /// </summary>
        private static int ApplyMaterialArray(
            Il2CppInterop.Runtime.InteropTypes.Arrays.Il2CppReferenceArray<Material> materials)
        {
            if (materials == null) return 0;
            int applied = 0;
            for (int i = 0; i < materials.Length; i++) applied += ApplyMaterial(materials[i]);
            return applied;
        }

        /// <summary>
        /// Returns 1 when it changed the material's texture and 0 otherwise. On the first sighting
        /// of a material id, it records the original and copies the original's sampling onto the
        /// custom texture. Later calls never update the recorded original.
        /// </summary>
        private static int ApplyMaterial(Material material, Material source = null)
        {
            var outfit = Resolve(material);
            if (outfit == null) return 0;
            int id = material.GetInstanceID();
            if (!_originals.ContainsKey(id))
            {
                // Example: renderer A has already set the shared MAT_PRP asset to the custom
                // texture. Renderer B's copy then reads the custom texture from _MainTex, but the
                // lookup by source id returns DIF_PRP, which was recorded for the asset.
                var original = source != null && _originals.TryGetValue(source.GetInstanceID(), out var known)
                    ? known
                    : material.GetTexture("_MainTex");
                _originals[id] = original;
                _materials[id] = material;
                // Runs once per newly seen material, so the custom texture keeps the wrap, filter
                // and aniso settings of the game texture it replaces.
                CopySampling(outfit.Texture, original);
            }
            // This check keeps repeated applies from counting or reassigning materials that
            // already show the custom texture.
            if (material.GetTexture("_MainTex") == outfit.Texture) return 0;
            material.SetTexture("_MainTex", outfit.Texture);
            return 1;
        }

        /// <summary>
        /// Returns null when nothing matches. Material names are tried first, and only outfits with
        /// a loaded texture count. Otherwise the current texture decides: it matches if it is
        /// already an outfit's custom texture, or if its name matches that outfit's SourceTexture.
        /// </summary>
        private static Outfit Resolve(Material material)
        {
            if (material == null || !material.HasProperty("_MainTex")) return null;
            var byName = FindOutfit(material.name);
            if (byName != null && byName.Texture != null) return byName;
            var current = material.GetTexture("_MainTex");
            // A custom texture destroyed by a reload compares null; the material's original then
            // decides.
            if (current == null) _originals.TryGetValue(material.GetInstanceID(), out current);
            if (current == null) return null;
            // Example: after ranger.png reloads, the old custom texture is destroyed, so an
            // unrecognised material's _MainTex reads null. Its recorded original,
            // DIF_Pioneer_Clothes_Ranger, matches here, and the material is pointed at the new
            // texture.
            for (int i = 0; i < Outfits.Length; i++)
            {
                var outfit = Outfits[i];
                if (outfit.Texture == null) continue;
                if (current == outfit.Texture) return outfit;
                if (TextureNameMatches(current.name, outfit.SourceTexture)) return outfit;
            }
            return null;
        }

        /// <summary>
        /// Replaces the caller's texture in place with the first loaded outfit texture whose
        /// SourceTexture matches its name. The value is left as it is when the mod is disabled, the
        /// value is null, it is already a custom texture, or nothing matches.
        /// </summary>
        public static void Redirect(ref Texture value)
        {
            if (value == null || !CustomPlayerSkinsPlugin.Enabled.Value) return;
            for (int i = 0; i < Outfits.Length; i++)
            {
                var outfit = Outfits[i];
                if (outfit.Texture == null || value == outfit.Texture) continue;
                if (!TextureNameMatches(value.name, outfit.SourceTexture)) continue;
                value = outfit.Texture;
                return;
            }
        }

        /// <summary>
        /// Accepts an exact name, or the name followed by a space. "DIF_PRP (Instance)" matches
        /// "DIF_PRP", but "DIF_PRP_FP" does not. Null or empty names never match.
        /// </summary>
        private static bool TextureNameMatches(string textureName, string sourceName)
        {
            if (string.IsNullOrEmpty(textureName) || string.IsNullOrEmpty(sourceName)) return false;
            return textureName == sourceName ||
                   textureName.StartsWith(sourceName + " ", StringComparison.Ordinal);
        }

        // Unity adds the instance suffix to materials the game itself instantiates. Match the
        // authored names specifically instead of guessing from the renderer or shader.
        private static Outfit FindOutfit(string materialName)
        {
            if (string.IsNullOrEmpty(materialName)) return null;
            for (int o = 0; o < Outfits.Length; o++)
            {
                var names = Outfits[o].Materials;
                for (int i = 0; i < names.Length; i++)
                {
                    var name = names[i];
                    if (materialName == name || materialName.StartsWith(name + " (", StringComparison.Ordinal))
                        return Outfits[o];
                }
            }
            return null;
        }

        /// <summary>
        /// Does nothing if either texture is null, which covers the first load, when there is no
        /// previous custom texture.
        /// </summary>
        private static void CopySampling(Texture2D target, Texture source)
        {
            if (target == null || source == null) return;
            target.wrapMode = source.wrapMode;
            target.filterMode = source.filterMode;
            target.anisoLevel = source.anisoLevel;
        }

        /// <summary>
        /// While at least one texture is loaded, files are checked at most once per second of
        /// unscaled time. With nothing loaded, every call rescans the folder and logs the warning
        /// until some outfit becomes available.
        /// </summary>
        private static bool EnsureTextures(Component source)
        {
            if (AnyLoaded() && Time.unscaledTime < _nextFileCheck) return true;
            // The next check time is set before scanning, so a failed check also waits a full
            // second, provided some texture is loaded.
            _nextFileCheck = Time.unscaledTime + 1f;
            var directory = SkinsDirectory();
            int available = 0;
            for (int i = 0; i < Outfits.Length; i++)
            {
                if (EnsureOutfit(Outfits[i], directory, source)) available++;
            }
            if (available == 0)
            {
                CustomPlayerSkinsPlugin.LogSource.LogWarning(
                    "No outfit PNGs are ready in " + directory);
                return false;
            }
            return true;
        }

        private static bool AnyLoaded()
        {
            for (int i = 0; i < Outfits.Length; i++)
                if (Outfits[i].Texture != null) return true;
            return false;
        }

        /// <summary>
        /// Returns whether the outfit has a usable texture after the check. A missing file is first
        /// dumped from the game and then loaded in the same call. Any failure keeps the previous
        /// texture, so the result is true if one was loaded before.
        /// </summary>
        private static bool EnsureOutfit(Outfit outfit, string directory, Component source)
        {
            var path = System.IO.Path.Combine(directory, outfit.FileName);
            if (!System.IO.File.Exists(path))
            {
                if (!TryDumpSample(outfit, path, source))
                    return outfit.Texture != null;
            }
            DateTime time;
            byte[] bytes;
            try { time = System.IO.File.GetLastWriteTimeUtc(path); }
            catch (Exception e)
            {
                CustomPlayerSkinsPlugin.LogSource.LogError("Could not read " + outfit.FileName + ": " + e.Message);
                return outfit.Texture != null;
            }
            // Decoding again happens only when the file's UTC write time differs from the time
            // recorded at the last load.
            if (outfit.Texture != null && outfit.WriteTimeUtc == time) return true;

            try { bytes = System.IO.File.ReadAllBytes(path); }
            catch (Exception e)
            {
                CustomPlayerSkinsPlugin.LogSource.LogError("Could not read " + outfit.FileName + ": " + e.Message);
                return outfit.Texture != null;
            }

            // The 2x2 size is a placeholder: LoadImage resizes the texture to the PNG's size.
            // HideAndDontSave keeps it out of the scene's unloading, so it is destroyed explicitly
            // here on reload and in Restore.
            var texture = new Texture2D(2, 2, TextureFormat.RGBA32, true);
            texture.name = "MidenorCustomSkin_" + System.IO.Path.GetFileNameWithoutExtension(outfit.FileName);
            texture.hideFlags = HideFlags.HideAndDontSave;
            // A failed decode destroys only the new texture. The outfit keeps its last good
            // texture and write time, so the file is tried again at the next check.
            if (!ImageConversion.LoadImage(texture, bytes))
            {
                UnityEngine.Object.Destroy(texture);
                CustomPlayerSkinsPlugin.LogSource.LogError(outfit.FileName + " is not a readable image: " + path);
                return outfit.Texture != null;
            }

            // The old texture is destroyed only after the new one decoded. Materials still
            // pointing at it are set to the new texture on the next apply. The new texture takes the
            // sampling that the old one copied from the game's texture.
            CopySampling(texture, outfit.Texture);
            // Materials still using the destroyed texture read it as null. Resolve then repoints
            // them through their recorded original.
            if (outfit.Texture != null) UnityEngine.Object.Destroy(outfit.Texture);
            outfit.Texture = texture;
            outfit.WriteTimeUtc = time;
            // Log the next apply again for the newly loaded file.
            _loggedApply = false;
            CustomPlayerSkinsPlugin.LogSource.LogInfo(
                $"Loaded {outfit.FileName} ({texture.width}x{texture.height})");
            return true;
        }

        /// <summary>
        /// Searches the shared materials under the root for one named like the dump material and
        /// returns its texture. The recorded original is preferred, so a PNG deleted while the swap
        /// is active is dumped from the game texture and not from the custom one.
        /// </summary>
        private static Texture FindSourceTexture(Component root, string materialName)
        {
            if (root == null || string.IsNullOrEmpty(materialName)) return null;
            var renderers = root.GetComponentsInChildren<Renderer>(true);
            for (int r = 0; r < renderers.Length; r++)
            {
                var renderer = renderers[r];
                if (renderer == null) continue;
                var materials = renderer.sharedMaterials;
                if (materials == null) continue;
                for (int i = 0; i < materials.Length; i++)
                {
                    var material = materials[i];
                    if (material == null || !NameIs(material.name, materialName) ||
                        !material.HasProperty("_MainTex"))
                        continue;
                    var source = material.GetTexture("_MainTex");
                    if (_originals.TryGetValue(material.GetInstanceID(), out var original) && original != null)
                        source = original;
                    if (source != null) return source;
                }
            }
            return null;
        }

        /// <summary>
        /// Same name rule as FindOutfit, for a single expected name: an exact match, or the name
        /// followed by " (".
        /// </summary>
        private static bool NameIs(string materialName, string expected)
        {
            return materialName == expected ||
                   materialName.StartsWith(expected + " (", StringComparison.Ordinal);
        }

        /// <summary>
        /// Returns true only when a PNG was written. CreateDirectory makes the CustomSkins folder
        /// on the first dump, and any write error is logged and treated as no dump.
        /// </summary>
        private static bool TryDumpSample(Outfit outfit, string path, Component root)
        {
            var source = FindSourceTexture(root, outfit.DumpMaterial);
            if (source == null) return false;
            var bytes = EncodePng(source);
            if (bytes == null || bytes.Length == 0) return false;
            try
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                System.IO.File.WriteAllBytes(path, bytes);
                CustomPlayerSkinsPlugin.LogSource.LogInfo(
                    "Dumped " + outfit.FileName + " from the game into CustomSkins.");
                return true;
            }
            catch (Exception e)
            {
                CustomPlayerSkinsPlugin.LogSource.LogError("Could not write " + outfit.FileName + ": " + e.Message);
                return false;
            }
        }

        /// <summary>
        /// A readable Texture2D is encoded directly. Anything else is drawn into a temporary ARGB32
        /// sRGB render texture and read back into a new Texture2D first.
        /// </summary>
        private static byte[] EncodePng(Texture source)
        {
            var readable = source as Texture2D;
            bool temporary = false;
            RenderTexture blit = null;
            var previous = RenderTexture.active;
            try
            {
                // Textures that are not readable are copied through a render texture first.
                if (readable == null || !readable.isReadable)
                {
                    blit = RenderTexture.GetTemporary(
                        source.width, source.height, 0,
                        RenderTextureFormat.ARGB32, RenderTextureReadWrite.sRGB);
                    Graphics.Blit(source, blit);
                    // ReadPixels reads from RenderTexture.active, so the blit target must be
                    // active here. The previous value is restored in the finally block.
                    RenderTexture.active = blit;
                    readable = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);
                    readable.ReadPixels(
                        new Rect(0, 0, source.width, source.height), 0, 0);
                    readable.Apply();
                    temporary = true;
                }
                var bytes = ImageConversion.EncodeToPNG(readable);
                if (bytes == null) return null;
                byte[] copy = new byte[bytes.Length];
                for (int i = 0; i < bytes.Length; i++) copy[i] = bytes[i];
                return copy;
            }
            finally
            {
                // The cleanup runs on every path, including an early return or an exception: it
                // restores the active render texture, releases the temporary one and destroys the
                // temporary Texture2D.
                RenderTexture.active = previous;
                if (blit != null) RenderTexture.ReleaseTemporary(blit);
                if (temporary && readable != null) UnityEngine.Object.Destroy(readable);
            }
        }

        // Next to the plugin assembly, falling back to the BepInEx plugins folder.
        private static string SkinsDirectory()
        {
            var pluginFolder = System.IO.Path.GetDirectoryName(
                System.Reflection.Assembly.GetExecutingAssembly().Location);
            if (!string.IsNullOrEmpty(pluginFolder))
                return System.IO.Path.Combine(pluginFolder, "CustomSkins");
            return System.IO.Path.Combine(BepInEx.Paths.PluginPath, "CustomSkins");
        }

        /// <summary>
        /// A class rather than a struct, so the entries in Outfits are updated in place when
        /// textures load. A null Texture means the outfit is not loaded.
        /// </summary>
        private sealed class Outfit
        {
            public string FileName;
            public string DumpMaterial;
            public string SourceTexture;
            public string[] Materials;
            public Texture2D Texture;
            /// <summary>
            /// Compared with the file's current write time to decide whether the PNG must be
            /// decoded again.
            /// </summary>
            public DateTime WriteTimeUtc;
        }
    }
}

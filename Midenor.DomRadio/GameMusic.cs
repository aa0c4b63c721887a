/*
 * Pauses and mutes the game's music while the radio plays and restores it afterwards. Both methods
 * walk every root object of the scene named by Helpers.sceneName. They pick the FMOD event
 * emitters whose event file name matches a fixed value and visit the child channel groups of each
 * emitter's event instances. Hold stores each group's mute state with the emitter's bus as FMOD
 * user data before muting it. Release reads that record back and frees it; a group with no record
 * (released already, or never held) is left alone. An exception logs a warning and skips the rest
 * of that root object.
 */
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Midenor.DomRadio;

internal static partial class GameMusic
{
    /// <summary>
    /// Per-group record kept in a GCHandle: the emitter's bus and whether the group was already
    /// muted.
    /// </summary>
    sealed class HeldBus
    {
        public FMOD.Studio.Bus Bus;
        public bool WasMuted;
    }

    public static void Hold()
    {
        var world = SceneManager.GetSceneByName(Helpers.sceneName);
        foreach (var go in world.GetRootGameObjects())
        {
            try
            {
                foreach (var source in Fix.GetAll<FMODUnity.StudioEventEmitter>(go))
                {
                    if (source == null || Path.GetFileName(source.Event) != "2020")
                        continue;

                    for (var x = 0; x < source.EventInstances.Count; ++x)
                    {
                        var instance = source.EventInstances[x];
                        instance.getChannelGroup(out var channelGroup);
                        instance.getPlaybackState(out var state);

                        // Only playing or sustaining instances are paused, but groups are muted
                        // whatever the state.
                        if (state == FMOD.Studio.PLAYBACK_STATE.PLAYING ||
                            state == FMOD.Studio.PLAYBACK_STATE.SUSTAINING)
                        {
                            instance.setPaused(true);
                        }

                        channelGroup.getNumGroups(out var groups);
                        for (var index = 0; index < groups; ++index)
                        {
                            channelGroup.getGroup(index, out var group);
                            group.getMute(out var isMute);
                            // Storing the prior state lets Release leave a group muted if the game
                            // had already muted it, instead of unmuting it.
                            group.setUserData(GCHandle.ToIntPtr(GCHandle.Alloc(
                                new HeldBus { Bus = source.Bus, WasMuted = isMute })));
                            group.setMute(true);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                DomRadioPlugin.Logger.LogWarning($"error holding game music: {e}");
            }
        }
    }

    public static void Release()
    {
        var world = SceneManager.GetSceneByName(Helpers.sceneName);
        foreach (var go in world.GetRootGameObjects())
        {
            try
            {
                foreach (var source in Fix.GetAll<FMODUnity.StudioEventEmitter>(go))
                {
                    if (source == null || Path.GetFileName(source.Event) != "2020")
                        continue;

                    for (var x = 0; x < source.EventInstances.Count; ++x)
                    {
                        var instance = source.EventInstances[x];
                        instance.getChannelGroup(out var channelGroup);

                        // Emitters that still report playing are restarted rather than unpaused.
                        if (source.IsPlaying())
                            source.Restart();

                        channelGroup.getNumGroups(out var groups);
                        for (var index = 0; index < groups; ++index)
                        {
                            channelGroup.getGroup(index, out var group);
                            group.getUserData(out var userData);
                            if (userData == System.IntPtr.Zero)
                                continue;
                            var handle = GCHandle.FromIntPtr(userData);
                            var held = (HeldBus)handle.Target;
                            // Groups recorded under another emitter's bus are left for that
                            // emitter's pass.
                            if (held.Bus.handle != source.Bus.handle)
                                continue;
                            group.setMute(held.WasMuted);
                            handle.Free();
                            group.setUserData(System.IntPtr.Zero);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                DomRadioPlugin.Logger.LogWarning($"error releasing game music: {e}");
            }
        }
    }
}

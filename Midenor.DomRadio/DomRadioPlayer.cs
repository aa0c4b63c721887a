/*
 * Plays a WAV file from the add-on's folder as a 3D FMOD event placed at a nearby radio. Play
 * waits for the audio manager, starts the event, registers a native callback and holds the game
 * music. It then calls Refresh every frame while active stays set. Refresh positions the sound and
 * hooks OnOcclusion, which turns occlusion into volume. TurnOff is called directly or from the
 * stopped callback; it ends playback and releases the music.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using BepInEx;
using BepInEx.Unity.IL2CPP.Utils.Collections;
using FMOD.Studio;
using FMODUnity;
using Il2CppInterop.Runtime.Injection;
using UnityEngine;

namespace Midenor.DomRadio;

/// <summary>
/// Plays the "Dom Radio" audio clip positioned at the Home's radio as an FMOD
/// 3D event; turning it on or off holds or releases the game's own music and
/// announces the change.
/// </summary>
public partial class DomRadioPlayer : MonoBehaviour
{
    public static DomRadioPlayer Instance { get; private set; }

    public DomRadioPlayer(IntPtr ptr) : base(ptr) { }
    public DomRadioPlayer() { }

    /// <summary>
    /// Creates the hidden player object once; its Update reads Q and toggles the radio.
    /// </summary>
    public static void EnsureController()
    {
        if (Instance != null)
            return;
        ClassInjector.RegisterTypeInIl2Cpp<DomRadioPlayer>();
        var go = new GameObject("DomRadioPlayer");
        DontDestroyOnLoad(go);
        go.AddComponent<DomRadioPlayer>();
    }

    /// <summary>
    /// Stops playback without a notice and destroys the player object.
    /// </summary>
    public static void TearDown()
    {
        if (Instance == null)
            return;
        Instance.TurnOff(false);
        Destroy(Instance.gameObject);
        Instance = null;
    }

    void Update()
    {
        if (!Input.GetKeyDown(KeyCode.Q))
            return;
        if (active || playback.isValid())
            TurnOff(true);
        else
            TurnOn();
    }

    /// <summary>
    /// Stores the singleton that Unload uses and hides the object from the hierarchy.
    /// </summary>
    void Awake()
    {
        Instance = this;
        gameObject.hideFlags = HideFlags.HideAndDontSave;
    }

    public void TurnOn() => StartCoroutine(Play().WrapToIl2Cpp());

    /// <summary>
    /// Also works when nothing plays: the event is stopped and released only if valid, and clearing
    /// active ends the Play loop.
    /// </summary>
    public void TurnOff(bool announce)
    {
        if (playback.isValid())
        {
            playback.stop(STOP_MODE.IMMEDIATE);
            playback.release();
        }
        // Resetting to default makes later isValid checks fail, so Refresh and OnOcclusion leave
        // the released event alone.
        playback = default;
        active = false;
        GameMusic.Release();
        if (announce)
            MenuServices.notifications.newNotification(
                "DOM RADIO", "Playback <color=red>stopped</color>", false, 1f);
    }

    Transform _source;
    EventInstance playback;
    bool active;
    float nextScan;

    IEnumerator Play()
    {
        while (!Helpers.AudioManager_IsReady())
            yield return null;

        AudioManager.instance.GetEventDescription("event:/RadioChatter/Radio_Milk_Man");
        Bank ravenBank = null;
        AudioManager.instance.currentContext.banks.TryGetValue(new Text("Raven"), out ravenBank);

        // The folder is named after PluginName, so renaming the plugin changes where the clip must
        // be.
        var clipPath = Path.Combine(Paths.PluginPath, DomRadioPlugin.PluginName, "radio.wav");
        if (!File.Exists(clipPath))
        {
            DomRadioPlugin.Logger.LogError($"missing {clipPath}");
            yield break;
        }

        EventInstance instance = default;
        try
        {
            // The clip path is passed as the 3D event, which starts at the origin at full volume;
            // Refresh moves it to the radio on the first frame.
            instance = AudioManager.instance.PlaySound(
                name: Path.GetFileNameWithoutExtension(clipPath),
                event3D: clipPath,
                onPlay: x =>
                {
                    x.setVolume(1f);
                    x.set3DAttributes(RuntimeUtils.To3DAttributes(Vector3.zero));
                },
                banks: ravenBank != null ? new[] { ravenBank } : null);
        }
        catch (Exception e)
        {
            DomRadioPlugin.Logger.LogError($"PlaySound failed: {e.GetType()}: {e.Message}");
            yield break;
        }

        if (!instance.isValid())
        {
            DomRadioPlugin.Logger.LogError("PlaySound returned an invalid instance");
            yield break;
        }
        playback = instance;
        // Pins this player in a GCHandle so the static callback can reach it; the handle is freed
        // when FMOD reports DESTROYED.
        playback.setUserData(GCHandle.ToIntPtr(GCHandle.Alloc(this)));
        playback.setCallback(PlaybackCallback,
            EVENT_CALLBACK_TYPE.DESTROYED | EVENT_CALLBACK_TYPE.STOPPED);

        DomRadioPlugin.Logger.LogInfo($"Dom Radio: {Path.GetFileName(clipPath)}");
        active = true;
        GameMusic.Hold();
        MenuServices.notifications.newNotification(
            "DOM RADIO", "Playback <color=red>started</color>", false, 1f);

        while (playback.isValid() && active)
        {
            Refresh();
            yield return null;
        }
    }

    void FindSource()
    {
        // Takes the first object whose isTV is false, that has a crt and that lies within 15 units
        // of the player.
        foreach (var machine in FindObjectsOfType<TV>())
        {
            if (machine.isTV || machine.crt == null)
                continue;
            if ((machine.transform.position - MyPlayer.Instance.transform.position).magnitude > 15)
                continue;
            DomRadioPlugin.Logger.LogInfo($"radio found at {machine.transform.position}");
            _source = machine.crt.transform;
            return;
        }
        // Only a failed scan sets nextScan, so with no radio nearby the search repeats every 5
        // seconds and the sound follows the player meanwhile.
        nextScan = Time.time + 5f;
    }

    void Refresh()
    {
        if (!playback.isValid() || MyPlayer.Instance == null)
            return;

        if (_source == null && Time.time >= nextScan)
            FindSource();
        var src = _source != null ? _source : MyPlayer.Instance.transform;

        var attr = RuntimeUtils.To3DAttributes(src.position + Vector3.up);
        playback.setPaused(true);
        playback.set3DAttributes(attr);

        var ears = MyPlayer.Instance.transform.position + Vector3.up;
        MyPlayer.Instance.Occludable.transform.position = ears;
        if (Manager.instance != null && Manager.instance.GoldTape != null)
            Manager.instance.GoldTape.transform.position = ears;
        // Removing before adding keeps exactly one OnOcclusion subscription even though Refresh
        // runs every frame.
        MyPlayer.Instance.Occludable.OnUpdate -= OnOcclusion;
        MyPlayer.Instance.Occludable.OnUpdate += OnOcclusion;

        playback.setPaused(false);
    }

    void OnOcclusion(object sender, Occludable.OcclusionEventArgs e)
    {
        if (!playback.isValid())
            return;
        // Example: distance 1 and obstruction 0 give -8 dB, so volume is 10^(-0.4), about 0.40;
        // distance 0 gives full volume, and each unit of obstruction takes 20 dB more off.
        var distanceDb = -7.5f * e.Distance * e.Distance - 0.5f * e.Distance;
        playback.setVolume(Mathf.Pow(10f, (distanceDb - e.Obstruction * 20f) / 20f));
    }

    /// <summary>
    /// The callback handed to FMOD, kept in a static field so the delegate outlives the native
    /// pointer made from it.
    /// </summary>
    static readonly EVENT_CALLBACK PlaybackCallback = OnPlaybackEvent;

    /// <summary>
    /// DESTROYED frees the handle stored in Play; STOPPED, the only other type registered, turns
    /// the player off without a notice, and any exception there is logged.
    /// </summary>
    static FMOD.RESULT OnPlaybackEvent(EVENT_CALLBACK_TYPE type, IntPtr instance, IntPtr parameters)
    {
        if ((type & EVENT_CALLBACK_TYPE.DESTROYED) != 0)
        {
            var ptr = IntPtr.Zero;
            new EventInstance(instance).getUserData(out ptr);
            GCHandle.FromIntPtr(ptr).Free();
        }
        else
        {
            try
            {
                new EventInstance(instance).getUserData(out var ptr);
                ((DomRadioPlayer)GCHandle.FromIntPtr(ptr).Target).TurnOff(false);
            }
            catch (Exception e)
            {
                DomRadioPlugin.Logger.LogError($"turning off on stop failed: {e.GetType()}: {e.Message}");
            }
        }
        return FMOD.RESULT.OK;
    }
}

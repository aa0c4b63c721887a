// Stand-in for the FMOD core/Studio API and FMODUnity pieces the dom radio calls.
using System;
using System.Collections.Generic;

namespace FMOD
{
	public enum RESULT { OK = 0, ERR_INVALID_HANDLE = 30 }

	public partial struct ATTRIBUTES_3D { public UnityEngine.Vector3 position; }

	public partial struct ChannelGroup
	{
		public IntPtr handle;
		internal List<ChannelGroup> Groups;
		static readonly Dictionary<IntPtr, (bool mute, IntPtr user)> State = new();
		public RESULT getNumGroups(out int numgroups) { numgroups = Groups?.Count ?? 0; return RESULT.OK; }
		public RESULT getGroup(int index, out ChannelGroup group) { group = Groups[index]; return RESULT.OK; }
		public RESULT getMute(out bool mute) { mute = State.TryGetValue(handle, out var s) && s.mute; return RESULT.OK; }
		public RESULT setMute(bool mute) { State.TryGetValue(handle, out var s); State[handle] = (mute, s.user); return RESULT.OK; }
		public RESULT getUserData(out IntPtr userdata) { State.TryGetValue(handle, out var s); userdata = s.user; return RESULT.OK; }
		public RESULT setUserData(IntPtr userdata) { State.TryGetValue(handle, out var s); State[handle] = (s.mute, userdata); return RESULT.OK; }
	}
}

namespace FMOD.Studio
{
	public enum STOP_MODE { ALLOWFADEOUT, IMMEDIATE }
	public enum PLAYBACK_STATE { PLAYING, SUSTAINING, STOPPED, STARTING, STOPPING }
	[Flags] public enum EVENT_CALLBACK_TYPE : uint { CREATED = 1, DESTROYED = 2, STARTING = 4, STARTED = 8, RESTARTED = 16, STOPPED = 32 }
	public delegate RESULT EVENT_CALLBACK(EVENT_CALLBACK_TYPE type, IntPtr @event, IntPtr parameters);

	public partial struct Bus { public IntPtr handle; }
	public partial class Bank { public string Name; }
	public partial struct EventDescription { public string Path; }

	/// <summary>Event instance: a handle into a process-wide table of instance states.</summary>
	public partial struct EventInstance
	{
		internal sealed class State
		{
			public string Path; public float Volume = 1f; public bool Paused; public PLAYBACK_STATE Playback = PLAYBACK_STATE.STOPPED;
			public ATTRIBUTES_3D Attributes; public IntPtr UserData; public EVENT_CALLBACK Callback; public EVENT_CALLBACK_TYPE CallbackMask;
			public ChannelGroup Group;
		}
		internal static readonly Dictionary<IntPtr, State> Live = new();
		static long next = 1;

		public IntPtr handle;
		public EventInstance(IntPtr ptr) { handle = ptr; }
		internal static EventInstance Create(string path)
		{
			var e = new EventInstance((IntPtr)next++);
			Live[e.handle] = new State { Path = path, Group = new ChannelGroup { handle = e.handle } };
			return e;
		}
		internal State S => Live.TryGetValue(handle, out var s) ? s : null;

		public bool isValid() => handle != IntPtr.Zero && Live.ContainsKey(handle);
		public RESULT start() { if (S == null) return RESULT.ERR_INVALID_HANDLE; S.Playback = PLAYBACK_STATE.PLAYING; return RESULT.OK; }
		/// <summary>
		/// Stops at once in both modes and calls the STOPPED callback before returning; FMOD Studio
		/// fades out under ALLOWFADEOUT and delivers callbacks from its update.
		/// </summary>
		public RESULT stop(STOP_MODE mode)
		{
			var s = S; if (s == null) return RESULT.ERR_INVALID_HANDLE;
			var was = s.Playback; s.Playback = PLAYBACK_STATE.STOPPED;
			if (was != PLAYBACK_STATE.STOPPED && (s.CallbackMask & EVENT_CALLBACK_TYPE.STOPPED) != 0) s.Callback?.Invoke(EVENT_CALLBACK_TYPE.STOPPED, handle, IntPtr.Zero);
			return RESULT.OK;
		}
		/// <summary>
		/// Fires DESTROYED and drops the handle right away, even while playing; FMOD only marks the
		/// instance and destroys it in a later update once it has stopped.
		/// </summary>
		public RESULT release()
		{
			var s = S; if (s == null) return RESULT.ERR_INVALID_HANDLE;
			if ((s.CallbackMask & EVENT_CALLBACK_TYPE.DESTROYED) != 0) s.Callback?.Invoke(EVENT_CALLBACK_TYPE.DESTROYED, handle, IntPtr.Zero);
			Live.Remove(handle);
			return RESULT.OK;
		}
		public RESULT setVolume(float volume) { if (S == null) return RESULT.ERR_INVALID_HANDLE; S.Volume = volume; return RESULT.OK; }
		/// <summary>
		/// The getters report OK with default values for a handle that is no longer live, where
		/// FMOD returns ERR_INVALID_HANDLE.
		/// </summary>
		public RESULT getVolume(out float volume) { volume = S?.Volume ?? 0f; return RESULT.OK; }
		public RESULT setPaused(bool paused) { if (S == null) return RESULT.ERR_INVALID_HANDLE; S.Paused = paused; return RESULT.OK; }
		public RESULT getPaused(out bool paused) { paused = S?.Paused ?? false; return RESULT.OK; }
		public RESULT set3DAttributes(ATTRIBUTES_3D attributes) { if (S == null) return RESULT.ERR_INVALID_HANDLE; S.Attributes = attributes; return RESULT.OK; }
		public RESULT get3DAttributes(out ATTRIBUTES_3D attributes) { attributes = S?.Attributes ?? default; return RESULT.OK; }
		public RESULT setUserData(IntPtr userdata) { if (S == null) return RESULT.ERR_INVALID_HANDLE; S.UserData = userdata; return RESULT.OK; }
		public RESULT getUserData(out IntPtr userdata) { userdata = S?.UserData ?? IntPtr.Zero; return RESULT.OK; }
		public RESULT setCallback(EVENT_CALLBACK callback, EVENT_CALLBACK_TYPE callbackmask) { if (S == null) return RESULT.ERR_INVALID_HANDLE; S.Callback = callback; S.CallbackMask = callbackmask; return RESULT.OK; }
		public RESULT getChannelGroup(out ChannelGroup group) { group = S?.Group ?? default; return RESULT.OK; }
		public RESULT getPlaybackState(out PLAYBACK_STATE state) { state = S?.Playback ?? PLAYBACK_STATE.STOPPED; return RESULT.OK; }
	}
}

namespace FMODUnity
{
	public static partial class RuntimeUtils
	{
		public static FMOD.ATTRIBUTES_3D To3DAttributes(UnityEngine.Vector3 pos) => new FMOD.ATTRIBUTES_3D { position = pos };
	}

	public partial class StudioEventEmitter : UnityEngine.MonoBehaviour
	{
		public string Event;
		public FMOD.Studio.Bus Bus;
		public List<FMOD.Studio.EventInstance> EventInstances = new();
		public bool IsPlaying() { foreach (var e in EventInstances) { e.getPlaybackState(out var s); if (s == FMOD.Studio.PLAYBACK_STATE.PLAYING) return true; } return false; }
		public void Restart() { foreach (var e in EventInstances) { e.stop(FMOD.Studio.STOP_MODE.IMMEDIATE); e.setPaused(false); e.start(); } }
	}
}

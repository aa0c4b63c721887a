// Stand-in for the game's audio manager, radio/TV objects, local player, notices and helpers the dom radio calls.
using System;
using System.Collections.Generic;
using UnityEngine;

public static partial class Helpers
{
	public static string sceneName = "World";
	public static bool AudioReady = true;
	public static bool AudioManager_IsReady() => AudioReady && AudioManager.instance != null;
}

/// <summary>Bank key text, compared by value.</summary>
public partial class Text : IEquatable<Text>
{
	public string Value;
	public Text(string value) { Value = value; }
	public bool Equals(Text other) => other != null && other.Value == Value;
	public override bool Equals(object obj) => Equals(obj as Text);
	public override int GetHashCode() => Value?.GetHashCode() ?? 0;
}

public partial class AudioContext
{
	public Dictionary<Text, FMOD.Studio.Bank> banks = new();
}

public partial class AudioManager
{
	public static AudioManager instance;
	public AudioContext currentContext = new();
	public List<FMOD.Studio.EventInstance> Played = new();
	public FMOD.Studio.EventDescription GetEventDescription(string path) => new FMOD.Studio.EventDescription { Path = path };
	public FMOD.Studio.EventInstance PlaySound(string name, string event3D, Action<FMOD.Studio.EventInstance> onPlay, FMOD.Studio.Bank[] banks)
	{
		var e = FMOD.Studio.EventInstance.Create(event3D);
		onPlay?.Invoke(e);
		e.start();
		Played.Add(e);
		return e;
	}
}

public partial class Notifications
{
	public List<string> Shown = new();
	public void newNotification(string title, string text, bool important, float duration) => Shown.Add(title + ": " + text);
}

public static partial class MenuServices
{
	public static Notifications notifications = new();
}

public partial class TV : MonoBehaviour
{
	public bool isTV;
	public GameObject crt;
}

public partial class Occludable : MonoBehaviour
{
	public class OcclusionEventArgs : EventArgs
	{
		public float Distance;
		public float Obstruction;
	}
	public event EventHandler<OcclusionEventArgs> OnUpdate;
	/// <summary>The game's occlusion pass: tells the subscribers how far and how blocked the sound is.</summary>
	public void Report(float distance, float obstruction) => OnUpdate?.Invoke(this, new OcclusionEventArgs { Distance = distance, Obstruction = obstruction });
}

public partial class MyPlayer : MonoBehaviour
{
	public static MyPlayer Instance;
	public Occludable Occludable;
}

public partial class Manager : MonoBehaviour
{
	public static Manager instance;
	public GameObject GoldTape;
}

public static partial class Fix
{
	public static T[] GetAll<T>(GameObject go) => go.GetComponentsInChildren<T>(true);
}

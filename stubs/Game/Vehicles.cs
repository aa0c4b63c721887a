// Stands in for the game's vehicle (bus) and its body part, used by the custom DOM skins mod.
using System.Runtime.CompilerServices;
using UnityEngine;

public partial class MidenorVehicle : MonoBehaviour
{
	public MidenorVehiclePart BODY;

	[MethodImpl(MethodImplOptions.NoInlining)]
	public void Start() { }

	public static void ApplyTextureDuringWorkshopTesting(Texture texture, string materialName, Renderer renderer)
	{
		foreach (var m in renderer.sharedMaterials)
			if (m != null && m.name == materialName) m.mainTexture = texture;
	}
}

public partial class MidenorVehiclePart : MonoBehaviour
{
	public string sourcePartNumber;
	public string GetSourcePartNumberFromPrevEditorVersions() => sourcePartNumber;
}

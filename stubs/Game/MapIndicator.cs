// Stand-in for the game's MapIndicator: a map icon placed on a world object, listed while enabled.
using UnityEngine;

public partial class MapIndicator : MonoBehaviour
{
	public Color color { get; set; } = Color.white;
}

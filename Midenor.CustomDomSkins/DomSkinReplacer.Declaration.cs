/*
 * Apply takes a vehicle and Restore takes no arguments; both bodies are in DomSkinReplacer.cs, and
 * the state they share is in DomSkinReplacer.State.cs.
 */
using System;
using UnityEngine;

namespace Midenor.CustomDomSkins;

internal static partial class DomSkinReplacer
{
}

/*
 * Apply takes a vehicle and Restore takes no arguments; both bodies are empty, so calling either
 * changes no state.
 */
using System;
using UnityEngine;

namespace Midenor.CustomDomSkins;

internal static partial class DomSkinReplacer
{
}

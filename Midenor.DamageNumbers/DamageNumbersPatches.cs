/*
 * Shows a number whenever the client is told an actor was struck.
 */
using HarmonyLib;
using UnityEngine;

namespace Midenor.DamageNumbers;

[HarmonyPatch(typeof(MidenorActor), nameof(MidenorActor.ClientOnDamaged))]
internal static class DamageNumbersPatches
{
    private static void Postfix(float amount, Vector3 hitPoint, bool crit, float punch)
    {
        DamageNumbersDisplay.Spawn(hitPoint, Mathf.CeilToInt(amount), Color.white, punch, crit);
    }
}

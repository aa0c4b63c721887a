/*
 * Nests two private state classes in a static class: Puddle pairs a GameObject with a Born time
 * and a scale, and Stream holds a player, a local flag, aim, hip transform, a LineRenderer, and
 * drop transforms with float seeds.
 */
using UnityEngine;

namespace PeePeeMod;

internal static class PeeVisual
{
    private sealed class Puddle
    {
        public GameObject Object;
        public float Born;
        public Vector3 Scale;
    }

    private sealed class Stream
    {
        public int Id;
        public MidenorPlayer Player;
        public bool Local;
        public Vector3 Aim;
        public float Heard;
        public Transform Hips;
        public bool SearchedHips;
        public GameObject Root;
        public LineRenderer Line;
        public Transform[] Drops;
        public float[] Seeds;
    }
}

/*
 * Declares an empty internal static class in the mod's namespace.
 */
namespace PeePeeMod;

internal static partial class PeePlayers
{
}

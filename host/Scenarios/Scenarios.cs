using System;

namespace Midenor.Host
{
	public static partial class Scenarios
	{
		/// <summary>Each mod's scenario, in the order the host runs them.</summary>
		public static readonly Action<GameHost>[] All =
		{
			BossDamage,
			DomRadio,
			DomSkins,
			Horde,
			Minimap,
			PeePee,
			PlayerSkins,
			ThirdPerson,
			WeaponSkins,
		};
	}
}

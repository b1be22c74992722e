// Stand-in for the FoW fog-of-war asset's FoW.FogOfWarUnit: something that sees, unfogging the cells within its
// radius while enabled (a Once unit only when Drawed asks it to, then Drawed goes back to 0).
using System.Collections.Generic;
using UnityEngine;

namespace FoW
{
	public class FogOfWarUnit : MonoBehaviour
	{
		internal static readonly List<FogOfWarUnit> units = new List<FogOfWarUnit>();

		public float radius = 5f;
		public bool Once;
		public int Drawed;

		// The cells this unit's light took out of the dark.
		internal readonly HashSet<(int x, int y)> lit = new HashSet<(int x, int y)>();

		void Awake()
		{
			units.Add(this);
		}

		void OnDestroy()
		{
			units.Remove(this);
		}
	}
}

/*
 * Match subclass that adds nothing beyond an empty constructor.
 */
using SolneZa;
using TsiU;
using UnityEngine;
using Winter;

namespace COW
{
	class SPMatch : Match
	{
		public SPMatch()
		{
		}
	}
}

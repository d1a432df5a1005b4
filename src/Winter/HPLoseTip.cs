/*
 * Carries a damage amount for an HP-loss tip anchored at a fixed world point given at
 * construction. Start announces it with TIP_ACTIVE and the HPLose type, and Destroy withdraws it
 * with TIP_DESTROY. The point is projected through the local camera each time a position is asked
 * for.
 */
using UnityEngine;

using COW;
using SolneZa;

namespace Winter
{
	public class HPLoseTip : ITipInfoProvider_FurnitureBasic, ITipInfoProvider_Common 
	{
		string tip;

		int _damage;

		Vector3 _pos;

		public HPLoseTip(Vector3 pos, int damage) 
		{
			this._pos = pos;
			this._damage = damage;
		}

		public void Start()
		{
			GameFacade.DispatchEvent(EventID.TIP_ACTIVE, ETipType.HPLose, this);
		}

		public void Destroy()
		{
			GameFacade.DispatchEvent(EventID.TIP_DESTROY, this);
		}

		public int value
		{
			get 
			{ 
				return _damage; 
			}
		}
	
		// 当前界面下的坐标
		public Vector3 GetScreenSpacePosition(ETipType tipType)
		{
			return GameFacade.GetLocalCamera().WorldToScreenPoint(_pos);
		}

		public string TipGetName()
		{
			return tip;
		}

		public bool TipIsValid(ETipType tipType)
		{
			return true;
		}
	}
}

/*
 * Carries an SP-change amount as a ChangeSP tip: Start announces it with TIP_ACTIVE, and Destroy
 * withdraws it with TIP_DESTROY. Its screen position follows the local player through the local
 * camera, falling back to the screen origin when there is no player.
 */
using UnityEngine;

using COW;
using SolneZa;

namespace Winter
{
	public class SPTip : ITipInfoProvider_FurnitureBasic, ITipInfoProvider_Common 
	{
		string tip;

		int _value;

		public SPTip(int value) 
		{
			this._value = value;
		}

		public void Start()
		{
			GameFacade.DispatchEvent(EventID.TIP_ACTIVE, ETipType.ChangeSP, this);
		}

		public void Destroy()
		{
			GameFacade.DispatchEvent(EventID.TIP_DESTROY, this);
		}

		public int value
		{
			get 
			{ 
				return _value; 
			}
		}
	
		// 当前界面下的坐标
		public Vector3 GetScreenSpacePosition(ETipType tipType)
		{
			Player player = GameFacade.CurrentLocalPlayer();
			if(player)
			{
				return GameFacade.GetLocalCamera().WorldToScreenPoint(player.GetCurrentPos());
			}
			return Vector3.zero;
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

/*
 * Carries a money-change amount as a ChangeMoney tip, announced through TIP_ACTIVE in Start and
 * withdrawn through TIP_DESTROY in Destroy. Its screen position tracks the local player via the
 * local camera.
 */
using UnityEngine;

using COW;
using SolneZa;

namespace Winter
{
	public class MoneyTip : ITipInfoProvider_FurnitureBasic, ITipInfoProvider_Common 
	{
		string tip;

		int _money;

		public MoneyTip(int howMoney) 
		{
			this._money = howMoney;
		}

		public void Start()
		{
			GameFacade.DispatchEvent(EventID.TIP_ACTIVE, ETipType.ChangeMoney, this);
		}

		public void Destroy()
		{
			GameFacade.DispatchEvent(EventID.TIP_DESTROY, this);
		}

		public int money
		{
			get 
			{ 
				return _money; 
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
			// Without a local player, the tip sits at the screen origin.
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

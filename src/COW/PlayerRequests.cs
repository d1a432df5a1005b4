/*
 * Models player input as request objects. Each subclass returns its own EPlayerRequestType tag so
 * a handler can switch on it, and the base class carries a movement direction and a weapon index
 * change for every kind.
 */
using UnityEngine;

namespace COW
{
	public abstract class PlayerRequest
	{
		public abstract EPlayerRequestType GetRequestType();

		public Vector3 MovingDirection;
		public int DeltaWeaponIndex;
	}

	internal class PlayerRequestWalking : PlayerRequest
	{
		public override EPlayerRequestType GetRequestType()
		{
			return EPlayerRequestType.WALKING;
		}

		public float SpeedFactor;
	}

	internal class PlayerRequestJump : PlayerRequest
	{
		public override EPlayerRequestType GetRequestType()
		{
			return EPlayerRequestType.JUMP;
		}
	}

	internal class PlayerRequestCrouch : PlayerRequest
	{
		public override EPlayerRequestType GetRequestType()
		{
			return EPlayerRequestType.CROUCH;
		}
	}

	internal class PlayerRequestDoAction : PlayerRequest
	{
		public override EPlayerRequestType GetRequestType()
		{
			return EPlayerRequestType.DOACTION;
		}
	}

	internal class PlayerRequestSwapWeapon : PlayerRequest
	{
		public override EPlayerRequestType GetRequestType()
		{
			return EPlayerRequestType.SWAPWEAPON;
		}
	}

	internal class PlayerRequestFire : PlayerRequest
	{
		public override EPlayerRequestType GetRequestType()
		{
			return EPlayerRequestType.FIRE;
		}

		/// <summary>
		/// These two flags set a fire start and a cancel apart from other fire requests.
		/// </summary>
		public bool IsStartFire;
		public bool IsCancel;
	}

	internal class PlayerRequestReloadWeapon : PlayerRequest
	{
		public override EPlayerRequestType GetRequestType()
		{
			return EPlayerRequestType.RELOADWEAPON;
		}
	}
}

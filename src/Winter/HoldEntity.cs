/*
 * Places one item in a player's carried stack. Init sets its height from its stack index and turns
 * off its colliders and trigger, and RefreshIndex repositions it when that index changes.
 * FakeUpdate eases the item toward a target that lags behind the moving owner and sways. Reset
 * clears the owner and index and re-enables colliders.
 */
using COW;
using SolneZa;
using UnityEngine;

namespace Winter
{
	//实体类HoldEntity  继承Entity 
	public class HoldEntity : Entity
	{
		public int Level
		{
			get { return mLevel; }
		}

		protected int mHoldIndex = -1;
		public float YOffset;
		public float Height = 0.8f;

		public Renderer mRenderer;

		public bool FixedRotation = false;
		
		//数据参数
		protected int mLevel = 0;
		protected Player mOwner = null;
		protected Vector3 mTargetOffset = Vector3.zero;
		protected float mMaxOffsetFactor;
		protected Quaternion mStartRotation = Quaternion.identity;

		public void Init(Player owner, int index, int level)
		{
			mOwner = owner;
			mHoldIndex = index;
			mLevel = level;

			// Height stacks by index; for example, YOffset 0.1, Height 0.8 and index 2 put the
			// item 1.7 above the hold group.
			float offset = YOffset + index * Height;

			Position = owner.GetHoldGroup().Position + new Vector3(0.0f, offset, 0.0f);

			mRenderer = GetComponentInChildren<Renderer>();
			
			float speed = mOwner.Attributes.RunSpeed;
			float speedSqr = speed * speed * 4;
			// The factor is MoveMaxOffset * index / (4 * RunSpeed²), so at run speed the lag is
			// MoveMaxOffset * index / 4, and index 0 never lags.
			mMaxOffsetFactor = mOwner.GetHoldGroup().MoveMaxOffset * mHoldIndex / speedSqr;

			mStartRotation = CachedTransform.localRotation;

			// Unregistering and deactivating the trigger and disabling colliders keep the carried
			// item out of button prompts and collisions.
			TriggerBase triggerBase = GetComponentInChildren<TriggerBase>();
			if (triggerBase != null)
			{
				if (mOwner != null)
				{
					mOwner.UnregisterButtonTrigger(triggerBase);
				}
				triggerBase.Active = false;
			}

			Collider[] colliders = GetComponentsInChildren<Collider>();
			foreach (Collider collider in colliders)
			{
				collider.enabled = false;
			}

			NeedUpdate = false;
		}

		public void Reset()
		{
			mOwner = null;
			mHoldIndex = -1;
			mLevel = 0;
			NeedUpdate = false;

			// Passing true includes colliders on inactive children.
			Collider[] colliders = GetComponentsInChildren<Collider>(true);
			foreach (Collider collider in colliders)
			{
				collider.enabled = true;
			}
		}

		public void RefreshIndex(int index)
		{
			if (mHoldIndex != index)
			{
				mHoldIndex = index;
				float offset = YOffset + index * Height;

				CachedTransform.localPosition = new Vector3(0.0f, offset, 0.0f);
				
				float speed = mOwner.Attributes.RunSpeed;
				float speedSqr = speed * speed * 4;
				mMaxOffsetFactor = mOwner.GetHoldGroup().MoveMaxOffset * mHoldIndex / speedSqr;
			}
		}

		//搞是不是隐藏和显示
		public void SetVisible(bool visible)
		{
			if (mRenderer != null)
			{
				mRenderer.enabled = visible;
			}
		}

		public void FakeUpdate(float gameTime, float deltaTime)
		{

			if (mOwner == null)
			{
				return;
			}
				
			Vector3 moveVelocity = mOwner.GetVelocity();
			float shake = 0;
			if (moveVelocity.sqrMagnitude > 0)
			{
				// Sway is a sine of game time that is slower for higher stack slots and larger by
				// index, so index 0 never sways.
				shake = Mathf.Sin(gameTime / (mHoldIndex + 1) * mOwner.GetHoldGroup().ShakeFreq) * mHoldIndex * 0.01f * Height;
			}
				

			float ownerSpeedSqr = mOwner.GetHoldGroup().OwnerSpeedSqr;
			// When the hold group's speed squared is 0.02 or less, velocity is zeroed, so small
			// movements build up no lag offset.
			if (ownerSpeedSqr <= 0.02f)
			{
				moveVelocity = Vector3.zero;
			}

			ownerSpeedSqr = moveVelocity.sqrMagnitude;
			float offset2f = ownerSpeedSqr * mMaxOffsetFactor;


			if (FixedRotation)
			{
				mTargetOffset = -mOwner.Forward * offset2f + new Vector3(0, YOffset + mHoldIndex * Height + shake, 0);
				
				Vector3 delta = mTargetOffset - this.CachedTransform.localPosition;
				float distanceToTarget = delta.magnitude;

				if (distanceToTarget <= Mathf.Epsilon)
					return;
				
				delta /= distanceToTarget;

				// Moves at most MoveOffsetSpeed * deltaTime per call, so the item eases toward its
				// target instead of snapping.
				distanceToTarget = Mathf.Min(distanceToTarget, mOwner.GetHoldGroup().MoveOffsetSpeed * deltaTime);

				CachedTransform.localPosition += delta * distanceToTarget;
			}
			else
			{
				// A non-fixed item follows the owner's rotation while keeping the local rotation
				// it had at Init.
				Rotation = mOwner.Rotation * mStartRotation;

				mTargetOffset = -mOwner.Forward * offset2f + new Vector3(0, YOffset + mHoldIndex * Height + shake, 0);
				
				Vector3 delta = mTargetOffset - this.CachedTransform.localPosition;
				float distanceToTarget = delta.magnitude;
				
				if (distanceToTarget <= Mathf.Epsilon)
					return;
				
				delta /= distanceToTarget;
				
				distanceToTarget = Mathf.Min(distanceToTarget, mOwner.GetHoldGroup().MoveOffsetSpeed * deltaTime);
				
				CachedTransform.localPosition += delta * distanceToTarget;
			}
		}
	}
}

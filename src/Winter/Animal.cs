/*
 * Runs one spawned farm animal or monster. Spawn builds its PathFollower, PickupEntity and
 * InteractEntity, registers it with the grid, barn dex and save system, and creates the AnimalAI,
 * whose states call back into the movement, attack, output and knock-back methods here. Ownership
 * decides where the AI runs: offline, or when the local player hosts the animal, it wanders and
 * attacks locally and sends moves, impression and set-free changes to the server by
 * GlobalUniqueID; on other clients it sits in NetworkMove. OnUpdate ticks the AI, feeds path speed
 * to the animator and re-registers the pickup when it changes cell. A coroutine polls tip
 * visibility, and the tip-provider methods answer HUD queries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using COW;
using PathFind;
using SolneZa;
using TsiU;

namespace Winter
{
	public class Animal : Entity, IAnimEventReceiver, IInteractEntityHolder,
		ITipInfoProvider_AnimalBasic, ITipInfoProvider_AnimalFeedback, ITipInfoProvider_AnimalProduct,
		ITipInfoPorvider_MonsterBasic, ITipInfoPorvider_MonsterFeedback,
		ITipInfoProvider_Common
	{
		/// <summary>
		/// 动物在整个Scene（或其他场景）中的唯一ID
		/// </summary>
		public ushort GlobalUniqueID;

		public ushort GetGlobalUniqueID()
		{
			return GlobalUniqueID;
		}
		/////////////////////////////////////
		// Nickname
		/////////////////////////////////////

		private string _NickName = string.Empty;

		public string GetNickName()
		{
			return _NickName;
		}
		public void SetNickName(string nickName, bool broadcast = true)
		{
			// An unchanged name is ignored and nothing is sent. Pass broadcast false to change the
			// name locally only; sending also needs an online game.
			if (_NickName != nickName)
			{
				_NickName = nickName;
				if (broadcast && GameFacade.IsOnlineGame())
				{
					SendNickNameToGameServer();
				}
			}
		}
		private void SendNickNameToGameServer()
		{
			message.C2S_RUDP_SetNickName msg = new message.C2S_RUDP_SetNickName();
			msg.UniqueID = GlobalUniqueID;
			msg.NickName = _NickName;

			GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_SET_NICK_NAME_NTF, msg, (byte)message.ChannelType.ReliableSequenced);
		}

		/////////////////////////////////////
		// IsHungry
		/////////////////////////////////////

		private bool _IsHungry = false;
		private AnimalHungryTipProvider hungryTipProvider;

		public bool IsHungry
		{
			get
			{
				return _IsHungry;
			}
			set
			{
				// Every assignment, even of the same value, makes the hungry tip provider
				// re-check, so the provider created in Spawn must already exist.
				_IsHungry = value;
				hungryTipProvider.CheckTipStatus();
			}
		}

		// Animal趴在市场的喂食容器前进食时调用
		public void GoEat(ushort foodContainerID)
		{
			// 有信息量大于0的正常食物时：饥饿判定回归默认设置
			if (foodContainerID > 0)
			{
				IsHungry = false;
			}
			// 信息量为0的物品（脏物）：饥饿判定变为true
			else
			{
				IsHungry = true;
			}
		}

		/////////////////////////////////////
		// SetFree
		/////////////////////////////////////

		private bool IsInSetFreeList = false;

		public void SetInFreeList()
		{
			// Because the flag is set first, a later CheckSetFreeFacility that finds a set-free
			// cell sees no transition and sends no start message.
			IsInSetFreeList = true;
			mAI.GotoState(EAnimalState.SetFree);
		}

		/////////////////////////////////////
		// Components
		/////////////////////////////////////
		protected UnityEngine.Animator MyAnimator
		{
			get
			{
				// Read through the InteractEntity, so it is only usable after Spawn has created
				// that entity.
				return mInteractEntity.GetAnimator();
			}
		}

		/// <summary>
		/// Created in Spawn; IsInitialized treats a non-null AI as the sign that Spawn has run.
		/// </summary>
		private AnimalAI mAI = null;

		private MatchGrid mCurrentMatchGrid = null;

		public MatchGrid CurrentMatchGrid
		{
			get
			{
				if (mCurrentMatchGrid == null)
				{
					// Looked up from the position at first access after each Spawn and then kept,
					// even if the animal later moves to another grid.
					mCurrentMatchGrid = MatchGridManager.instance.GetMatchGridByPos(Position);
				}
				return mCurrentMatchGrid;
			}
		}

		private InteractEntity mInteractEntity = null;
		private PathFollower mPathFollower = null;


		/// <summary>
		/// 动物实体
		/// </summary>
		/// <returns>The interact entity.</returns>
		public InteractEntity GetInteractEntity()
		{
			return mInteractEntity;
		}

		/// <summary>
		/// 动物目前的MatchGrid
		/// </summary>
		/// <returns>The match grid.</returns>
		public MatchGrid GetMatchGrid()
		{
			return mMatchGrid;
		}

		public bool IsMonster
		{
			get
			{
				// Delegates to the PickupEntity, so it only has meaning after Spawn.
				return mPickupEntity.IsMonster;
			}
		}

		protected bool IsControlled
		{
			get
			{
				return mAI.IsInState(EAnimalState.Controlled);
			}
		}

		/// <summary>
		/// Position at the last grid check. OnUpdate compares against it so that UpdateGrid runs
		/// only in frames where the animal moved.
		/// </summary>
		protected Vector3 mOldPosition = Vector3.zero;
		// 该动物目前站位的MatchGrid
		protected MatchGrid mMatchGrid;
		protected PickupEntity mPickupEntity;

		public bool IsBlockedByPlayer
		{
			get;
			set;
		}

		/// <summary>
		/// Handle of the running UpdateTipsCoroutine. Null means none is running, which lets
		/// OnEnable restart it without creating a duplicate.
		/// </summary>
		private IEnumerator mUpdateTipsCoroutine = null;

		/////////////////////////////////////
		// Impression 好感度
		/////////////////////////////////////
		private bool mIsLike = true;

		public float Impression
		{
			get;
			set;
		}
		public float PropImpressionMax
		{
			get;
			set;
		}

		/////////////////////////////////////
		// Size 体积
		/////////////////////////////////////

		private float _PropSize = 1.0f;
		public float PropSize
		{
			get
			{
				return _PropSize;
			}
			set
			{
				// Scales by the ratio to the previous size instead of setting an absolute scale.
				// From size 1 to 2, a scale of (1,1,1) becomes (2,2,2); setting 1.5 afterwards
				// multiplies by 0.75, giving (1.5,1.5,1.5). The stored size becomes the next
				// divisor, so it must stay non-zero.
				CachedTransform.localScale = CachedTransform.localScale * (value / _PropSize);
				_PropSize = value;
			}
		}

		public float GrowSpeed = 1.0f;

		/////////////////////////////////////
		// Host 领养
		/////////////////////////////////////
		protected PlayerID mHostID = PlayerID.INVALID;
		public PlayerID HostID
		{
			get
			{
				return mHostID;
			}
		}

		/// <summary>
		/// 设置Host ID，仅内部接口，尽量不要在外面直接调用，而是调用Player.Chase
		/// </summary>
		/// <param name="playerID">Player I.</param>
		public void SetHostID(PlayerID playerID)
		{
			// The same ID is a no-op. A new host restarts behaviour so that StartBehaviour
			// re-decides between the local AI and NetworkMove for the new owner.
			if (mHostID != playerID)
			{
				mHostID = playerID;
				StopBehaviour();
				StartBehaviour();
			}
		}

		public bool IsLocalHosted
		{
			get
			{
				Player player = GameFacade.CurrentLocalPlayer();
				// With no local player, the animal counts as not locally hosted.
				if (player == null)
				{
					return false;
				}
				return mHostID == player.PlayerID;
			}
		}

		public bool IsPet()
		{
			return BarnManager.instance.IsPetID(mInteractEntity.DataID);
		}

		/// <summary>
		/// 增加好感度
		/// </summary>
		/// <param name="delta">Delta.</param>
		/// <param name="p">P.</param>
		public void AddImpression(float delta, EAnimalImpressionMethod method, Player p, ItemBase item)
		{
			// 动物好感度不会降低在最大好感度的情况下
			float max = GameFacade.GetGameConfig().MaxImpression;
			// Only gains are blocked at the cap. With max 100 and Impression 100, a delta of -10
			// still goes through and gives 90. Below the cap the sum is clamped: 95 plus 10
			// becomes 100.
			if (delta > 0 && Impression >= max)
			{
				// 满级情况下，拜访动物已经获得 “好感度触发的被动收益系数” 加成（饲料点数），跳过增加好感度操作
				// 动物好感度预期最高上限与HUD、饲料点界面冲突
				return;
			}

			float newImp = Mathf.Min(Impression + delta, max);
			// Online, the new value is only sent to the server and nothing changes locally here.
			// Offline, it is applied at once together with the player and item that caused it.
			if (GameFacade.IsOnlineGame())
			{
				message.C2S_RUDP_Animal_Impression_NTF msg = new message.C2S_RUDP_Animal_Impression_NTF();
				msg.UniqueID = GlobalUniqueID;
				msg.Impression = message.ProtoUtil.PackFloat(newImp);
				msg.Method = (byte)method;
				GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_ANIMAL_IMPRESSION, msg, (byte)message.ChannelType.Unreliable);
			}
			else
			{
				SetImpressionInternal(newImp, p, item);
			}
		}

		public void SetImpression(float impression)
		{
			SetImpressionInternal(impression, null, null);
		}

		private void SetImpressionInternal(float impression, Player p, ItemBase item)
		{
			// Feedback reads Dislike only when a non-monster is given the value it already had;
			// monsters always read Like here.
			mIsLike = true;
			if (impression == Impression && !IsMonster)
			{
				mIsLike = false;
			}
			Impression = impression;

			ETipType tipType = ETipType.AnimalFeedback;
			if (IsMonster)
			{
				tipType = ETipType.MonsterFeedback;
			}
			// The feedback tip is raised on every call, whether or not the value changed.
			GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TIP_ACTIVE, tipType, this);

			// 好感度到达最大值的时候触发物品发现
			float max = GameFacade.GetGameConfig().MaxImpression;
			// The exact float comparison holds because AddImpression clamps with Mathf.Min, which
			// returns max itself. The max-impression interaction fires on every call that leaves
			// the value at max.
			if (Impression == max)
			{
				EInteractType interactType = EInteractType.OnMaxImpression;
				InteractEntity interactEntity = GetInteractEntity();
				if (interactEntity != null)
				{
					interactEntity.OnInteract(interactType, p, item);
				}
			}
		}

		protected virtual void AnimtorSetMove(float speed)
		{
			if (MyAnimator != null)
			{
				MyAnimator.SetFloat("Speed", speed);
			}
		}

		protected override void OnStart()
		{
			base.OnStart();
		}

		public override void OnUpdate(float gameTime, float deltaTime)
		{
			// 没有初始化InteractEntity的动物不参与update
			if (!isActiveAndEnabled)
			{
				return;
			}
			// The AI ticks before the Controlled check, so a state change made in this tick is
			// already seen below.
			mAI.Update(deltaTime);

			// While Controlled, the animator speed and the grid registration are left untouched.
			if (IsControlled)
			{
				return;
			}
			AnimtorSetMove(mPathFollower.CurrentSpeed);

			if (mOldPosition != Position)
			{
				UpdateGrid();
				mOldPosition = Position;
			}
		}

		protected override void OnOnDestroy()
		{
			GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TIP_DESTROY, this);
			BarnManager.instance.RemoveAnimal(this);
			// The provider only exists after Spawn has run.
			hungryTipProvider.Destroy();
		}

		protected void UpdateGrid()
		{
			// Nothing is updated before Spawn assigns a grid. The grid stays the one found at
			// spawn; only the cell registration moves, by removing and re-dropping the pickup when
			// its parent cell differs from the cell under the current position.
			if (mMatchGrid == null)
			{
				return;
			}

			MatchGrid.Cell oldCell = mPickupEntity.GetParentCell();
			MatchGrid.Cell newCell = mMatchGrid.GetCellByPosition(Position);
			if (oldCell == newCell)
			{
				return;
			}

			mMatchGrid.RemovePickup(mPickupEntity);
			mMatchGrid.DropPickup(mPickupEntity, Position);
		}

		/// <summary>
		/// 使动物出生，仅对在C#代码中动态生成的动物有效
		/// </summary>
		/// <param name="interactID">Interact I.</param>
		/// <param name="initStage">Init stage, 从0开始</param>
		public void Spawn(EPickupType pickupType, ushort interactID, int initStageIndex, bool triggerSpawn = false)
		{
			// Created first because the IsHungry setter relies on it. Clearing the cached grid
			// makes CurrentMatchGrid look up the grid at the new spawn position, whose path
			// request manager the PathFollower then uses.
			hungryTipProvider = new AnimalHungryTipProvider(this);
			mCurrentMatchGrid = null;

			mOldPosition = Position;

			mPathFollower = gameObject.AddComponent<PathFollower>();
			mPathFollower.Init(CurrentMatchGrid.mPathRequestManager);

			if (mPickupEntity != null)
			{
				// 动物死后，在第二次复活时需要修正标记，否则会出现还在原来一次死亡的位置，导致有多个zombie实例的情况
				if (mMatchGrid != null)
				{
					mMatchGrid.RemovePickup(mPickupEntity);
				}
			}
			else
			{
				mPickupEntity = gameObject.AddComponent<PickupEntity>();
				mPickupEntity.PickupType = pickupType;
			}
			// Registers the pickup on the grid under the spawn position; UpdateGrid keeps using
			// this grid afterwards.
			mMatchGrid = MatchGridManager.instance.GetMatchGridByPos(Position);
			mMatchGrid.DropPickup(mPickupEntity, Position);

			Dictionary<ushort, InteractEntityData> interactEntities = InteractEntityManager.Instance().GetData();
			// Indexing the dictionary throws KeyNotFoundException if interactID has no data.
			InteractEntityData interactEntityData = interactEntities[interactID];

			GameObject interactGameobject = new GameObject(interactEntityData.name);
			mInteractEntity = interactGameobject.AddComponent<InteractEntity>();
			// Death, stage-change and trigger events from the InteractEntity are routed to the
			// handlers below.
			mInteractEntity.AddEventListener(EInteractEventType.EOnDead, OnAnimalDie);
			mInteractEntity.AddEventListener(EInteractEventType.EOnChangeStage, OnStageChanged);
			mInteractEntity.AddEventListener(EInteractEventType.EOnTriggerEnter, OnEnterTrigger);
			mInteractEntity.AddEventListener(EInteractEventType.EOnTriggerExit, OnExitTrigger);
			mInteractEntity.Spawn(interactEntityData, Position, CachedTransform, initStageIndex, triggerSpawn, 0);
			mInteractEntity.EntityHolder = this;

			// The AI must exist before StartBehaviour runs. Online, no state is entered here;
			// SetHostID, for one, calls StartBehaviour later.
			NeedUpdate = true;
			mAI = new AnimalAI(this);
			if (!GameFacade.IsOnlineGame())
			{
				StartBehaviour();
			}

			SaveLoadManager.instance.AddAnimal(CurrentMatchGrid.MapID, this);
			// Only EAnimal pickups go into the farm owner's dex, and each interactID only once.
			if (pickupType == EPickupType.EAnimal)
			{
				Player player = FarmManager.instance.GetFarmOwnerPlayer();
				if (player != null && !player.FarmDex.ContainAnimal(interactID))
				{
					player.FarmDex.AddAnimal(interactID);
				}
			}

			// Runs last because it needs mAI to be set. An OnEnable that happens before Spawn
			// finds mAI unset and starts nothing.
			TryStartUpdateTipsCoroutine();
		}

		bool IsInitialized
		{
			get
			{
				return mAI != null;
			}
		}

		private void TryStartUpdateTipsCoroutine()
		{
			// Prevents a second coroutine from starting, and prevents starting on an inactive
			// object, where Unity cannot run a coroutine.
			if (IsInitialized && mUpdateTipsCoroutine == null && gameObject.activeInHierarchy)
			{
				mUpdateTipsCoroutine = UpdateTipsCoroutine();
				StartCoroutine(mUpdateTipsCoroutine);
			}
		}

		private void OnEnable()
		{
			TryStartUpdateTipsCoroutine();
		}

		private void OnDisable()
		{
			// Clearing the handle lets OnEnable start a fresh coroutine after the object is
			// re-enabled.
			if (mUpdateTipsCoroutine != null)
			{
				StopCoroutine(mUpdateTipsCoroutine);
				mUpdateTipsCoroutine = null;
			}
		}

		private bool TipIsMonsterBasicShown = false;
		private bool TipIsAnimalProductShown = false;
		private IEnumerator UpdateTipsCoroutine()
		{
			while (true)
			{
				// TipIsValid also writes the shown flag. A failed check leaves the flag false and
				// is retried at the next poll. A passing check dispatches TIP_ACTIVE once, and
				// that tip is then no longer polled unless another TipIsValid call clears the
				// flag. Monsters poll every second, animals every 0.1 seconds.
				if (IsMonster)
				{
					if (!TipIsMonsterBasicShown && TipIsValid(ETipType.MonsterBasic))
					{
						TipIsMonsterBasicShown = true;
						GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TIP_ACTIVE,
							ETipType.MonsterBasic, this);
					}
					yield return new WaitForSeconds(1f);
				}
				else
				{
					if (!TipIsAnimalProductShown && TipIsValid(ETipType.AnimalProduct))
					{
						TipIsAnimalProductShown = true;
						GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.TIP_ACTIVE,
							ETipType.AnimalProduct, this);
					}
					yield return new WaitForSeconds(0.1f);
				}
			}
		}

		public void OnAnimalDie(InteractEntity animal, params object[] data)
		{
			// 这个判断用来防止Scene退出时触发OnAnimalDie事件，导致所死亡的动物数据从保存数据库中删除
			if (mInteractEntity != null)
			{
				BarnManager.instance.RemoveAnimal(this);
				if (CurrentMatchGrid != null)
				{
					SaveLoadManager.instance.RemoveAnimal(CurrentMatchGrid.MapID, this);
				}
				if (mPickupEntity != null)
				{
					mPickupEntity.Die();
				}
				Destroy(gameObject);
			}
		}

		public void OnStageChanged(InteractEntity animal, params object[] data)
		{
			// A new stage can change the entity's speed, so the follower's speed cap is refreshed
			// from it.
			mPathFollower.SetMaxSpeed(mInteractEntity.Speed);
		}

		public virtual void OnEnterTrigger(InteractEntity animal, params object[] data)
		{
			if (IsMonster)
			{
				return;
			}

			// The trigger event carries the other Collider as its first argument. A player walking
			// in stops the animal and marks it blocked until the matching exit event.
			Collider entityCollider = (Collider)data[0];
			Player player = entityCollider.gameObject.GetComponent<Player>();
			if (player != null)
			{
				IsBlockedByPlayer = true;
				InterruptMoving();
			}
		}

		public virtual void OnExitTrigger(InteractEntity animal, params object[] data)
		{
			if (IsMonster)
			{
				return;
			}

			Collider entityCollider = (Collider)data[0];
			Player player = entityCollider.gameObject.GetComponent<Player>();
			if (player != null)
			{
				IsBlockedByPlayer = false;
			}
		}

		private void SendSetFreeStart()
		{
			if (!GameFacade.IsOnlineGame() || !IsLocalHosted)
			{
				return;
			}
			message.C2S_RUDP_Interact_Identity msg = new message.C2S_RUDP_Interact_Identity();
			msg.UniqueID = GlobalUniqueID;
			GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_ANIMAL_SET_FREE_START, msg, (byte)message.ChannelType.ReliableSequenced);

		}

		private void SendSetFreeStop()
		{
			if (!GameFacade.IsOnlineGame() || !IsLocalHosted)
			{
				return;
			}
			message.C2S_RUDP_Interact_Identity msg = new message.C2S_RUDP_Interact_Identity();
			msg.UniqueID = GlobalUniqueID;
			GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_ANIMAL_SET_FREE_STOP, msg, (byte)message.ChannelType.ReliableSequenced);
		}

		private bool CheckSetFreeFacility()
		{
			MatchGrid.Cell cell = CurrentMatchGrid.GetCellByPosition(Position);
			if (cell == null)
			{
				// 可能处于前后两个CellMatchGrid的中间的缝上
				return IsInSetFreeList;
			}
			// Messages go out only on a transition: entering a set-free cell sends start, leaving
			// one sends stop, and staying sends nothing. Both senders also require an online game
			// with this client as host.
			bool newFreeStatus = cell.IsAnimalSetFreeFacility();
			if (!IsInSetFreeList && newFreeStatus)
			{
				SendSetFreeStart();
			}
			else if (IsInSetFreeList && (!newFreeStatus))
			{
				SendSetFreeStop();
			}
			IsInSetFreeList = newFreeStatus;

			return IsInSetFreeList;
		}

		public void StartBehaviour()
		{
			// Offline, or when this client hosts the animal, the local AI decides, going straight
			// to SetFree if the animal already stands on a set-free cell. Every other client only
			// mirrors it in NetworkMove.
			if (!GameFacade.IsOnlineGame() || IsLocalHosted)
			{
				if (CheckSetFreeFacility())
				{
					mAI.GotoState(EAnimalState.SetFree);
				}
				else
				{
					mAI.GotoState(EAnimalState.WanderAround);
				}
			}
			else
			{
				mAI.GotoState(EAnimalState.NetworkMove);
			}
		}

		public void StopBehaviour()
		{
			// A pending stand-by timer is cancelled first; otherwise it would call StartBehaviour
			// later and undo this stop.
			if (mStandingForAWhileCoroutine != null)
			{
				StopCoroutine(mStandingForAWhileCoroutine);
				mStandingForAWhileCoroutine = null;
			}
			mAI.GotoState(EAnimalState.Controlled);

			// Re-evaluates the set-free cell, so a stop message goes out if the animal has left
			// such a cell.
			CheckSetFreeFacility();
		}

		/// <summary>
		/// 判断动物AI是否还在移动
		/// </summary>
		/// <returns><c>true</c>, if moving was ised, <c>false</c> otherwise.</returns>
		public bool IsMoving()
		{
			// A queued request counts as moving, so WanderAround does not fall back to Idle in the
			// frames between MoveTo and the path starting.
			return mPathFollower.IsMoving || mPathFollower.HasPendingMoveRequest;
		}

		public virtual void WanderAround()
		{
			// Both bounds are ints, so Unity's integer overload gives a radius of 2, 3 or 4, with
			// 5 excluded. For r = 3 and angle π/2, the target lies 3 units along +z from the
			// current position, at the same height.
			float r = Random.Range(2, 5);
			float angle = Random.Range(0f, Mathf.PI * 2);
			Vector3 dest = Position + new Vector3(Mathf.Cos(angle) * r, 0, Mathf.Sin(angle) * r);
			MoveTo(dest);
		}

		/// <summary>
		/// 移动至指定坐标
		/// </summary>
		/// <param name="vDest">V该.</param>
		public void MoveTo(Vector3 vDest)
		{
			mPathFollower.StartMove(vDest);

			// Only the host broadcasts the destination, over the reliable sequenced channel.
			if (GameFacade.IsOnlineGame() && IsLocalHosted)
			{
				message.C2S_RUDP_AI_Move_INFO msg = new message.C2S_RUDP_AI_Move_INFO();
				msg.AI_UniqueID = GlobalUniqueID;
				msg.Target = message.ProtoUtil.PackVector3(vDest);
				GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_AI_MOVE_TO_NTF, msg, (byte)message.ChannelType.ReliableSequenced);
			}
		}

		/// <summary>
		/// 中断移动
		/// </summary>
		public void InterruptMoving()
		{
			mPathFollower.InterruptMoving();
			// The animator speed is zeroed at once instead of waiting for OnUpdate to copy the
			// follower's speed.
			AnimtorSetMove(0f);
		}

		/// <summary>
		/// Pending stand-by timer; null when none is running.
		/// </summary>
		private IEnumerator mStandingForAWhileCoroutine = null;
		private IEnumerator StopBehaviourForAWhiel(float time)
		{
			// Performs the same steps as StopBehaviour, then after the wait resumes through
			// StartBehaviour and clears its own handle.
			mAI.GotoState(EAnimalState.Controlled);
			CheckSetFreeFacility();
			yield return new WaitForSeconds(time);
			StartBehaviour();
			mStandingForAWhileCoroutine = null;
		}

		/// <summary>
		/// 专门给小动物站一会
		/// </summary>
		/// <param name="time">Time.</param>
		public void StandByForAWhile(float time)
		{
			// Restarting replaces the old timer, so the wait counts from the latest call. A 3 s
			// stand-by that is called again 1 s later with 3 s resumes 4 s after the first call.
			if (mStandingForAWhileCoroutine != null)
			{
				StopCoroutine(mStandingForAWhileCoroutine);
			}
			mStandingForAWhileCoroutine = StopBehaviourForAWhiel(time);
			StartCoroutine(mStandingForAWhileCoroutine);
		}

		public void EnablePathFollower(bool enbled)
		{
			mPathFollower.IsEnabled = enbled;
		}

		/// <summary>
		/// 攻击玩家的一些Attribute/Function
		/// </summary>
		public Player AttackableTarget
		{
			get;
			set;
		}

		/// <summary>
		/// 寻找离自己最近player
		/// </summary>
		public void UpdateAttackTarget()
		{
			// The target is cleared first, so non-monsters always end with none. A monster only
			// targets the local player, and only within 5 units (squared distance under 25).
			AttackableTarget = null;

			if (!IsMonster)
			{
				return;
			}

			Player localPlayer = GameFacade.CurrentLocalPlayer();
			if (localPlayer != null)
			{
				if ((localPlayer.Position - Position).sqrMagnitude < 5 * 5)
				{
					AttackableTarget = localPlayer;
				}
			}
		}

		/// <summary>
		/// 是否已到达攻击范围
		/// </summary>
		/// <returns><c>true</c>, if attackable target in range was ised, <c>false</c> otherwise.</returns>
		public bool IsAttackableTargetInRange()
		{
			// Needs a non-null AttackableTarget. Attack range is 2 units, compared as a squared
			// distance under 4.
			return (Position - AttackableTarget.Position).sqrMagnitude < 2f * 2f;
		}

		public void ChaseAttackTarget()
		{
			// Aims at the player's position at the time of the call, so it must be repeated as the
			// player moves; the chase state does this every update.
			mPathFollower.StartMove(AttackableTarget.Position);
		}

		public void DoAttackTarget()
		{
			// IsAttacking stays true until the animation raises AnimEvt_AttackDone; the attack
			// state waits for it before the next swing.
			IsAttacking = true;

			mInteractEntity.OnInteract(EInteractType.OnAttack, null, null);

			if (MyAnimator != null)
			{
				MyAnimator.SetTrigger("Attack");
			}
		}


		public bool IsAttacking
		{
			get;
			set;
		}


		/////////////////////////////////////
		// IAnimEventReceiver
		/////////////////////////////////////

		public void AnimEvt_AttackAffect()
		{
			if (AttackableTarget != null)
			{
				// Range is checked again at the hit frame, so a player who stepped beyond 2 units
				// during the swing takes no damage.
				if (IsAttackableTargetInRange())
				{
					AttackableTarget.TakeDamage(mInteractEntity.Damage);
				}
			}
		}

		public void AnimEvt_AttackDone()
		{
			IsAttacking = false;
		}

		public void StartOutput()
		{
			// 必须先进OutPut，不能进Idle否则Idle有自动站位的逻辑，会破坏运送的逻辑
			mAI.GotoState(EAnimalState.Output);
		}

		public void EndOutput()
		{
			// The ownership split mirrors StartBehaviour: the host resumes from Idle, and other
			// clients return to NetworkMove.
			if (!GameFacade.IsOnlineGame() || IsLocalHosted)
			{
				mAI.GotoState(EAnimalState.Idle);
			}
			else
			{
				mAI.GotoState(EAnimalState.NetworkMove);
			}
		}

		/////////////////////////////////////
		// ITipInfoProvider_MonsterBasic / ITipInfoProvider_AnimalBasic
		/////////////////////////////////////
		public bool TipIsValid(ETipType tipType)
		{
			Player p = GameFacade.CurrentLocalPlayer();

			switch (tipType)
			{
				case ETipType.AnimalBasic:
					// The basic tip is shown only for the pickup the local player is targeting.
					return p != null && p.TargetPickup == mPickupEntity;
				case ETipType.AnimalFeedback:
					return true;
				case ETipType.AnimalProduct:
					// Stores the result in the flag that UpdateTipsCoroutine reads. The tip needs
					// a harvest item (-1 means none), manual collection and a visible renderer.
					TipIsAnimalProductShown = 
						(mInteractEntity.HarvestItemID != -1)
						&& mInteractEntity.NeedCollectManually
						&& mInteractEntity.IsRendererVisible();
					return TipIsAnimalProductShown;
				case ETipType.MonsterBasic:
					// Compared against the squared distance, so the config value is in squared
					// units: a value of 25 shows the tip within 5 units.
					float r = GameFacade.GetGameConfig().MonsterTipVisibleDistanceSq;

					TipIsMonsterBasicShown = (p != null && (p.Position - Position).sqrMagnitude < r);
					return TipIsMonsterBasicShown;
				case ETipType.MonsterFeedback:
					return true;
				default:
					return false;
			}
		}
		public Vector3 GetScreenSpacePosition(ETipType tipType)
		{
			// Every tip type gets the same point, projected by the local camera.
			return GameFacade.GetLocalCamera().WorldToScreenPoint(Position);
		}
		public string TipGetName()
		{
			// Logs the debug summary on every name query.
			SolneZa.BSLog.GeneralLog(GetDebugInfo());
			return GetNickName();
		}
		public string TipGetTypeName()
		{
			return mInteractEntity.GetData().name;
		}

		/// <summary>
		/// 返回给客户端显示的Impression
		/// </summary>
		/// <returns>The impression.</returns>
		public float TipGetImpression()
		{
			return Impression;
		}
		/// <summary>
		/// 返回给客户端显示的ImpressionMax
		/// </summary>
		/// <returns>The impression max.</returns>
		public float TipGetImpressionMax()
		{
			// The maximum comes from the game config, not from PropImpressionMax.
			return GameFacade.GetGameConfig().MaxImpression;
		}
		/// <summary>
		/// 返回给客户端显示的好感类型
		/// </summary>
		/// <returns>The impression feedback.</returns>
		public ETipAnimalFeedback TipGetFeedback()
		{
			return mIsLike ? ETipAnimalFeedback.Like : ETipAnimalFeedback.Dislike;
		}

		// 可能为-1
		public uint TipGetProductItemID()
		{
			// A HarvestItemID of -1 converts, unchecked, to 4294967295, so callers have to read
			// that value as no product.
			return (uint)mInteractEntity.HarvestItemID;
		}
		/////////////////////////////////////
		// ITipInfoPorvider_MonsterBasic
		/////////////////////////////////////
		public string TipGetMonsterName()
		{
			return mInteractEntity.GetLocalizedName();
		}
		public int TipGetHealth()
		{
			// Current HP is paired with the stage's defined HP, so the maximum changes with the
			// stage.
			return mInteractEntity.CurrentStage.HP;
		}
		public int TipGetHealthMax()
		{
			return mInteractEntity.CurrentStage.mStageDefData.HP;
		}
		public ETipAnimalFeedback TipGetMonsterFeedback()
		{
			return ETipAnimalFeedback.Like;
		}
        public float GetGrowSpeed()
        {
			return GrowSpeed;
        }

		/////////////////////////////////////
		// IInteractEntityHolder
		/////////////////////////////////////
		public InteractEntity GetHoldingInteractEntity()
		{
			return mInteractEntity;
		}


		public void OnTakeDamage(int damage)
		{
			GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.ENEMY_TakeDamage,
				Position, damage);
		}

		public void AnimEvt_PlayParticleOnBone(AnimationEvent animEvent)
		{
			// Expects exactly two tokens separated by spaces, the resource name and then the bone
			// name, e.g. "Smoke Head". A double space produces an empty middle token, so the count
			// becomes three and the input is rejected.
			string[] parms = animEvent.stringParameter.Split(' ');
			if (parms.Length != 2)
			{
				BSLog.GeneralError("[AnimEvt_PlayParticleOnBone] Invalid parameters: " + animEvent);
				return;
			}
			ResourceID resID = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), parms[0], true);
			if (resID == ResourceID.INVALID)
			{
				BSLog.GeneralError("[AnimEvt_PlayParticleOnBone] Failed to find resource: " + parms[0]);
				return;
			}

			string boneName = parms[1];

			PlayEffectOnBoneWithNames(resID, boneName);
		}

		protected KnockBackInfo mKnockBackInfo = null;

		public KnockBackInfo CurKnockBackInfo
		{
			get
			{
				return mKnockBackInfo;
			}
		}

		public class KnockBackInfo
		{
			public Vector3 dir = Vector3.zero;
			public float speed;
			public float distance;
		}

		public void OnKnockedBack(Vector3 dir, float speed, float distance)
		{
			// One KnockBackInfo is reused across hits, so a new knock-back overwrites the
			// direction, speed and distance of an unfinished one.
			if (mKnockBackInfo == null)
			{
				mKnockBackInfo = new KnockBackInfo();
			}
			mKnockBackInfo.dir = dir;
			mKnockBackInfo.speed = speed;
			mKnockBackInfo.distance = distance;

			// 转到KnockBack状态
			mAI.GotoState(EAnimalState.KnockedBack);
		}

		public void StartKnockBack()
		{
			Animator animator = mInteractEntity.GetAnimator();
			if (animator != null)
			{
				// An animator speed of 0 holds the current pose until StopKnockBack sets it back
				// to 1.
				animator.speed = 0f;
			}
		}

		public void StopKnockBack()
		{
			Animator animator = mInteractEntity.GetAnimator();
			if (animator != null)
			{
				animator.speed = 1.0f;
			}
		}

		public void KnockBackDistance(Vector3 dir, float deltaDistance)
		{
			// Moves straight along dir without pathfinding, so dir must be unit length for
			// deltaDistance to mean distance: dir (1,0,0) with 0.5 moves 0.5 units along x.
			Position = Position + dir * deltaDistance;
		}

		public string GetDebugInfo()
		{
			return string.Format("{0} Nickname: {1}, Impression: {2}, ImpressionMax: {3}, Size: {4}, EntityID: {5}",
				IsMonster ? "[Mon]" : "[Pet]", GetNickName(), Impression, PropImpressionMax, PropSize, mInteractEntity.DataID);
		}

		public void SyncPosition()
		{
			if (GameFacade.IsOnlineGame() && IsLocalHosted)
			{
				message.C2S_RUDP_AI_Move_INFO msg = new message.C2S_RUDP_AI_Move_INFO();
				msg.AI_UniqueID = GlobalUniqueID;
				// Uses the same message type as MoveTo, but with the current position and the sync
				// ID. Idle calls this on entry in online games.
				msg.Target = message.ProtoUtil.PackVector3(Position);
				GameFacade.Send((ushort)message.MatchUDPMessageID.RUDP_AI_SYNC_POSITION, msg, (byte)message.ChannelType.ReliableSequenced);
			}
		}

		// 产物范围化操作
		public bool CanGetMilk()
		{
			return mInteractEntity.HarvestItemID == 7001;
		}

		public bool CanGetWool()
		{
			return mInteractEntity.HarvestItemID == 7004;
		}
	}
}

/*
 * Policies that let a player pick up, carry and drop an animal, raise an animal's impression,
 * capture a monster by feeding it, and redirect to another interaction type. The animal policies
 * resolve their Animal and related components from the parent of the stage owner's transform and
 * cache them on the policy instance, so later calls reuse the first ones found. PickupAnimalPolicy
 * and DropAnimalPolicy mirror each other. Pickup stops the animal, takes it off its grid, puts it
 * in the player's hold group and hides the inventory; drop puts it back on a grid cell, restarts
 * it and restores the inventory. The feeding policies consume one unit of a non-tool item after
 * use.
 */
using System;
using UnityEngine;
using COW;
using SolneZa;
using System.Reflection;

namespace Winter
{
    public class PickupAnimalPolicy : ClientPolicy
    {
        /// <summary>
        /// Euler angles in degrees (x, y and z) for the animal's local rotation while held.
        /// </summary>
        public float[] param0 = new float[3];
        /// <summary>
        /// Scaled by the animal's PropSize to give the hold height: param1 0.5 with PropSize 2
        /// gives a YOffset of 1.
        /// </summary>
        public float param1;

        protected Animal mAnimal;
        PickupEntity mPickupEntity;
        HoldEntity mHoldEntity;

        public PickupAnimalPolicy()
            : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null)
                return EInteractType.None;

            InteractEntity entity = stage.Owner;

            if(this.mAnimal == null)
            {
                // The three lookups use the same parent, and a missing Animal or PickupEntity ends
                // the call with nothing changed.
                Transform parent = entity.CachedTransform.parent;
                if(parent == null)
                    return EInteractType.None;

                this.mAnimal = parent.GetComponent<Animal>();
                if(this.mAnimal == null)
                    return EInteractType.None;
            }

            if(this.mPickupEntity == null)
            {
                Transform parent = entity.CachedTransform.parent;
                if(parent == null)
                    return EInteractType.None;

                this.mPickupEntity = parent.GetComponent<PickupEntity>();
                if(this.mPickupEntity == null)
                    return EInteractType.None;
            }

            if(this.mHoldEntity == null)
            {
                Transform parent = entity.CachedTransform.parent;
                if(parent == null)
                    return EInteractType.None;

                this.mHoldEntity = parent.GetComponent<HoldEntity>();
                if(this.mHoldEntity == null)
                {
                    // The hold group needs a HoldEntity, so one is added to the parent when it has
                    // none.
                    this.mHoldEntity = parent.gameObject.AddComponent<HoldEntity>();
                }
            }

            this.mHoldEntity.YOffset = this.param1 * this.mAnimal.PropSize;

            // Remove this animal from grid
            // Stop behaviour
            this.mAnimal.StopBehaviour();

            // The animal is stopped and taken off its grid before the player is checked, so with a
            // null player it is still removed and rotated but held by no one.
            this.mPickupEntity.OwnerGrid.RemovePickup(this.mPickupEntity);

            Quaternion q = Quaternion.Euler(this.param0[0], this.param0[1], this.param0[2]);
            this.mAnimal.CachedTransform.localRotation = q;

            if(p != null)
            {
                p.GetHoldGroup().Hold(this.mHoldEntity);
                // The inventory is hidden while the animal is held; DropAnimalPolicy shows it
                // again.
                p.GetInventory().SetActive(false);
            }

            return EInteractType.None;
        }
    }

    public class DropAnimalPolicy : ClientPolicy
    {
        protected Animal mAnimal;
        PickupEntity mPickupEntity;

        public DropAnimalPolicy()
            : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null)
                return EInteractType.None;

            InteractEntity entity = stage.Owner;

            if(this.mPickupEntity == null)
            {
                Transform parent = entity.CachedTransform.parent;
                if(parent == null)
                    return EInteractType.None;

                this.mPickupEntity = parent.GetComponent<PickupEntity>();
                if(this.mPickupEntity == null)
                    return EInteractType.None;
            }

            if(this.mAnimal == null)
            {
                Transform parent = entity.CachedTransform.parent;
                if(parent == null)
                    return EInteractType.None;

                this.mAnimal = parent.GetComponent<Animal>();
                if(this.mAnimal == null)
                    return EInteractType.None;
            }

            if(p == null)
            {
                BSLog.GeneralError("[DropAnimalPolicy]player is null!");
                return EInteractType.None;
            }

            // We use p.CurrentMatchGrid first, because if we grab a animal into hands, it's position may be far away
            // from drop pos.
            MatchGrid grid = p.CurrentMatchGrid;
            if(grid == null)
            {
                // Falls back to the grid at the player's focus point when the player has no
                // current grid.
                grid = MatchGridManager.instance.GetMatchGridByPos(p.FocusPos);
            }

            if(grid != null)
            {
                // We use FocusedCell first, but if we get unavailable cell as well
                // as not existing grid, we are going to use just one step forward
                // as the drop pos
                MatchGrid.Cell cell = p.FocusedCell;
                if(cell == null)
                {
                    // Without a focused cell, the cell one CellSize ahead of the player is used.
                    cell = grid.GetCellByPosition(p.Position + p.Forward * grid.CellSize);
                }

                // If no cell is found, the drop point stays one cell ahead: a player at (0,0,0)
                // facing +Z with CellSize 2 drops at (0,0,2). When a cell is found, its centre is
                // used instead.
                Vector3 dropPos = p.Position + p.Forward * grid.CellSize;
                if (cell != null)
                {
                    dropPos = grid.GetCellCenter(cell.x, cell.z);
                }

                // When DropPickup fails, the animal stays in the hold group and its behaviour
                // stays stopped.
                if(grid != null && grid.DropPickup(this.mPickupEntity, dropPos))
                {
                    // Set animal's rotation to the player facing
                    this.mAnimal.Position = dropPos;
                    // The animal ends up facing along the player's right vector.
                    this.mAnimal.Forward = p.Right;
                    // Start behaviour
                    this.mAnimal.StartBehaviour();

                    // Hide
                    p.GetHoldGroup().Clear();
                    p.GetInventory().SetActive(true);
                }
            }

            return EInteractType.None;
        }
    }

    public class AnimalAddImpressionPolicy : ClientPolicy
    {
        public float param0;
        public int param1;

        protected Animal mAnimal;

        public AnimalAddImpressionPolicy()
            : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            // p is read before any null check, and only the locally hosted player applies the
            // impression.
            if(!p.IsLocalHosted)
                return EInteractType.None;

            // param1 holds an EAnimalImpressionMethod value; param0 is the impression amount.
            EAnimalImpressionMethod method = (EAnimalImpressionMethod) this.param1;

            if(method == EAnimalImpressionMethod.Feed)
            {
                // Feeding requires an edible item; other methods accept any item or none.
                if(item == null || !item.CanEat())
                {
                    return EInteractType.None;
                }
            }

            InteractStage stage = owner as InteractStage;
            if (stage == null)
                return EInteractType.None;

            InteractEntity entity = stage.Owner;

            if(mAnimal == null)
            {
                Transform parent = entity.CachedTransform.parent;
                if(parent == null)
                    return EInteractType.None;

                mAnimal = parent.GetComponent<Animal>();
                if(mAnimal == null)
                    return EInteractType.None;
            }

            mAnimal.AddImpression(param0, method, p, item);

            // One unit of the item is consumed for every method, not only Feed; tools are kept and
            // logged as an error.
            if(item != null)
            {
                if(!ItemBase.IsToolID(item.GetDataID()))
                {
                    ItemEntity ie = item as ItemEntity;
                    ie.RemoveFromFront(1);
                }
                else
                {
                    BSLog.GeneralError("[AnimalAddImpressionPolicy]can not feed tool to animal!");
                }
            }

            return EInteractType.None;
        }
    }

    public class MonsterCapturePolicy : ServerPolicy
    {
        public int param0;
        public int param1;
        public int param2;
        public int param3;

        protected Animal mMonster;
        /// <summary>
        /// Counts misses since the last success. It lives on the policy instance, so every player
        /// whose interaction runs this instance shares it.
        /// </summary>
        private int mHitCount = 0;

        public MonsterCapturePolicy()
            : base()
        {
        }

        private Animal GetMonster(IPolicyOwner owner)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null)
                return null;

            InteractEntity entity = stage.Owner;

            if(mMonster == null)
            {
                Transform parent = entity.CachedTransform.parent;
                if(parent == null)
                    return null;

                mMonster = parent.GetComponent<Animal>();
                if(mMonster == null)
                    return null;
            }

            return mMonster;
        }

        private bool IsAdvancedFood(ItemBase item)
        {
            // The configured item IDs that count as advanced food; a null list means none do.
            int[] itemIDs = GameFacade.GetGameConfig().MonsterBallItemIDs;

            if(itemIDs == null)
            {
                return false;
            }

            foreach(int id in itemIDs)
            {
                if(item.GetDataID() == id)
                {
                    return true;
                }
            }
            return false;
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            // An item whose GetCount(0) is zero is not used.
            if (item == null || item.GetCount(0) == 0)
                return EInteractType.None;

            if(GetMonster(owner) == null)
            {
                return EInteractType.None;
            }

            bool isAdvanced = IsAdvancedFood(item);

            // Advanced food is accepted even when the item is not edible.
            if(!item.CanEat() && !isAdvanced)
            {
                // Can't be eaten by this monster
                return EInteractType.None;
            }

            // The int overload excludes 99, so roll is 0 to 98.
            int roll = UnityEngine.Random.Range(0, 99);
            // The chance grows with each miss: ordinary food uses param0 plus param1 per miss, and
            // advanced food uses param2 plus param3. With param0 20 and param1 10 after two
            // misses, hitValue is 40 and rolls 0 to 39 succeed.
            int hitValue = (isAdvanced ? this.param2 + this.param3 * this.mHitCount : this.param0 + this.param1 * this.mHitCount);
            Debug.Log("probability " + roll + ", count " + this.mHitCount + ", hit value " + hitValue);
            if(roll < hitValue)
            {
                Debug.Log("got it");
                // A success adds the configured maximum impression at once and resets the miss
                // count.
                this.mMonster.AddImpression(GameFacade.GetGameConfig().MaxImpression,
                                            EAnimalImpressionMethod.Feed,
                                            p,
                                            item);

                mHitCount = 0;
            }
            else
            {
                ETipType tipType = ETipType.MonsterFeedback;
                // A miss sends a MonsterFeedback tip with the monster as its provider.
                GameFacade.CurrentGameEventDispatcher().DispatchEvent((ushort)EventID.NPC_TALK, 
                    new object[] {
                        tipType,
                        this.mMonster
                    });

                this.mHitCount += 1;
            }

            // One unit is consumed on success and on miss alike, unless the item is a tool.
            if(!ItemBase.IsToolID(item.GetDataID()))
            {
                ItemEntity ie = item as ItemEntity;
                ie.RemoveFromFront(1);
            }

            return EInteractType.None;
        }
    }

    public class UseOtherInteractionPolicy : ClientPolicy
    {
        public string param0;

        protected EInteractType mUseType = EInteractType.None;

        public UseOtherInteractionPolicy()
        {
        }
        
        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            // While mUseType is None, the name is parsed again on each call; once it is set, it is
            // returned directly.
            if(this.mUseType == EInteractType.None)
            {
                // Enum.Parse throws for a name that is not an EInteractType member, and the
                // IsDefined check rejects numeric strings outside the enum, such as "999".
                EInteractType result = (EInteractType) Enum.Parse(typeof(EInteractType), this.param0);
                if(Enum.IsDefined(typeof(EInteractType), result))
                    this.mUseType = result;
            }

            return this.mUseType;
        }
    }
}

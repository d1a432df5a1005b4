/*
 * Defines a placeable building that links its door entities to a House's doors. It registers
 * itself on the grid cells it covers and marks the cells under door triggers. The building can be
 * picked up and moved: OnPickUp shows a translucent copy at the old spot, and OnDropDown
 * re-registers at the new spot and re-enables door triggers after a delay. PickUpRewind puts the
 * building back and, in online games, reports the old position to the server. The old position,
 * rotation and parent are captured at OnCreationDone and updated on each successful drop. Stage
 * changes of the content re-pair the doors.
 */
using COW;
using SolneZa;
using message;
using System;
using System.Collections;
using System.Collections.Generic;
using TsiU;
using UnityEngine;

namespace Winter
{
  public class Building : BoxElement
  {
    protected BuildingData mBuildingData;
    protected DoorEntity[] mDoorList = null;
    public int BuildingDataID = -1;

    protected bool mBeingHeld = false;
    protected Vector3 mOldPos;
    protected EBoxRotType mOldRot;
    protected Transform mOldParentTF = null;
    protected GameObject mFakeGO = null;
    /// <summary>
    /// Static, so all buildings share one shader looked up on the first pickup.
    /// </summary>
    static Shader FakeMeshShader = null;

    public Building()
        : base()
    {

    }

    public override void InitElementType()
    {
      this.mType = EBoxElementType.Building;
    }

    public BuildingData GetData()
    {
      return this.mBuildingData;
    }

    public void SetData(BuildingData data)
    {
      mBuildingData = data;
    }

    public bool IsBeingHeld()
    {
      return mBeingHeld;
    }

    protected override bool BoxElementSceneSpawn()
    {
      // In save-loaded or online games, or without a data ID, the scene placeholder is simply
      // destroyed. Otherwise the farm manager spawns the real building, and the placeholder is
      // destroyed only if that succeeds.
      if (GameFacade.GetGameConfig().LoadMapFromSave || GameFacade.IsOnlineGame() || BuildingDataID == -1)
      {
        Destroy(gameObject);
      }
      else
      {
        InteractEntity b = FarmManager.instance.SpawnBuilding(0, Position, RotType, InteractID, InitStageIndex, BuildingDataID, CachedTransform.parent);
        if (b != null)
        {
          Destroy(gameObject);
        }
      }
      return true;
    }

    protected bool RefreshDoor()
    {
      // Pairs doors by index: building door i and house door i point at each other, with the
      // building side set to enter and the house side not. Building doors past the end of the
      // house's door list stay unlinked.
      this.mDoorList = mContent.GetComponentsInChildren<DoorEntity>();
      if (this.mDoorList == null || this.mDoorList.Length == 0)
        return false;

      House house = FarmManager.instance.GetHouse(this.GlobalUniqueID);
      if (house == null)
        return false;
      
      for (int i = 0; i < this.mDoorList.Length; ++i)
      {
        if (house.DoorList.Length > i)
        {
          DoorEntity houseDoor = house.DoorList[i];
          houseDoor.Target = this.mDoorList[i];
          houseDoor.SetEnter(false);

          this.mDoorList[i].Target = houseDoor;
          this.mDoorList[i].SetEnter(true);
        }
      }

      return true;
    }      

    public override InteractEntity SceneSpawn(MatchGrid grid, ushort eliteItemID = 0)
    {
			if (InteractEntityManager.Instance() == null)
			{
				return null;
			}

      // Only fresh offline maps create the house here. They also enable floor 0 and room 0 under
      // the next free room map ID.
      if (!GameFacade.IsOnlineGame() && !GameFacade.GetGameConfig().LoadMapFromSave)
      {
        House house = FarmManager.instance.CreateHouse(GlobalUniqueID, BuildingDataID);
        if (house != null)
        {
          uint mapId = MatchGridManager.instance.NextRoomMapID;
          house.EnableFloor(0);
          house.EnableRoom(0, 0, mapId, 0, 0);
        }
      }

			var val = InteractEntityManager.Instance().GetData(InteractID);
			if (val == null)
			{
				return null;
			}

			SpawnInteract(InteractID, InitStageIndex, false);
			return Content;

		}

    public override bool CanCollect(Player p, ItemBase itemInHand, bool showTip = false)
    {
      // Only the farm owner with empty hands may collect. An item of type EItem_None counts as
      // empty.
      if (!FarmManager.instance.IsFarmOwner(p))
      {
        if (showTip)
          GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.UI_NOTICE, TSingleton<LocManager>.instance.DoLoc("WTXT_NOT_HOST_BUILDING"));
        return false;
      }
      if (itemInHand != null && itemInHand.GetItemType() != EItemType.EItem_None)
      {
        return false;
      }

      House house = FarmManager.instance.GetHouse(this.GlobalUniqueID);
      // Without a house, collecting is allowed at once, skipping the room and held checks.
      if (house == null)
        return true;

      bool playerInRoom = false;

      // Any player standing in one of the house's maps blocks collection.
      GameFacade.CurrentMatch().IteratePlayerDo(
        (_p) =>
        {
          if (!playerInRoom && _p.CurrentMatchGrid != null && house.ContainMap((uint)_p.CurrentMatchGrid.MapID))
            playerInRoom = true;
        }
      );
      if (playerInRoom && showTip)
        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.UI_NOTICE, TSingleton<LocManager>.instance.DoLoc("WTXT_BUILDING_PERSON_IN"));

      return !mBeingHeld && !playerInRoom;
    }

    public override void PreContentSpawn(InteractEntity interactEntity)
    {
      base.PreContentSpawn(interactEntity);

      Content.AddEventListener(EInteractEventType.EOnChangeStage, OnStageChanged);
    }

    public void OnStageChanged(InteractEntity content, params object[] data)
    {
      this.RefreshDoor();
    }

    public override void OnCreationDone()
    {
      base.OnCreationDone();

      mOldPos = Position;
      mOldRot = mRotType;
      mOldParentTF = CachedTransform.parent;
    }

    public override bool RegisterGrid(MatchGrid ownerGrid = null)
    {
      // An already registered building returns true without moving its cells. Callers that move it
      // must call UnregisterGrid first, as OnDropDown and PickUpRewind do.
      if (mOwnerGrid != null)
        return true;

      MatchGrid grid = ownerGrid;
      if (ownerGrid == null)
        grid = MatchGridManager.instance.GetMatchGridByPos(Position);

      if (grid != null)
      {
        this.SnapToGrid(grid);

        bool bRegOI = false;

        List<MatchGrid.Cell> doorCellList = new List<MatchGrid.Cell>();
        // Relies on RefreshDoor having filled mDoorList, since a foreach over null throws.
        foreach (var dc in mDoorList)
        {
          MatchGrid.Cell doorCell = grid.GetCellByPosition(dc.LeaveTrigger.Position);
          if (doorCell != null)
            doorCellList.Add(doorCell);
        }

        InteractEntityData interactData = Content == null ? null : Content.GetData();
        List<Vector3> cells = grid.GetPossessCellPositions(Position, RotType, interactData);
        for (int i = 0; i < cells.Count; ++i)
        {
          Vector3 cellPos = cells[i];
          MatchGrid.Cell cell = grid.GetCellByPosition(cellPos);
          bool bIsDoorCell = false;
          if (doorCellList.Contains(cell))
            bIsDoorCell = true;
          grid.RegisterBoxElement(this, cell, bIsDoorCell);
          // mOwnerGrid is set only if at least one cell was registered. Otherwise the method
          // returns false and the building stays unregistered.
          mOwnerGrid = grid;
          bRegOI = true;
        }

        if (bRegOI)
        {
          SaveLoadManager.instance.AddBoxElement(mOwnerGrid.MapID, this);
          // Save-loaded and online games also index the building by global unique ID. A duplicate
          // ID is logged and not added.
          if (GameFacade.GetGameConfig().LoadMapFromSave ||
            GameFacade.IsOnlineGame())
          {
            if (MatchGridManager.instance.GetBoxElement(this.GlobalUniqueID) == null)
              MatchGridManager.instance.AddBoxElement(this);
            else
              BSLog.GeneralError("same id: {0}", GlobalUniqueID);
          }

          return true;
        }
      }

      return false;
    }

    public override void UnregisterGrid()
    {
      if (mOwnerGrid == null)
        return;

      SaveLoadManager.instance.RemoveBoxElement(mOwnerGrid.MapID, this);
      if (GameFacade.IsOnlineGame())
      {
        MatchGridManager.instance.RemoveBoxElement(this);
      }

      InteractEntityData interactData = Content == null ? null : Content.GetData();

      Vector3 pos = Position;
      // While the building is held, its cells are still registered at mOldPos, so those cells are
      // the ones released.
      if (mBeingHeld)
        pos = mOldPos;

      List<Vector3> cells = mOwnerGrid.GetPossessCellPositions(pos, RotType, interactData);
      for (int i = 0; i < cells.Count; ++i)
      {
        Vector3 cellPos = cells[i];
        MatchGrid.Cell cell = mOwnerGrid.GetCellByPosition(cellPos);
        mOwnerGrid.UnregisterBoxElement(this, cell);
      }
      mOwnerGrid = null;
    }

    public bool OnPickUp(Player p)
    {
      // The held building is shown unrotated.
      CachedTransform.rotation = Quaternion.identity;

      mBeingHeld = true;
      if (mFakeGO == null)
      {
        // The translucent copy uses the current stage mesh and is created once, then reused on
        // later pickups.
        ResourceID resId = TSingleton<ResourceManager>.instance.GetResourceIDByName(typeof(ResourceIDDef), Content.CurrentStage.mStageDefData.Mesh);
        mFakeGO = TSingleton<ResourceManager>.instance.CreateResInstance<GameObject>(resId, CachedTransform.parent);
        Renderer[] r = mFakeGO.GetComponentsInChildren<Renderer>();
        if (r != null && r.Length > 0)
        {
          if (FakeMeshShader == null)
          {
            FakeMeshShader = Shader.Find("Winter/ToonShade_trans");
          }

          foreach (Renderer renderer in r)
          {
            Material m = renderer.material;
            m.shader = FakeMeshShader;
            // The copy is tinted gray at 20% alpha.
            m.SetColor("_Color", new Color(0.5f, 0.5f, 0.5f, 0.2f));
          }
        }

      }

      mFakeGO.SetActive(true);
      // The copy marks where the building stood before pickup.
      mFakeGO.transform.position = mOldPos;

      return true;
    }

		public bool OnDropDown(Vector3 pos, EBoxRotType rotType)
    {
      // Unregisters while mBeingHeld is still true, so the cells at the old position are freed.
      UnregisterGrid();
      MatchGrid grid = MatchGridManager.instance.GetMatchGridByPos(pos);
      if (grid != null)
			{
        RotType = rotType;
        // Updating the old values makes later pickups and rewinds use the new spot.
        mOldRot = rotType;
				Position = pos;
      	mOldPos = pos;
        RegisterGrid(grid);
        CachedTransform.parent = mOldParentTF;
	      // Door leave triggers come back only after 0.5 seconds, and the coroutine does nothing
	      // if mDoorList is null.
	      StartCoroutine(EnableDoorsCoroutine());
	      mBeingHeld = false;

	      if (mFakeGO != null)
	      {
	        mFakeGO.SetActive(false);
	      }
        return true;
      }
      return false;
    }

    IEnumerator EnableDoorsCoroutine()
    {
      if (this.mDoorList != null)
      {
        yield return new WaitForSeconds(0.5f);
        for (int i = 0; i < this.mDoorList.Length; ++i)
        {
          this.mDoorList[i].LeaveTrigger.Active = true;
        }
      }
    }

    public void PickUpRewind()
    {
      // The grid is saved before UnregisterGrid sets mOwnerGrid to null, so the building
      // re-registers on the same grid.
      MatchGrid grid = this.mOwnerGrid;
      UnregisterGrid();
      RotType = mOldRot;
      Position = mOldPos;
      RegisterGrid(grid);
      CachedTransform.parent = mOldParentTF;
      if (this.mDoorList != null)
      {
        for (int i = 0; i < this.mDoorList.Length; ++i)
        {
          this.mDoorList[i].LeaveTrigger.Active = true;
        }
      }
      mBeingHeld = false;

      if (mFakeGO != null)
      {
        mFakeGO.SetActive(false);
      }

      // In online games the server is told the building is back at its old position.
      if (GameFacade.IsOnlineGame())
      {
        C2S_RUDP_DropBuilding_Req req = new C2S_RUDP_DropBuilding_Req()
        {
          UniqueID = this.GlobalUniqueID,
          Position = mOldPos.PackVector3()
        };
        GameFacade.Send((uint)MatchUDPMessageID.RUDP_DROP_BUILDING, req, (byte)ChannelType.ReliableSequenced);
      }
    }

    public override void OnContentDead(InteractEntity interactEntity, params object[] data)
    {
      // Dies first, then drops the content reference.
      this.Die();
      this.mContent = null;
    }
  }
}

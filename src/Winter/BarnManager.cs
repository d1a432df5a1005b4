/*
 * Runs barn animals as a singleton component, created on first access and kept across scene loads.
 * It keeps an offline inventory of animals (ID, nickname, size, max impression), capped by a
 * cached count of free barn slots. It also spawns animals at the barn grid's center and consumes
 * their inventory entries when it does. Spawned animals go into a list and, in online games, into
 * a map by global unique ID. Egg hatching takes two steps: UseEggSpawn checks slots and opens the
 * naming UI, then SetAnimalNameDone sends the spawn request. Random size and max impression come
 * from weighted buckets in the game config.
 */
using COW;
using SolneZa;
using message;
using TsiU;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Winter
{
  public class BarnManager : MonoBehaviour
  {
    /// <summary>
    /// IsPetID compares against this ID, and SpawnAnimalUnchecked attaches AnimalPet instead of
    /// Animal for it.
    /// </summary>
    public static ushort INTERACT_ID_PET_DOG = 48;
    protected static BarnManager mInstance;

    public static BarnManager instance
    {
      get
      {
        if (mInstance == null)
        {
          GameObject gameObject = new GameObject("BarnManager");
          mInstance = gameObject.AddComponent<BarnManager>();
          // DontDestroyOnLoad keeps the singleton and its inventory alive across scene changes.
          DontDestroyOnLoad(gameObject);
        }
        return mInstance;
      }
    }

    private Vector3 GetAnimalSpawnPosition()
    {
      // Falls back to the world origin when no barn grid exists.
      MatchGrid grid = MatchGridManager.instance.FindMatchGridOfUsage(EMapType.Barn);
      if (grid != null)
      {
        return grid.GetCenter();
      }
      return Vector3.zero;
    }      

    #region CollectAnything

    /// <summary>
    /// -1 means the count has not been fetched yet. AddAnimalToInventory fetches it once and then
    /// only decrements it locally.
    /// </summary>
    public int NumAvailableBarnSlot = -1;

    public void UpdateNumAvailableBarnSlot()
    {
      NumAvailableBarnSlot = FarmManager.instance.GetTotalAvailableBarnSlot();
      BSLog.GeneralLog("UpdateNumAvailableBarnSlot: {0}", NumAvailableBarnSlot);
    }

    List<OfflineAnimalInfo> AnimalInventoryList = new List<OfflineAnimalInfo>();
    /// <summary>
    /// All four inventory arrays are built in list order, so index i refers to the same animal in
    /// each.
    /// </summary>
    public ushort[] AnimalInventoryIDs
    {
      get
      {
        ushort[] _ids = new ushort[AnimalInventoryList.Count];
        for (int i = 0; i < AnimalInventoryList.Count; i++)
          _ids[i] = AnimalInventoryList[i].ID;
        return _ids;
      }
    }
    public string[] AnimalInventoryNames
    {
      get
      {
        string[] _names = new string[AnimalInventoryList.Count];
        for (int i = 0; i < AnimalInventoryList.Count; i++)
          _names[i] = AnimalInventoryList[i].NickName;
        return _names;
      }
    }
    public short[] AnimalInventoryMaxImpressions
    {
      get
      {
        short[] _vals = new short[AnimalInventoryList.Count];
        for (int i = 0; i < AnimalInventoryList.Count; i++)
          _vals[i] = ProtoUtil.PackFloat(AnimalInventoryList[i].ImpressionMax);
        return _vals;
      }
    }
    public short[] AnimalInventorySizes
    {
      get
      {
        short[] _vals = new short[AnimalInventoryList.Count];
        for (int i = 0; i < AnimalInventoryList.Count; i++)
          _vals[i] = ProtoUtil.PackFloat(AnimalInventoryList[i].Size);
        return _vals;
      }
    }

    public bool UseEggSpawn(Player p, ItemEntity egg)
    {
      MatchGrid grid = p.CurrentMatchGrid;
      // Eggs hatch only while the player stands in a barn map.
      if (grid == null || grid.MapType != EMapType.Barn)  // only spawn in Barn
        return false;

      House house = FarmManager.instance.GetHouseByRoomMapID((byte)(grid.MapID));
      if (house == null)
        return false;
      // This is the slot count of this house, not the farm-wide NumAvailableBarnSlot.
      int numAvailable = house.GetAvailableBarnSlot();
      // Is max reached ?
      if (numAvailable <= 0)
      {
        GameFacade.CurrentGameEventDispatcher().DispatchEvent(EventID.UI_NOTICE, TSingleton<LocManager>.instance.DoLoc("WTXT_ANIMAL_MAX"));
        return false;
      }

      ItemData d = egg.GetData();
      // No animal is spawned here. The naming UI is toggled with the egg's spawn ID, and the
      // request is sent later by SetAnimalNameDone.
      GameFacade.DispatchEvent(EventID.TOGGLE_NAMEDPET, d.SpawnID);
      return true;
    }

    public void SendEggSpawnAnimal(Player p, ItemEntity egg, string name)
    {
      // Returns silently when there is no egg in hand or the player is on no grid.
      if (egg == null || egg.GetItemType() != EItemType.EItem_Egg || p.CurrentMatchGrid == null)
        return;

      message.C2S_RUDP_Egg_Spawn_Animal_Req data = new message.C2S_RUDP_Egg_Spawn_Animal_Req()
      {
        Name = name,
        MapID = (byte)(p.CurrentMatchGrid.MapID),
        SpawnPos = p.FocusPos.PackVector3()
      };
      GameFacade.Send((uint)MatchUDPMessageID.RUDP_EGG_SPAWN_ANIMAL, data, (byte)ChannelType.ReliableSequenced);
    }

    public void AddAnimalToInventory(ushort animalInteractID, float maxImpression, float size, string nickName = "")
    {
      // Example: if the fetch returns 2, two adds succeed, leaving 0, and the third shows the
      // limit dialog.
      if (this.NumAvailableBarnSlot < 0)
      {
        this.UpdateNumAvailableBarnSlot();
      }
      if (this.NumAvailableBarnSlot == 0)
      {
        // can't add
        DialogManager.ShowUIDialogInfo(null, TSingleton<LocManager>.instance.DoLoc("WBARN_EXCEED_MAX_ANIMAL"));
        return;
      }
      this.NumAvailableBarnSlot--;

      OfflineAnimalInfo info = new OfflineAnimalInfo(animalInteractID, nickName, maxImpression, size);
      AnimalInventoryList.Add(info);

      // An unnamed animal opens the naming UI for its interact ID.
      if (nickName == string.Empty)
      {
        GameFacade.DispatchEvent(EventID.TOGGLE_NAMEDPET, animalInteractID);
      }
    }

    public bool RemoveAnimalFromInventory(ushort animalInteractID)
    {
      // Removes only the first entry with this ID, so duplicates stay for later spawns.
      for (int i = 0; i < AnimalInventoryList.Count; i++)
      {
        if (AnimalInventoryList[i].ID == animalInteractID)
        {
          AnimalInventoryList.RemoveAt(i);
          return true;
        }
      }
      return false;
    }


    public void ClearAnimalInventory()
    {
      AnimalInventoryList.Clear();
    }

    public void SetAnimalNameDone(Player p, string name)
    {
      SendEggSpawnAnimal(p, p.GetInventory().GetCurrentSelectItem(), name);
      // Sending InvalidID through the same toggle event ends the naming step.
      GameFacade.DispatchEvent(EventID.TOGGLE_NAMEDPET, InteractEntity.InvalidID);
    }

    public void AddAnimal(Animal animal)
    {
      mAnimals.Add(animal);
      if (GameFacade.IsOnlineGame())
        mAnimalsMap.Add(animal.GlobalUniqueID, animal);
    }
    public void RemoveAnimal(Animal animal)
    {
      mAnimals.Remove(animal);
      if (GameFacade.IsOnlineGame() && mAnimalsMap.ContainsKey(animal.GlobalUniqueID))
        mAnimalsMap.Remove(animal.GlobalUniqueID);
    }

    public void ClearAnimalMap()
    {
      mAnimalsMap.Clear();
    }

    public Animal GetAnimal(UInt16 globalUniqueID)
    {
      if (mAnimalsMap.ContainsKey(globalUniqueID))
        return mAnimalsMap[globalUniqueID];
      // Returns null for unknown IDs and in offline games, where the map stays empty.
      return null;
    }

    public bool IsPetID(ushort interactID)
    {
      return interactID == BarnManager.INTERACT_ID_PET_DOG;
    }

    public Animal SpawnAnimalUnchecked(Vector3 vPos, EPickupType pickupType, ushort interactID, float maxImpression, float size, int initStageIndex = -1, UInt16 uniqueID = 0)
    {      
      // 0 means allocate a new animal ID from SaveLoadManager.
      if (uniqueID == 0)
        uniqueID = SaveLoadManager.GetNextGlobalUniqueID(EGlobalUniqueIDType.UniqueIDType_Animal);

      // 创建小动物实体
      Dictionary<ushort, InteractEntityData> datas = InteractEntityManager.Instance().GetData();
      // The indexer throws on an unknown ID. SpawnAnimal checks for this first, while direct
      // callers must ensure it.
      InteractEntityData val = datas[interactID];
      GameObject _obj = new GameObject(val.name);
      _obj.transform.position = vPos;
      bool _isPet = IsPetID(interactID);
      Animal animal = _isPet ? _obj.AddComponent<AnimalPet>() : _obj.AddComponent<Animal>();
      animal.Spawn(pickupType, interactID, initStageIndex);
      animal.PropImpressionMax = maxImpression;
      animal.PropSize = size;
      animal.GlobalUniqueID = uniqueID;
      AddAnimal(animal);
      return animal;
    }

		public Animal SpawnAnimal(Vector3 vPos, EPickupType pickupType, ushort interactID, float maxImpression = 15.0f, float size = 1.0f, int initStageIndex = -1)
		{
			Dictionary<ushort, InteractEntityData> datas = InteractEntityManager.Instance().GetData();
			if (!datas.ContainsKey(interactID))
			{
				return null;
			}

      // Any pickup type other than EMonster must consume a matching inventory entry, or the spawn
      // is refused. Monsters skip the inventory.
      if (pickupType != EPickupType.EMonster)
        if (!RemoveAnimalFromInventory(interactID))
          return null;

      return SpawnAnimalUnchecked(vPos, pickupType, interactID, maxImpression, size, initStageIndex);
		}

		public void SpawnAllInventoryAnimals()
		{
			Vector3 _vPos = this.GetAnimalSpawnPosition();

			// Iterates over a copy because SpawnAnimal removes entries from the list being walked.
			// Entries that fail to spawn are dropped by the clear below.
			foreach (var val in AnimalInventoryList.ToArray())
			{
				SpawnAnimal(_vPos, EPickupType.EAnimal, val.ID, val.ImpressionMax, val.Size);
			}

      ClearAnimalInventory();
		}

		public void SpawnOneAnimalInBarn(EPickupType pickupType, ushort interactID, int initStageIndex = -1, float maxImpression = 15.0f, float size = 1.0f)
		{
			Vector3 _vPos = this.GetAnimalSpawnPosition();

			SpawnAnimal(_vPos, pickupType, interactID, maxImpression, size, initStageIndex);
		}

    /// <summary>
    /// Picks a bucket with weight-proportional odds, then maps it to a value. Example: weights
    /// {1,2,1}, start 1, step 0.5 sum to 4, so the roll is 1..4. A roll of 3 passes accumulated
    /// values 1 and 3 and selects index 1, giving 1.5. With snapping it returns 1.5, otherwise a
    /// random value in [1.25,1.75].
    /// </summary>
    public float RandWithPossibilities(int[] possibilities, float start, float step, bool snapToStep)
    {
      int sumPossibilities = 0;
      foreach (int p in possibilities)
      {
        sumPossibilities += p;
      }

      // The int Range gives 0..sum-1, and 1 is added so the roll falls in 1..sum to match the
      // cumulative sums.
      int randValue = UnityEngine.Random.Range(0, sumPossibilities)+1;
      int accumulated = 0;
      int curPossibilityInd = -1;
      for (int i = 0; i < possibilities.Length; i++)
      {
        accumulated += possibilities[i];
        if (accumulated >= randValue)
        {
          curPossibilityInd = i;
          break;
        }
      }

      // An empty array or all-zero weights leave the index at -1, so the method returns -1.
      if (curPossibilityInd >= 0)
      {
        float val = start + curPossibilityInd * step;
        if (snapToStep)
        {
          return val;
        }
        else
        {
          float leftBound = start;
          float rightBound = start + (possibilities.Length-1) * step;

          // Edge buckets are clipped to the full range: index 0 above gives [1.0,1.25] rather than
          // [0.75,1.25].
          float lb = Mathf.Max(val - step / 2f, leftBound);
          float rb = Mathf.Min(val + step / 2f, rightBound);
          return UnityEngine.Random.Range(lb, rb);
        }
      }

      return -1f;
    }

		public float RandMaxImpressionGen()
		{
			// Start, step, snap flag and weights all come from the game config, and the same
			// parameters with Size names drive RandSizeGen.
			float start = GameFacade.GetGameConfig().RandAnimalMaxImpressionStart;
			float step = GameFacade.GetGameConfig().RandAnimalMaxImpressionStep;
			bool snapToStep = GameFacade.GetGameConfig().RandAnimalMaxImpressionSnap;
			int[] possibilities = GameFacade.GetGameConfig().RandAnimalMaxImpressionPossibilities;
			return RandWithPossibilities(possibilities, start, step, snapToStep);
		}

		public float RandSizeGen()
		{
      float start = GameFacade.GetGameConfig().RandAnimalSizeStart;
      float step = GameFacade.GetGameConfig().RandAnimalSizeStep;
			bool snapToStep = GameFacade.GetGameConfig().RandAnimalSizeSnap;
			int[] possibilities = GameFacade.GetGameConfig().RandAnimalSizePossibilities;
			return RandWithPossibilities(possibilities, start, step, snapToStep);
		}
    #endregion

    /// <summary>
    /// Holds every spawned animal in both offline and online games.
    /// </summary>
    List<Animal> mAnimals = new List<Animal>();

    // online game
    Dictionary<ushort, Animal> mAnimalsMap = new Dictionary<ushort, Animal>();

    private class OfflineAnimalInfo
    {
      public ushort ID;
      public string NickName;
      public float Size;
      public float ImpressionMax;
      /// <summary>
      /// Takes impressionMax before size, the same order AddAnimalToInventory passes them.
      /// </summary>
      public OfflineAnimalInfo(ushort id, string nickName, float impressionMax, float size)
      {
        this.ID = id;
        this.NickName = nickName;
        this.Size = size;
        this.ImpressionMax = impressionMax;
      }
    }
  }
}

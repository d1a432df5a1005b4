/*
 * Defines the binary records for map entities, player state and task data. Each record has a
 * Serialize that writes its fields through a BinaryWriter and an UnSerialize that must read them
 * back in exactly the same order and widths. Composite records such as SL_Map, SL_Field and
 * SL_Player write nested records inline and put a four-byte int count before every array. On
 * reading, each method starts a leftBytes budget at ushort.MaxValue and passes it by reference to
 * the base class read helpers. It subtracts the bytes each nested record consumed, measured as the
 * change in stream position. SL_BoxElement alone writes its own total length first, patching it in
 * after its body, and on reading skips whatever part of that length its fields did not consume.
 */
using System.IO;
using SolneZa;

namespace message
{
  /// <summary>
  /// Fixed ten-byte record of a ushort, byte, uint, sbyte and ushort, with no length prefix, so its
  /// size never varies.
  /// </summary>
  class SL_InteractEntity : UDPClientMessageBase
  {
    public ushort ID;
    public byte StageIndex; // 0:Produce 1:Friendly 2:Ripen 3:Just produced 4:At least one round
    public uint StageLifeTime; // remaining time until next stage
    /// <summary>
    /// Stored as a signed byte, so values range from -128 to 127.
    /// </summary>
    public sbyte IntParam0; // in general, this value represents the floor number
    public ushort EliteItemID;

    public SL_InteractEntity() {}
    
    /// <summary>
    /// Byte offsets follow field order: ID at 0, StageIndex at 2, StageLifeTime at 3, IntParam0 at
    /// 7 and EliteItemID at 8, ten bytes in all.
    /// </summary>
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(ID);
      writer.Write(StageIndex);
      writer.Write(StageLifeTime);
      writer.Write(IntParam0);
      writer.Write(EliteItemID);
    }

    /// <summary>
    /// Reads the ten bytes in the same order Serialize wrote them; a change to the order or width
    /// of any field must be made in both methods at once.
    /// </summary>
    public override void UnSerialize(BinaryReader reader)
    {
      // The record carries no length of its own, so the budget simply starts at its ceiling and is
      // handed to each read helper.
      ushort leftBytes = ushort.MaxValue;

      ID = ReadUInt16(reader, ref leftBytes);
      StageIndex = ReadByte(reader, ref leftBytes);
      StageLifeTime = ReadUInt32(reader, ref leftBytes);
      IntParam0 = ReadSByte(reader, ref leftBytes);
      EliteItemID = ReadUInt16(reader, ref leftBytes);
    }
  }
  
  /// <summary>
  /// Variable-length record: the nickname string and the nested Position and InteractEntityInfo
  /// records are written inline, so its size depends on their contents.
  /// </summary>
  class SL_Animal : UDPClientMessageBase
  {
    public ushort UniqueID;
    public PVector3Int Position;
    
    public short PropMaxImpression; // [Property]
    public short PropSize; // [Property]

    public string NickName;
    public short Impression;
    public uint ImpressionTime_Touch;
    public uint ImpressionTime_Feed;
    public uint TimeToNextOutput;
    public uint TimeToNextEat;
    public uint SetFreeStartTime;
    public byte IsHungry;
    
    public SL_InteractEntity InteractEntityInfo;

    public SL_Animal() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(UniqueID);

      // A null Position is replaced with a default instance and stored back on the field, so
      // serializing can change this object, and the reader always finds position bytes at this
      // point.
      if (Position == null) Position = new PVector3Int();
      Position.Serialize(writer);

      writer.Write(PropMaxImpression);
      writer.Write(PropSize);

      // The string goes through the base helper WriteString and comes back through ReadString, so
      // its on-wire form is whatever those two helpers agree on.
      WriteString(writer, NickName);
      writer.Write(Impression);
      writer.Write(ImpressionTime_Touch);
      writer.Write(ImpressionTime_Feed);
      writer.Write(TimeToNextOutput);
      writer.Write(TimeToNextEat);
      writer.Write(SetFreeStartTime);
      writer.Write(IsHungry);

      // A missing interact entity is filled with a default, which adds ten bytes of default values
      // to the end of the record.
      if (InteractEntityInfo == null) InteractEntityInfo = new SL_InteractEntity();
      InteractEntityInfo.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;
      
      UniqueID = ReadUInt16(reader, ref leftBytes);
      
      long curPos = 0;
      Position = new PVector3Int();
      // Position reads directly from the stream, not through a helper taking leftBytes, so the
      // bytes it consumed are found from the stream position before and after and subtracted by
      // hand.
      curPos = reader.BaseStream.Position;
      Position.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);

      PropMaxImpression = ReadInt16(reader, ref leftBytes);
      PropSize = ReadInt16(reader, ref leftBytes);
      
      NickName = ReadString(reader, ref leftBytes);
      Impression = ReadInt16(reader, ref leftBytes);
      ImpressionTime_Touch = ReadUInt32(reader, ref leftBytes);
      ImpressionTime_Feed = ReadUInt32(reader, ref leftBytes);
      TimeToNextOutput = ReadUInt32(reader, ref leftBytes);
      TimeToNextEat = ReadUInt32(reader, ref leftBytes);
      SetFreeStartTime = ReadUInt32(reader, ref leftBytes);
      IsHungry = ReadByte(reader, ref leftBytes);
      
      // The nested interact entity comes last, mirroring its place at the end of Serialize; its
      // ten bytes are taken off leftBytes the same way as Position's.
      InteractEntityInfo = new SL_InteractEntity();
      curPos = reader.BaseStream.Position;
      InteractEntityInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
    }
  }
  
  /// <summary>
  /// The only record here that carries its own length. The first ushort holds the total byte count,
  /// including those two bytes, so UnSerialize can skip bytes beyond the fields it knows and
  /// enclosing records can step over it as one block.
  /// </summary>
  class SL_BoxElement : UDPClientMessageBase
  {
    public ushort Size;
    public ushort UniqueID;
    public byte RotType; // packed with 3 direction (-1/1) and 1 modifier (90*x)

    public PVector3Int CenterPosition;
    
    public SL_BuffInfo[] BuffList;
    
    public ushort[] TriggerBoxElementIDs; // mostly used by ComponentSwitch

    public SL_BoxElement() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      // Remembers where the size field starts, so it can be overwritten once the length of the
      // whole element is known.
      long sizePos = writer.BaseStream.Position;
      // Placeholder holding whatever Size currently is; it is overwritten below with the real
      // length.
      writer.Write(Size);
      writer.Write(UniqueID);
      writer.Write(RotType);
      
      if (CenterPosition == null) CenterPosition = new PVector3Int();
      CenterPosition.Serialize(writer);
      
      // Counts are written as four-byte ints. BuffList and TriggerBoxElementIDs must be non-null
      // here, unlike CenterPosition, which gets a default instance when null.
      writer.Write(BuffList.Length);
      // Each SL_BuffInfo adds a fixed seven bytes.
      foreach (SL_BuffInfo item in BuffList) item.Serialize(writer);
      
      writer.Write(TriggerBoxElementIDs.Length);
      // Each trigger ID adds two bytes after the count.
      foreach (ushort v in TriggerBoxElementIDs) writer.Write(v);

      // Length from the start of the size field to the current position. Example with two buffs,
      // three trigger IDs and a CenterPosition of P bytes: 2 + 2 + 1 + P + 4 + 14 + 4 + 6 = 33 +
      // P.
      ushort bytesCount = (ushort)(writer.BaseStream.Position - sizePos);
      // Size on this object is updated too, so after Serialize it holds the length that was
      // written.
      Size = bytesCount;
      // Moves back exactly bytesCount to the size field, writes the real length, then moves
      // forward by bytesCount minus the two bytes just written. With bytesCount 40 the writer goes
      // back to sizePos, writes up to sizePos + 2, then moves forward 38 to sizePos + 40, where
      // the next record continues. The writer's stream must support seeking.
      writer.Seek(-bytesCount, SeekOrigin.Current);
      writer.Write(bytesCount);
      writer.Seek(bytesCount - sizeof(ushort), SeekOrigin.Current);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      Size = ReadUInt16(reader, ref leftBytes);
      // Size counts its own two bytes, so what remains of the element after reading it is Size
      // minus two. From here on, leftBytes tracks the bytes of this element not yet read.
      leftBytes = (ushort)(Size - sizeof(ushort));

      UniqueID = ReadUInt16(reader, ref leftBytes);
      RotType = ReadByte(reader, ref leftBytes);
      
      long curPos = 0;
      CenterPosition = new PVector3Int();
      curPos = reader.BaseStream.Position;
      CenterPosition.UnSerialize(reader);
      // The nested position is charged against this element's budget by its position delta,
      // keeping leftBytes in step with the declared Size.
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      
      // Buffs are nested records, so each one's length is taken from the position change, the same
      // way as for CenterPosition.
      int listLen = ReadArrayLength(reader, ref leftBytes);
      BuffList = new SL_BuffInfo[listLen];
      for (int i = 0; i < listLen; i++)
      {
        BuffList[i] = new SL_BuffInfo();
        curPos = reader.BaseStream.Position;
        BuffList[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }

      listLen = ReadArrayLength(reader, ref leftBytes);
      TriggerBoxElementIDs = new ushort[listLen];
      for (int i = 0; i < listLen; i++)
        TriggerBoxElementIDs[i] = ReadUInt16(reader, ref leftBytes);

      // Skips whatever the declared Size covers beyond the fields read above, so the stream ends
      // exactly Size bytes after the element's start. Example: Size 45, so leftBytes is 43 after
      // the size field; if the fields consume 41 bytes, a 2-byte tail is skipped. The skip is only
      // correct if leftBytes has fallen by every byte read, through the helpers and the position
      // deltas.
      reader.BaseStream.Seek(leftBytes, SeekOrigin.Current);
    }

    /// <summary>
    /// Reads the four-byte count written by Serialize and rejects a negative count, or one larger
    /// than the bytes left in the stream, before any array is allocated. Both element kinds read
    /// here take at least two bytes each, so a larger count could never be met. Example: stream
    /// length 100, position 40 after the count; 60 passes and 61 throws InvalidDataException.
    /// </summary>
    private int ReadArrayLength(BinaryReader reader, ref ushort leftBytes)
    {
      int len = ReadInt32(reader, ref leftBytes);
      // Reading BaseStream.Length needs a stream that supports seeking.
      if (len < 0 || len > reader.BaseStream.Length - reader.BaseStream.Position)
        throw new InvalidDataException("Array length out of range: " + len);
      return len;
    }
  }
  
  /// <summary>
  /// Fixed seven-byte record: a two-byte BuffDataID, a one-byte SourceType and a four-byte
  /// LifeTime.
  /// </summary>
  class SL_BuffInfo : UDPClientMessageBase
  {
    public ushort BuffDataID;
    public byte SourceType; // the entity type who cast this buff
    public uint LifeTime;

    public SL_BuffInfo() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(BuffDataID);
      writer.Write(SourceType);
      writer.Write(LifeTime);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      BuffDataID = ReadUInt16(reader, ref leftBytes);
      SourceType = ReadByte(reader, ref leftBytes);
      LifeTime = ReadUInt32(reader, ref leftBytes);
    }
  }
  
  /// <summary>
  /// Wire order is the self-sized box element, the ten-byte interact entity, the pickup ID list,
  /// one Level byte and a four-byte EmptyTime; the reader follows exactly that sequence.
  /// </summary>
  class SL_Field : UDPClientMessageBase
  {
    public SL_BoxElement BoxElementInfo;
    public SL_InteractEntity InteractEntityInfo;

    public ushort[] HoldingPickupID;
    public byte Level;
    public uint EmptyTime;

    public SL_Field() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      if (BoxElementInfo == null) BoxElementInfo = new SL_BoxElement();
      BoxElementInfo.Serialize(writer);
      
      if (InteractEntityInfo == null) InteractEntityInfo = new SL_InteractEntity();
      InteractEntityInfo.Serialize(writer);

      // HoldingPickupID must be non-null; each ID costs two bytes after the four-byte count, so
      // three IDs take 4 + 6 = 10 bytes.
      writer.Write(HoldingPickupID.Length);
      foreach (var item in HoldingPickupID) writer.Write(item);
      
      writer.Write(Level);
      writer.Write(EmptyTime);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;
      
      long curPos = 0;
      BoxElementInfo = new SL_BoxElement();
      curPos = reader.BaseStream.Position;
      BoxElementInfo.UnSerialize(reader);
      // The position delta includes any tail the box element skipped by itself, so leftBytes drops
      // by the element's full declared Size.
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);

      InteractEntityInfo = new SL_InteractEntity();
      curPos = reader.BaseStream.Position;
      InteractEntityInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);

      // An empty pickup list arrives as a zero count and becomes an empty array, not null.
      int listLen = ReadArrayLength(reader, ref leftBytes);
      HoldingPickupID = new ushort[listLen];
      for (int i = 0; i < listLen; i++)
        HoldingPickupID[i] = ReadUInt16(reader, ref leftBytes);

      Level = ReadByte(reader, ref leftBytes);
      EmptyTime = ReadUInt32(reader, ref leftBytes);
    }

    /// <summary>
    /// Same bounds rule as the other records: a count below zero or above the bytes still in the
    /// stream throws before the ushort array is allocated.
    /// </summary>
    private int ReadArrayLength(BinaryReader reader, ref ushort leftBytes)
    {
      int len = ReadInt32(reader, ref leftBytes);
      if (len < 0 || len > reader.BaseStream.Length - reader.BaseStream.Position)
        throw new InvalidDataException("Array length out of range: " + len);
      return len;
    }
  }
  
  /// <summary>
  /// A box element followed by an interact entity and nothing else, so its bytes are the box
  /// element's Size plus ten.
  /// </summary>
  class SL_Furniture : UDPClientMessageBase
  {
    public SL_BoxElement BoxElementInfo;
    public SL_InteractEntity InteractEntityInfo;
    
    public SL_Furniture() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      if (BoxElementInfo == null) BoxElementInfo = new SL_BoxElement();
      BoxElementInfo.Serialize(writer);
      
      if (InteractEntityInfo == null) InteractEntityInfo = new SL_InteractEntity();
      InteractEntityInfo.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;
      
      long curPos = 0;
      BoxElementInfo = new SL_BoxElement();
      curPos = reader.BaseStream.Position;
      BoxElementInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      
      InteractEntityInfo = new SL_InteractEntity();
      curPos = reader.BaseStream.Position;
      InteractEntityInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
    }
  }
  
  /// <summary>
  /// Same wire layout as SL_Furniture, a box element and then an interact entity, so the two cannot
  /// be told apart from their bytes alone; the enclosing array decides which type is read.
  /// </summary>
  class SL_Mineral : UDPClientMessageBase
  {
    public SL_BoxElement BoxElementInfo;
    public SL_InteractEntity InteractEntityInfo;
    
    public SL_Mineral() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      if (BoxElementInfo == null) BoxElementInfo = new SL_BoxElement();
      BoxElementInfo.Serialize(writer);
      
      if (InteractEntityInfo == null) InteractEntityInfo = new SL_InteractEntity();
      InteractEntityInfo.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;
      
      long curPos = 0;
      BoxElementInfo = new SL_BoxElement();
      curPos = reader.BaseStream.Position;
      BoxElementInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      
      InteractEntityInfo = new SL_InteractEntity();
      curPos = reader.BaseStream.Position;
      InteractEntityInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
    }
  }
  
  /// <summary>
  /// Layout: two-byte UniqueID, two-byte ItemDataID, one-byte Count, the nested Position, then two
  /// byte lists, each behind its own four-byte count.
  /// </summary>
  class SL_Pickup : UDPClientMessageBase
  {
    public ushort UniqueID;
    public ushort ItemDataID; // the index of PickupDataArray
    public byte Count;
    public PVector3Int Position;
    
    public byte[] LevelList; // follow the count list
    public byte[] CountList;
    
    public SL_Pickup() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(UniqueID);
      writer.Write(ItemDataID);
      writer.Write(Count);
      
      if (Position == null) Position = new PVector3Int();
      Position.Serialize(writer);
      
      // Both lists must be non-null. Each carries its own count, so the reader sizes each array
      // from its own prefix. Example: LevelList {1, 2} and CountList {5, 3} take 4 + 2 + 4 + 2 =
      // 12 bytes after the position.
      writer.Write(LevelList.Length);
      foreach (byte item in LevelList) writer.Write(item);
      
      writer.Write(CountList.Length);
      foreach (byte item in CountList) writer.Write(item);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;
      
      UniqueID = ReadUInt16(reader, ref leftBytes);
      ItemDataID = ReadUInt16(reader, ref leftBytes);
      Count = ReadByte(reader, ref leftBytes);
      
      long curPos = 0;
      Position = new PVector3Int();
      curPos = reader.BaseStream.Position;
      Position.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);

      // Levels are read before counts, matching the order Serialize wrote them.
      int listLen = ReadArrayLength(reader, ref leftBytes);
      LevelList = new byte[listLen];
      for (int i = 0; i < listLen; i++) LevelList[i] = ReadByte(reader, ref leftBytes);
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      CountList = new byte[listLen];
      for (int i = 0; i < listLen; i++) CountList[i] = ReadByte(reader, ref leftBytes);
    }

    /// <summary>
    /// Rejects a negative count or one beyond the remaining stream bytes; since each entry here is
    /// one byte, any count that passes fits in what is left at that point.
    /// </summary>
    private int ReadArrayLength(BinaryReader reader, ref ushort leftBytes)
    {
      int len = ReadInt32(reader, ref leftBytes);
      if (len < 0 || len > reader.BaseStream.Length - reader.BaseStream.Position)
        throw new InvalidDataException("Array length out of range: " + len);
      return len;
    }
  }
  
  /// <summary>
  /// A one-byte BuildingDataID comes before the box element, so the box element's size field starts
  /// at the second byte of this record.
  /// </summary>
  class SL_Building : UDPClientMessageBase
  {
    public byte BuildingDataID; // the index of BuildingDataArray
    public SL_BoxElement BoxElementInfo;
    public SL_InteractEntity InteractEntityInfo;
    
    public SL_Building() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(BuildingDataID);

      if (BoxElementInfo == null) BoxElementInfo = new SL_BoxElement();
      BoxElementInfo.Serialize(writer);
      
      if (InteractEntityInfo == null) InteractEntityInfo = new SL_InteractEntity();
      InteractEntityInfo.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;
      
      // Must be read before the box element, or the box element would take this byte as part of
      // its size field.
      BuildingDataID = ReadByte(reader, ref leftBytes);
      
      long curPos = 0;
      BoxElementInfo = new SL_BoxElement();
      curPos = reader.BaseStream.Position;
      BoxElementInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      
      InteractEntityInfo = new SL_InteractEntity();
      curPos = reader.BaseStream.Position;
      InteractEntityInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
    }
  }
  
  /// <summary>
  /// Whole-map snapshot: a MatchGrid, then eleven entity arrays, each written as a four-byte count
  /// followed by its items back to back, with no size for the array as a whole.
  /// </summary>
  class SL_Map : UDPClientMessageBase
  {
    public SL_MatchGrid MatchGrid;
    public SL_Animal[] Animals;
    public SL_Field[] Fields;
    public SL_Furniture[] Furnitures;
    public SL_Mineral[] Minerals;
    public SL_Pickup[] Pickups;
    public SL_Building[] Buildings;
    public SL_StorageBox[] StorageBoxes;
    public SL_Shop[] Shops;
    public SL_WildFish[] WildFishes;

    public SL_InteractTrigger[] InteractTriggers;
    public SL_InteractorListInfo[] InteractorInfos;

    public SL_Map() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      // A null grid is replaced with a default instance so the reader always finds grid bytes
      // first.
      if (MatchGrid == null) MatchGrid = new SL_MatchGrid();
      MatchGrid.Serialize(writer);
      
      // Every array must be non-null; an empty one writes only its four-byte zero count. The order
      // of the eleven arrays below is the wire order, and UnSerialize reads them in the same
      // sequence.
      writer.Write(Animals.Length);
      foreach (SL_Animal item in Animals) item.Serialize(writer);
      
      writer.Write(Fields.Length);
      foreach (SL_Field item in Fields) item.Serialize(writer);
      
      writer.Write(Furnitures.Length);
      foreach (SL_Furniture item in Furnitures) item.Serialize(writer);
      
      writer.Write(Minerals.Length);
      foreach (SL_Mineral item in Minerals) item.Serialize(writer);
      
      writer.Write(Pickups.Length);
      foreach (SL_Pickup item in Pickups) item.Serialize(writer);
      
      writer.Write(Buildings.Length);
      foreach (SL_Building item in Buildings) item.Serialize(writer);
      
      writer.Write(StorageBoxes.Length);
      foreach (SL_StorageBox box in StorageBoxes) box.Serialize(writer);
      
      writer.Write(Shops.Length);
      foreach (SL_Shop shop in Shops) shop.Serialize(writer);
      
      writer.Write(WildFishes.Length);
      foreach (SL_WildFish fish in WildFishes) fish.Serialize(writer);
      
      writer.Write(InteractTriggers.Length);
      foreach (SL_InteractTrigger trigger in InteractTriggers) trigger.Serialize(writer);
      
      writer.Write(InteractorInfos.Length);
      foreach (SL_InteractorListInfo info in InteractorInfos) info.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      // Each array below is read in the same steps: a checked count, an allocation of that size,
      // then each element read with its consumed bytes measured from the stream position.
      ushort leftBytes = ushort.MaxValue;

      long curPos = 0;
      MatchGrid = new SL_MatchGrid();
      curPos = reader.BaseStream.Position;
      MatchGrid.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      
      // A zero count gives an empty array rather than null, so code using the map can rely on
      // Length for every list.
      int listLen = ReadArrayLength(reader, ref leftBytes);
      Animals = new SL_Animal[listLen];
      for (int i = 0; i < listLen; i++)
      {
        Animals[i] = new SL_Animal();
        curPos = reader.BaseStream.Position;
        Animals[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      Fields = new SL_Field[listLen];
      for (int i = 0; i < listLen; i++)
      {
        Fields[i] = new SL_Field();
        curPos = reader.BaseStream.Position;
        Fields[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      Furnitures = new SL_Furniture[listLen];
      for (int i = 0; i < listLen; i++)
      {
        Furnitures[i] = new SL_Furniture();
        curPos = reader.BaseStream.Position;
        Furnitures[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      Minerals = new SL_Mineral[listLen];
      for (int i = 0; i < listLen; i++)
      {
        Minerals[i] = new SL_Mineral();
        curPos = reader.BaseStream.Position;
        Minerals[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      Pickups = new SL_Pickup[listLen];
      for (int i = 0; i < listLen; i++)
      {
        Pickups[i] = new SL_Pickup();
        curPos = reader.BaseStream.Position;
        Pickups[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      Buildings = new SL_Building[listLen];
      for (int i = 0; i < listLen; i++)
      {
        Buildings[i] = new SL_Building();
        curPos = reader.BaseStream.Position;
        Buildings[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      StorageBoxes = new SL_StorageBox[listLen];
      for (int i = 0; i < listLen; i++)
      {
        StorageBoxes[i] = new SL_StorageBox();
        curPos = reader.BaseStream.Position;
        StorageBoxes[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      Shops = new SL_Shop[listLen];
      for (int i = 0; i < listLen; i++)
      {
        Shops[i] = new SL_Shop();
        curPos = reader.BaseStream.Position;
        Shops[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }

      listLen = ReadArrayLength(reader, ref leftBytes);
      WildFishes = new SL_WildFish[listLen];
      for (int i = 0; i < listLen; i++)
      {
        WildFishes[i] = new SL_WildFish();
        curPos = reader.BaseStream.Position;
        WildFishes[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      InteractTriggers = new SL_InteractTrigger[listLen];
      for (int i = 0; i < listLen; i++)
      {
        InteractTriggers[i] = new SL_InteractTrigger();
        curPos = reader.BaseStream.Position;
        InteractTriggers[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      InteractorInfos = new SL_InteractorListInfo[listLen];
      for (int i = 0; i < listLen; i++)
      {
        InteractorInfos[i] = new SL_InteractorListInfo();
        curPos = reader.BaseStream.Position;
        InteractorInfos[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
    }

    /// <summary>
    /// Bounds each of the eleven counts against the bytes left after the count itself. With Length
    /// 500 and Position 496 after reading a count, only counts from 0 to 4 pass.
    /// </summary>
    private int ReadArrayLength(BinaryReader reader, ref ushort leftBytes)
    {
      int len = ReadInt32(reader, ref leftBytes);
      if (len < 0 || len > reader.BaseStream.Length - reader.BaseStream.Position)
        throw new InvalidDataException("Array length out of range: " + len);
      return len;
    }
  }
  
  /// <summary>
  /// Player snapshot: a fixed header of UserID (8 bytes) and four ints (16 bytes), then a mix of
  /// scalars, lists and nested records; Serialize and UnSerialize walk the identical sequence.
  /// </summary>
  class SL_Player : UDPClientMessageBase
  {
    public ulong UserID;
    public int Version;
    public int HP;
    public int SP;
    public int Gold;
    public uint[] SkillsExp;
    public byte LastCaveLevel;
    public uint LastEnergyGenTime;
    
    public byte CurrentInventorySlot;
    public SL_InventoryItem[] InventoryItems;
    
    public PVector3Int Position;
    public ushort[] UnlockedItemIDs;

    public ushort[] UnlockedChemReactionIDs;
    
    public SL_GameTasksInfo GameTasksInfo;
    
    public uint ServerTime;
    
    public SL_ActiveChemReaction[] ActiveChemReactionList;
    
    public ushort SeedChargeDefItemID;
    
    public SL_FarmDex[] FarmDex;
    
    public SL_Player() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(UserID);
      writer.Write(Version);
      writer.Write(HP);
      writer.Write(SP);
      writer.Write(Gold);
      
      // SkillsExp costs four bytes for the count plus four per entry; three skills take 4 + 12 =
      // 16 bytes.
      writer.Write(SkillsExp.Length);
      foreach (uint item in SkillsExp) writer.Write(item);
      
      writer.Write(LastCaveLevel);
      writer.Write(LastEnergyGenTime);
      // This single slot byte sits between LastEnergyGenTime and the inventory count, and the
      // reader must take it before reading that count.
      writer.Write(CurrentInventorySlot);
      
      writer.Write(InventoryItems.Length);
      foreach (SL_InventoryItem item in InventoryItems) item.Serialize(writer);

      // A missing Position or GameTasksInfo is replaced with a default instance here; the arrays
      // in this record get no such default and must be non-null.
      if (Position == null) Position = new PVector3Int();
      Position.Serialize(writer);
      
      writer.Write(UnlockedItemIDs.Length);
      foreach (ushort item in UnlockedItemIDs) writer.Write(item);
      
      writer.Write(UnlockedChemReactionIDs.Length);
      foreach (ushort item in UnlockedChemReactionIDs) writer.Write(item);

      if (GameTasksInfo == null) GameTasksInfo = new SL_GameTasksInfo();
      GameTasksInfo.Serialize(writer);
      
      // ServerTime follows the task block, so its offset depends on how many daily tasks were
      // written.
      writer.Write(ServerTime);

      writer.Write(ActiveChemReactionList.Length);
      foreach (SL_ActiveChemReaction item in ActiveChemReactionList) item.Serialize(writer);
      
      writer.Write(SeedChargeDefItemID);
      
      writer.Write(FarmDex.Length);
      // FarmDex goes last; the layout of each element is defined by SL_FarmDex.
      foreach (var item in FarmDex) item.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      UserID = ReadUInt64(reader, ref leftBytes);
      Version = ReadInt32(reader, ref leftBytes);
      HP = ReadInt32(reader, ref leftBytes);
      SP = ReadInt32(reader, ref leftBytes);
      Gold = ReadInt32(reader, ref leftBytes);

      int listLen = ReadArrayLength(reader, ref leftBytes);
      SkillsExp = new uint[listLen];
      for (int i = 0; i < listLen; i++) SkillsExp[i] = ReadUInt32(reader, ref leftBytes);
      
      LastCaveLevel = ReadByte(reader, ref leftBytes);
      LastEnergyGenTime = ReadUInt32(reader, ref leftBytes);
      
      CurrentInventorySlot = ReadByte(reader, ref leftBytes);
      // curPos is declared here because the inventory items are the first nested records read in
      // this method.
      long curPos = 0;
      listLen = ReadArrayLength(reader, ref leftBytes);
      InventoryItems = new SL_InventoryItem[listLen];
      for (int i = 0; i < listLen; i++)
      {
        InventoryItems[i] = new SL_InventoryItem();
        curPos = reader.BaseStream.Position;
        InventoryItems[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      // Read after the inventory, matching the point where Serialize writes Position.
      Position = new PVector3Int();
      curPos = reader.BaseStream.Position;
      Position.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      UnlockedItemIDs = new ushort[listLen];
      for (int i = 0; i < listLen; i++) UnlockedItemIDs[i] = ReadUInt16(reader, ref leftBytes);

      listLen = ReadArrayLength(reader, ref leftBytes);
      UnlockedChemReactionIDs = new ushort[listLen];
      for (int i = 0; i < listLen; i++) UnlockedChemReactionIDs[i] = ReadUInt16(reader, ref leftBytes);

      GameTasksInfo = new SL_GameTasksInfo();
      curPos = reader.BaseStream.Position;
      GameTasksInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      
      // A four-byte value read only after the whole task block has been consumed.
      ServerTime = ReadUInt32(reader, ref leftBytes);
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      ActiveChemReactionList = new SL_ActiveChemReaction[listLen];
      for (int i = 0; i < listLen; i++)
      {
        ActiveChemReactionList[i] = new SL_ActiveChemReaction();
        curPos = reader.BaseStream.Position;
        ActiveChemReactionList[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
      
      SeedChargeDefItemID = ReadUInt16(reader, ref leftBytes);
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      FarmDex = new SL_FarmDex[listLen];
      for (int i = 0; i < listLen; i++)
      {
        FarmDex[i] = new SL_FarmDex();
        curPos = reader.BaseStream.Position;
        FarmDex[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
    }

    /// <summary>
    /// Same rejection of negative or oversized counts, applied to each of the six lists in the
    /// player record.
    /// </summary>
    private int ReadArrayLength(BinaryReader reader, ref ushort leftBytes)
    {
      int len = ReadInt32(reader, ref leftBytes);
      if (len < 0 || len > reader.BaseStream.Length - reader.BaseStream.Position)
        throw new InvalidDataException("Array length out of range: " + len);
      return len;
    }
  }
  
  /// <summary>
  /// Fixed fifteen-byte record: two ushorts, three single bytes and two uints.
  /// </summary>
  class SL_ActiveChemReaction : UDPClientMessageBase
  {
    public ushort WorkStationID;
    public ushort ChemReactionID;
    public byte ProductLevel;
    public byte PendingCount;
    public byte FinishedCount;
    public uint StartTime;
    public uint FinishTime;

    public SL_ActiveChemReaction() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(WorkStationID);
      writer.Write(ChemReactionID);
      writer.Write(ProductLevel);
      writer.Write(PendingCount);
      writer.Write(FinishedCount);
      writer.Write(StartTime);
      writer.Write(FinishTime);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      WorkStationID = ReadUInt16(reader, ref leftBytes);
      ChemReactionID = ReadUInt16(reader, ref leftBytes);
      ProductLevel = ReadByte(reader, ref leftBytes);
      PendingCount = ReadByte(reader, ref leftBytes);
      FinishedCount = ReadByte(reader, ref leftBytes);
      StartTime = ReadUInt32(reader, ref leftBytes);
      FinishTime = ReadUInt32(reader, ref leftBytes);
    }
  }
  
  /// <summary>
  /// The first three fields of SL_ActiveChemReaction on their own, five bytes: WorkStationID,
  /// ChemReactionID and ProductLevel.
  /// </summary>
  class SL_ChemReaction_ID : UDPClientMessageBase
  {
    public ushort WorkStationID;
    public ushort ChemReactionID;
    public byte ProductLevel;
    
    public SL_ChemReaction_ID() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(WorkStationID);
      writer.Write(ChemReactionID);
      writer.Write(ProductLevel);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      WorkStationID = ReadUInt16(reader, ref leftBytes);
      ChemReactionID = ReadUInt16(reader, ref leftBytes);
      ProductLevel = ReadByte(reader, ref leftBytes);
    }
  }
  
  /// <summary>
  /// A two-byte MainTaskID followed directly by the daily task block.
  /// </summary>
  class SL_GameTasksInfo : UDPClientMessageBase
  {
    public ushort MainTaskID;
    public SL_DailyTaskInfo DailyTaskInfo;

    public SL_GameTasksInfo() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(MainTaskID);
      // A null block is replaced with a default instance so that bytes are always written at this
      // point.
      if (DailyTaskInfo == null) DailyTaskInfo = new SL_DailyTaskInfo();
      DailyTaskInfo.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      MainTaskID = ReadUInt16(reader, ref leftBytes);

      long curPos = 0;
      DailyTaskInfo = new SL_DailyTaskInfo();
      curPos = reader.BaseStream.Position;
      DailyTaskInfo.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
    }
  }
  
  /// <summary>
  /// Nine bytes of header, a four-byte count, then thirteen bytes per task; three tasks total 9 + 4
  /// + 39 = 52 bytes.
  /// </summary>
  class SL_DailyTaskInfo : UDPClientMessageBase
  {
    public uint GenerateStartTime;
    public byte ForceRefreshTokenCount;
    public uint ForceRefreshTokenGenTime;
    public SL_SingleDailyTask[] DailyTasks;

    public SL_DailyTaskInfo() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(GenerateStartTime);
      writer.Write(ForceRefreshTokenCount);
      writer.Write(ForceRefreshTokenGenTime);
      
      // DailyTasks must be non-null; an empty array writes a zero count only.
      writer.Write(DailyTasks.Length);
      foreach (SL_SingleDailyTask item in DailyTasks) item.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      GenerateStartTime = ReadUInt32(reader, ref leftBytes);
      ForceRefreshTokenCount = ReadByte(reader, ref leftBytes);
      ForceRefreshTokenGenTime = ReadUInt32(reader, ref leftBytes);
      
      long curPos = 0;
      int listLen = ReadArrayLength(reader, ref leftBytes);
      DailyTasks = new SL_SingleDailyTask[listLen];
      for (int i = 0; i < listLen; i++)
      {
        DailyTasks[i] = new SL_SingleDailyTask();
        curPos = reader.BaseStream.Position;
        DailyTasks[i].UnSerialize(reader);
        leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
      }
    }

    /// <summary>
    /// Checks the task count against the stream before allocating; each task takes thirteen bytes,
    /// so any count that fits the stream needs far less memory than the bytes it claims.
    /// </summary>
    private int ReadArrayLength(BinaryReader reader, ref ushort leftBytes)
    {
      int len = ReadInt32(reader, ref leftBytes);
      if (len < 0 || len > reader.BaseStream.Length - reader.BaseStream.Position)
        throw new InvalidDataException("Array length out of range: " + len);
      return len;
    }
  }
  
  /// <summary>
  /// Fixed thirteen-byte record: the one-byte Idx, two groups of a two-byte ID, a level byte and a
  /// count byte, and two two-byte rewards.
  /// </summary>
  class SL_SingleDailyTask : UDPClientMessageBase
  {
    public byte Idx;

    public ushort P1ID;
    public byte P1Level;
    public byte P1Count;
    
    public ushort P2ID;
    public byte P2Level;
    public byte P2Count;
    
    public ushort RewardGold;
    public ushort RewardExp;
    
    public SL_SingleDailyTask() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(Idx);
      
      writer.Write(P1ID);
      writer.Write(P1Level);
      writer.Write(P1Count);
      
      writer.Write(P2ID);
      writer.Write(P2Level);
      writer.Write(P2Count);
      
      writer.Write(RewardGold);
      writer.Write(RewardExp);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      Idx = ReadByte(reader, ref leftBytes);

      P1ID = ReadUInt16(reader, ref leftBytes);
      P1Level = ReadByte(reader, ref leftBytes);
      P1Count = ReadByte(reader, ref leftBytes);

      P2ID = ReadUInt16(reader, ref leftBytes);
      P2Level = ReadByte(reader, ref leftBytes);
      P2Count = ReadByte(reader, ref leftBytes);

      RewardGold = ReadUInt16(reader, ref leftBytes);
      RewardExp = ReadUInt16(reader, ref leftBytes);
    }
  }
  
  /// <summary>
  /// A four-byte header of ItemDataID, Param1 and Param2, then the two byte lists with their own
  /// counts. An item with two levels and two counts takes 4 + 4 + 2 + 4 + 2 = 16 bytes.
  /// </summary>
  class SL_InventoryItem : UDPClientMessageBase
  {
    public ushort ItemDataID;
    public byte Param1; // use from 0
    public byte Param2; // use from 0
    
    public byte[] LevelList; // follow the count list
    public byte[] CountList;
    
    public SL_InventoryItem() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(ItemDataID);
      writer.Write(Param1);
      writer.Write(Param2);
      
      // Both lists must be non-null; the level list always comes first on the wire.
      writer.Write(LevelList.Length);
      foreach (byte item in LevelList) writer.Write(item);
      
      writer.Write(CountList.Length);
      foreach (byte item in CountList) writer.Write(item);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;
      
      ItemDataID = ReadUInt16(reader, ref leftBytes);
      Param1 = ReadByte(reader, ref leftBytes);
      Param2 = ReadByte(reader, ref leftBytes);

      int listLen = ReadArrayLength(reader, ref leftBytes);
      LevelList = new byte[listLen];
      for (int i = 0; i < listLen; i++) LevelList[i] = ReadByte(reader, ref leftBytes);
      
      listLen = ReadArrayLength(reader, ref leftBytes);
      CountList = new byte[listLen];
      for (int i = 0; i < listLen; i++) CountList[i] = ReadByte(reader, ref leftBytes);
    }

    /// <summary>
    /// Limits each of the two byte-list counts to what remains in the stream, so both arrays are
    /// allocated only after their count passes.
    /// </summary>
    private int ReadArrayLength(BinaryReader reader, ref ushort leftBytes)
    {
      int len = ReadInt32(reader, ref leftBytes);
      if (len < 0 || len > reader.BaseStream.Length - reader.BaseStream.Position)
        throw new InvalidDataException("Array length out of range: " + len);
      return len;
    }
  }

  /// <summary>
  /// Four bytes of UniqueID, FishType and PlayerID, followed by the nested center position.
  /// </summary>
  class SL_WildFish : UDPClientMessageBase
  {
    public ushort UniqueID;
    public byte FishType; 
    public byte PlayerID;
    public PVector3Int CenterPosition;
    
    public SL_WildFish() {}
    
    public override void Serialize(BinaryWriter writer)
    {
      writer.Write(UniqueID);
      writer.Write(FishType);
      writer.Write(PlayerID);

      // A null position is replaced with a default so the reader always finds position bytes after
      // the first four.
      if (CenterPosition == null) CenterPosition = new PVector3Int();
      CenterPosition.Serialize(writer);
    }

    public override void UnSerialize(BinaryReader reader)
    {
      ushort leftBytes = ushort.MaxValue;

      UniqueID = ReadUInt16(reader, ref leftBytes);
      FishType = ReadByte(reader, ref leftBytes);
      PlayerID = ReadByte(reader, ref leftBytes);

      long curPos = 0;
      CenterPosition = new PVector3Int();
      // The position's consumed bytes are found from the stream position before and after the
      // read, the same way as for every other nested record.
      curPos = reader.BaseStream.Position;
      CenterPosition.UnSerialize(reader);
      leftBytes -= (ushort)(reader.BaseStream.Position - curPos);
    }
  }
}

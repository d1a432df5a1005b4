using System.Collections.Generic;

namespace Winter
{
    /// <summary>
    /// One stage of an interact entity (Config/InteractData "stages"). The fields are filled by
    /// name from the stage's JSON keys (missing keys keep these defaults); interactions are keyed
    /// by the interaction's name (an EInteractType name).
    /// </summary>
    public class StageData
    {
        public string name;
        /// <summary>Resource name of the stage's model.</summary>
        public string Mesh;
        /// <summary>Seconds until the next stage; 0 or less stays for ever.</summary>
        public float LengthSeconds;
        /// <summary>Item id given when harvested; 0 for none.</summary>
        public int HarvestID;
        public int HP;
        public int Damage;
        public int Defense;
        public float Speed;
        public float RaiseDifficulty;
        public bool CollectManually;
        public bool IsBlocker;
        public int PickUpHolderCapacity;
        public string RoadSpriteName;
        public Dictionary<string, InteractionData> interactions;
    }
}

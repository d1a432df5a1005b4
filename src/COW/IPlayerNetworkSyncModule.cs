namespace COW
{
    /// <summary>
    /// What a networked player takes from the game server: its join data, its movement states and
    /// the actions the server relays from the other players.
    /// </summary>
    internal interface IPlayerNetworkSyncModule
    {
        void SyncProperties(object properties, bool bKeepLocalTransform);

        void PushPlayerSyncedStateData(object syncedState, uint tickCount);

        void Sync3PCurrentItem(message.S2C_RUDP_3P_Current_Item msg);

        void SyncStartPickup(message.S2C_RUDP_Fire_Pickup_Res msg);

        void SyncPickupEnd(message.S2C_RUDP_Pickup_PickEnd_Res msg);

        void SyncStartDrop(message.S2C_RUDP_Fire_Drop_Res msg);

        void SyncStartCollect(message.S2C_RUDP_Fire_Collect_Res msg);

        void SyncStartUse(message.S2C_RUDP_Fire_Use_Res msg);

        void SyncFishing(message.S2C_RUDP_Fire_Fishing_Res msg);

        void SyncFishSuccess(message.S2C_RUDP_Fishing_Success_Res msg);

        void SyncFishFailed(message.S2C_RUDP_Fishing_Failed_Res msg);

        void SyncTakeDamage(message.S2C_RUDP_TakeDamage_Res msg);

        void SyncPlayerShowDance(message.S2C_RUDP_PlayerShow_Dance msg);

        void SyncPlayerShowFace(message.S2C_RUDP_PlayerShow_Face msg);

        void SyncInventoryCurrentSlot(int slot);
    }
}

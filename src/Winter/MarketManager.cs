/*
 * Singleton front end for player stalls and message boards. It finds shop info on the local
 * player's match grid and sends shop requests (start, end, price, buy, open, collect money) over
 * the reliable-sequenced channel. It mirrors a shop's open state onto its box's stage. It also
 * reads, posts and clears board notices through the messaging UI model, and notice replies come
 * back through OnNoticeReceived as game events.
 */
using SolneZa;
using UnityEngine;
using message;
using COW;
using TsiU;

namespace Winter
{
    /// <summary>
    /// Also acts as the INoticeOwner passed to GetNotices, so notice replies arrive here.
    /// </summary>
    public class MarketManager : TSingleton<MarketManager>, INoticeOwner
    {
        public MarketManager()
        {
        }

        //////////////////////////////////////////////////////////////////////////
        // COMMON
        //////////////////////////////////////////////////////////////////////////
        public ShopInfo GetShopInfoByBox(ushort boxID)
        {
            // With no current grid for the local player, there is no shop to return.
            Player p = GameFacade.CurrentLocalPlayer();
            var grid = p.CurrentMatchGrid;
            return grid != null ? grid.GetShopInfoByBox(boxID) : null;
        }

        /// <summary>
        /// Falls back to the grid at the player's position when no current grid is set, and returns
        /// null if neither exists.
        /// </summary>
        public ShopInfo GetShopInfoByUserID(ulong userID)
        {
            Player p = GameFacade.CurrentLocalPlayer();
            var grid = p.CurrentMatchGrid;
            if(grid == null)
            {
                grid = MatchGridManager.instance.GetMatchGridByPos(p.Position);
            }
            if(grid != null)
            {
                return grid.GetShopInfoByUserID(userID); 
            }

            return null;
        }

        //////////////////////////////////////////////////////////////////////////
        // OPERATION
        //////////////////////////////////////////////////////////////////////////
        public void StartShop(ushort boxUniqueID, string shopName)
        {
            var protocolObj = new C2S_RUDP_Shop_Start
            {
                BoxUniqueID = boxUniqueID,
                ShopName = shopName,
            };
            COW.GameFacade.Send((ushort)MatchUDPMessageID.RUDP_SHOP_START, protocolObj, (int)ChannelType.ReliableSequenced); // rudp
        }

        public void EndShop(ushort boxUniqueID)
        {
            Player p = GameFacade.CurrentLocalPlayer();
            // Only a stall owner sends the end request, and the owner flag is cleared locally
            // before sending.
            if (p.IsStallOwner)
            {
                p.IsStallOwner = false;
                var protocolObj = new C2S_RUDP_Shop_End
                {
                    BoxUniqueID = boxUniqueID,
                };
                COW.GameFacade.Send((ushort)MatchUDPMessageID.RUDP_SHOP_END, protocolObj, (int)ChannelType.ReliableSequenced); // rudp
            }
        }

        /// <summary>
        /// slot is cast to byte and price to ushort, so larger values wrap; for example, a price of
        /// 70000 is sent as 4464.
        /// </summary>
        public void SetPrice(ushort boxUniqueID, int slot, int price)
        {
            var protocolObj = new C2S_RUDP_Shop_SetPrice
            {
                BoxUniqueID = boxUniqueID,
                SlotIndex = (byte)slot,
                Price = (ushort)price,
            };
            COW.GameFacade.Send((ushort)MatchUDPMessageID.RUDP_SHOP_SET_PRICE, protocolObj, (int)ChannelType.ReliableSequenced); // rudp
        }

        public void Buy(ushort boxUniqueID, int slot)
        {
            // Nothing is sent if the box is not furniture or the slot is empty. A full inventory,
            // or gold below the slot's price (such as 40 against 50), shows a localized chat
            // notice and stops.
            FurnitureHolder furniture = MatchGridManager.instance.GetBoxElement(boxUniqueID) as FurnitureHolder;
            if (furniture != null) {
                ItemBase itemBase = furniture.GetBySlot(slot);
                Player p = GameFacade.CurrentLocalPlayer();
                ShopInfo shopInfo = GetShopInfoByBox(boxUniqueID);
                if (itemBase != null) {
                    if (!p.GetInventory().CanFoldItem(itemBase)) {
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.CHAT_MSG_DATA_SHOW_NTF,
                            LocManager.instance.DoLoc("WTXT_INVENTORY_FULL"));
                        return;
                    }
                    if (p.Gold < shopInfo.Prices[slot]) {
                        GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.CHAT_MSG_DATA_SHOW_NTF,
                            LocManager.instance.DoLoc("WTXT_GOLD_NOT_ENOUGH"));
                        return;
                    }
                    var protocolObj = new C2S_RUDP_Shop_Buy
                    {
                        BoxUniqueID = boxUniqueID,
                        SlotIndex = (byte)slot,
                    };
                    COW.GameFacade.Send((ushort)MatchUDPMessageID.RUDP_SHOP_BUY, protocolObj, (int)ChannelType.ReliableSequenced); // rudp
                }
            }
        }

        public void ShopOpen(bool open)
        {
            var player = GameFacade.CurrentLocalPlayer();
            // Only the stall owner's own shop, found by user ID on the current grid, is updated.
            if (player.IsStallOwner)
            {
                var matchGrid = player.CurrentMatchGrid;
                // A stall owner with no shop info on the grid stops here, and no notice is sent.
                var shopInfo = matchGrid.GetShopInfoByUserID(player.UserID);
                if (shopInfo == null)
                {
                    return;
                }
                else
                {
                    shopInfo.IsOpen = open;
                }
                // For a shop that has not expired, opening moves the box from stage 0 to 1 and
                // closing moves it from 1 to 0; other stages are left alone. The open notice is
                // sent even for an expired shop.
                if (!shopInfo.IsShopExpired)
                {
                    FurnitureHolder box = MatchGridManager.instance.GetBoxElement(shopInfo.BoxGlobalUniqueID) as FurnitureHolder;
                    if (open && box.Content.CurrentStage.Index == 0)
                    {
                        box.Content.GotoStage(1, false);
                    }
                    else if (!open && box.Content.CurrentStage.Index == 1)
                    {
                        box.Content.GotoStage(0, false);
                    }
                }
                var protocolObj = new C2S_RUDP_Shop_Open_NTF
                {
                    IsOpen = open,
                };
                COW.GameFacade.Send((ushort)MatchUDPMessageID.RUDP_SHOP_OPEN_NTF, protocolObj, (int)ChannelType.ReliableSequenced); // rudp
            }
        }

        public void SyncShopOpen(ushort boxUniqueID, bool open)
        {
            // Applies a received open state for a box using the same stage switch as ShopOpen,
            // then raises a sync event with the box ID and state. An unknown box changes nothing.
            ShopInfo shopInfo = GetShopInfoByBox(boxUniqueID);
            if (shopInfo == null)
            {
                return;
            }
            else
            {
                shopInfo.IsOpen = open;
            }
            if (!shopInfo.IsShopExpired)
            {
                FurnitureHolder box = MatchGridManager.instance.GetBoxElement(shopInfo.BoxGlobalUniqueID) as FurnitureHolder;
                if (open && box.Content.CurrentStage.Index == 0)
                {
                    box.Content.GotoStage(1, false);
                }
                else if (!open && box.Content.CurrentStage.Index == 1)
                {
                    box.Content.GotoStage(0, false);
                }
            }
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.SHOP_OPEN_SYNC_NTF, shopInfo.BoxGlobalUniqueID, open);
        }

        public void GetMessagesAsync(ulong userID)
        {
            var msgModel = UIModelManager.instance.GetModel<COW.UIModelMessaging>();
            // Passes this manager as the owner, so the reply is handled by OnNoticeReceived.
            msgModel.GetNotices(userID, 0, 0, this);
        }

        public void OnNoticeReceived(ulong ownerID, NoticeRes noticeRes)
        {
            // Raises one event per entry in data, each carrying the owner ID and the whole
            // response; an empty list raises none.
            foreach (var note in noticeRes.data)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.MESSAGE_BOARD_NOTICE_OBTAIN,
                    ownerID, noticeRes);
            }
        }

        public void LeaveMessage(ulong userID, string message)
        {
            var msgModel = UIModelManager.instance.GetModel<COW.UIModelMessaging>();
            // Inside the big market the public board is used, elsewhere the visit board. Posting
            // is followed by a fresh fetch of that user's notices.
            ENoticeType noteType = FarmManager.instance.IsInBigMarket() ? ENoticeType.BoardPublic : ENoticeType.BoardVisit;
            msgModel.SendNotice(noteType, userID, string.Empty, message);
            GetMessagesAsync(userID);
        }

        public void LeaveVisitMessage()
        {
            COW.Player p = GameFacade.CurrentLocalPlayer();
            // Only a visitor outside the big market leaves a message, on the farm owner's board.
            if (!FarmManager.instance.IsInBigMarket() && !FarmManager.instance.IsFarmOwner(p))
            {
                string[] locIDs = new string[]
					{
						"WTXT_TUTORIAL_GUEST_VISIT_1",
						"WTXT_TUTORIAL_GUEST_VISIT_2",
						"WTXT_TUTORIAL_GUEST_VISIT_3"
					};
                float roll = UnityEngine.Random.Range(0f, 1f);
                int behavior = 0;
                // Rolls below 0.6 keep the first text, 0.6 up to 0.9 pick the second, and rolls
                // above 0.9 pick the third; for example, 0.75 selects the second.
                if (roll >= 0.6f && roll < 0.9f)
                {
                    behavior = 1;
                }
                else if (roll > 0.9f)
                {
                    behavior = 2;
                }

                string message = LocManager.instance.DoLoc(locIDs[behavior]);
                LeaveMessage(FarmManager.instance.OwnerUserID, message);
            }
        }

        public void ClearMessages(ulong userID)
        {
            var msgModel = UIModelManager.instance.GetModel<COW.UIModelMessaging>();
            ENoticeType noteType = FarmManager.instance.IsInBigMarket() ? ENoticeType.BoardPublic : ENoticeType.BoardVisit;
            // Clears the board type chosen the same way as in LeaveMessage, passing an empty ID
            // array.
            msgModel.DeleteNotices(userID, noteType, new uint[0]);
        }

        public void CollectMoney(ulong userID)
        {
            // Requests the payout for the whole shop found for userID; CollectMoneySingle sends
            // the same request for one slot.
            ShopInfo info = GetShopInfoByUserID(userID);
            var protocolObj = new C2S_RUDP_Shop_Collect_Money
            {
                BoxUniqueID = info.BoxGlobalUniqueID,
            };
            COW.GameFacade.Send((ushort)MatchUDPMessageID.RUDP_SHOP_COLLECT_MONEY, protocolObj, (int)ChannelType.ReliableSequenced); // rudp
        }

        public void CollectMoneySingle(ulong userID, byte slotIndex)
        {
            ShopInfo info = GetShopInfoByUserID(userID);
            var protocolObj = new C2S_RUDP_Shop_Collect_Money_Single
            {
                BoxUniqueID = info.BoxGlobalUniqueID,
                SlotIndex = slotIndex,
            };
            COW.GameFacade.Send((ushort)MatchUDPMessageID.RUDP_SHOP_COLLECT_MONEY_SINGLE, protocolObj, (int)ChannelType.ReliableSequenced); // rudp
        }
    }
}

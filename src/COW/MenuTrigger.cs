/*
 * A trigger that opens a menu by sending an event chosen from mDestMenu, and that can show a
 * one-time tip. On start, if tipType is set, it creates a tip provider and sends TIP_ACTIVE unless
 * PlayerPrefs records the tip as used. It then wires button activation through the parent box.
 * Activate maps the menu to its event. Storage, TaskBoard and CaveElevator open only for the farm
 * owner; otherwise a floating "not host" text is shown. The first successful opening stores the
 * tip as used and destroys the tip.
 */
namespace COW
{
    using SolneZa;
    
    
    public class MenuTrigger : TriggerBase
    {
        
        public EMenuID mDestMenu;
        
        public EMenuTriggerTipType tipType = EMenuTriggerTipType.None;
        
        private MenuTriggerTipProvider tipProvider;
        
        public MenuTrigger()
        {
        }
        
        private bool HasTip
        {
            get
            {
                return (this.tipType != EMenuTriggerTipType.None);
            }
        }
        
        private string GetTipSaveKey()
        {
            // One flag per tip type: a tipType value of 3 gives "_MenuTriggerTipUsed_3", so
            // triggers with the same type share a single used flag.
            return ("_MenuTriggerTipUsed_" + ((int)this.tipType));
        }
        
        protected override void OnStart()
        {
            base.OnStart();
            if (this.HasTip)
            {
                this.tipProvider = new MenuTriggerTipProvider(this);
                string key = this.GetTipSaveKey();
                // GetInt returns 0 for a missing key, so a tip that was never used is shown.
                if ((UnityEngine.PlayerPrefs.GetInt(key) == 0))
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(((uint)(EventID.TIP_ACTIVE)), new object[] {
                                Winter.ETipType.FurnitureEvent,
                                this.tipProvider});
                }
            }
            this.UpdateBoxTriggerAction();
        }
        
        public override void Activate()
        {
            BSLog.GeneralLog("Show menu " + this.mDestMenu);
            // With these defaults, any mDestMenu not handled below leaves showUi false and ends up
            // in the floating-text branch.
            uint gameEvent = 0;
            bool showUi = false;
            switch (this.mDestMenu)
            {
                case EMenuID.Shop:
                    gameEvent = ((uint)(EventID.ToggleShop));
                    showUi = true;
                    break;
                case EMenuID.Storage:
                    gameEvent = ((uint)(EventID.ToggleStorageBox));
                    // Only the farm owner may open storage; other players get the not-host
                    // message.
                    showUi = Winter.FarmManager.instance.IsFarmOwner(GameFacade.CurrentLocalPlayer());
                    break;
                case EMenuID.Cooker:
                    gameEvent = ((uint)(EventID.ToggleChemicalReaction));
                    showUi = true;
                    break;
                case EMenuID.Forge:
                    gameEvent = ((uint)(EventID.ShowChemicalReaction));
                    showUi = true;
                    break;
                case EMenuID.TaskBoard:
                    gameEvent = ((uint)(EventID.ToggleTaskBoard));
                    showUi = Winter.FarmManager.instance.IsFarmOwner(GameFacade.CurrentLocalPlayer());
                    break;
                case EMenuID.TransferStation:
                    gameEvent = ((uint)(EventID.ToggleTransferStation));
                    showUi = true;
                    break;
                case EMenuID.CaveElevator:
                    gameEvent = ((uint)(EventID.ToggleCaveElevator));
                    showUi = Winter.FarmManager.instance.IsFarmOwner(GameFacade.CurrentLocalPlayer());
                    break;
                case EMenuID.MarketBooth:
                    gameEvent = ((uint)(EventID.ToggleStall));
                    showUi = true;
                    break;
            }
            if (showUi)
            {
                // The payload is the menu ID followed by the trigger's world position.
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(gameEvent, new object[] {
                            this.mDestMenu,
                            this.Position});
                if (this.HasTip)
                {
                    string key = this.GetTipSaveKey();
                    // Setting the flag to 1 stops OnStart from showing this tip again in later
                    // sessions.
                    UnityEngine.PlayerPrefs.SetInt(key, 1);
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(((uint)(EventID.TIP_DESTROY)), new object[] {
                                this.tipProvider});
                }
            }
            else
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(((uint)(EventID.FLOATING_TEXT)), new object[] {
                            LocManager.instance.DoLoc("WTXT_NOT_HOST_FURNITURE")});
            }
        }
        
        protected override void Deactivate()
        {
            BSLog.GeneralLog("Hide menu " + this.mDestMenu);
        }
        
        protected override void OnOnDestroy()
        {
            // tipProvider is null when HasTip was false, and the event carries that null as it is.
            GameFacade.CurrentGameEventDispatcher().DispatchEvent(((uint)(EventID.TIP_DESTROY)), new object[] {
                        this.tipProvider});
            base.OnOnDestroy();
        }
    }
}

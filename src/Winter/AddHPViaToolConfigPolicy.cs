/*
 * ServerPolicy step that changes the stage's HP by param0 times the tool's drop count at the
 * player's charge level. It clamps HP at zero, passes the change to the holder as damage, and
 * signals OnDead when HP reaches zero.
 */
using UnityEngine;

namespace Winter
{
    //add/sub instance HP.
    public class AddHPViaToolConfigPolicy : ServerPolicy
    {
        public int param0;

        public AddHPViaToolConfigPolicy(){
            param0 = 0;
        }

        public override EInteractType execute(IPolicyOwner owner, COW.Player p, ItemBase item){
            InteractStage stage = owner as InteractStage;
            if(stage == null || stage.HP <= 0 || item.GetItemType() != EItemType.EItem_Tool){
                return EInteractType.None;
            }
            ToolEntity tool = item as ToolEntity;
            ToolData data = tool.GetData();
            int chargeLevel = p.GetUseChargeLevel();
            // Example: param0 = -2 and a drop count of 3 give hpAdd = -6. HP 5 clamps to 0,
            // OnTakeDamage receives 6, and the step returns OnDead.
            int dropCount = data.ChargeDropCount[chargeLevel];
            int hpAdd = param0 * dropCount;
            int prevHP = stage.HP;
            stage.HP = Mathf.Max(stage.HP + hpAdd, 0);
            SolneZa.BSLog.GeneralLog("AddHPViaToolConfigPolicy: HP from {0} to {1}", prevHP, stage.HP);
            stage.Owner.EntityHolder.OnTakeDamage(-hpAdd);
            if(stage.HP <= 0){
                return EInteractType.OnDead;
            }
            return EInteractType.None;
        }
    }
}

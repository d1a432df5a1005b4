/*
 * Server-side interaction policies that change game state: a stage's HP, the player's SP, gold and
 * skill experience, the stage an entity is in, and stage death. Amounts and names come from public
 * param fields. The returned EInteractType tells the caller what followed: OnDead when HP reaches
 * zero, Break when SP or gold cannot be paid, and None otherwise. AddPlayerSPPolicy is a client
 * policy that changes SP itself when the game is not online and only checks SP when it is.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using COW;
using SolneZa;

namespace Winter
{
    public class AddHPPolicy : ServerPolicy
    {
        /// <summary>
        /// A fixed HP change, positive to heal and negative to damage; zero selects tool damage
        /// instead.
        /// </summary>
        public int param0;

        public AddHPPolicy()
            : base()
        {
            this.param0 = 0;
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            // An owner that is not an InteractStage, or a stage with no HP left, is left alone.
            if(stage == null || stage.HP <= 0)
                return EInteractType.None;

            int delta = this.param0;
            if(delta == 0)
            {
                // Tool damage less the stage's Defense, floored at zero and negated: tool damage
                // 12 against Defense 5 gives delta -7.
                delta = p.GetToolDamage();
                // Tool damage - element
                delta = Mathf.Max(0, delta - stage.Defense);

                delta = -delta;
            }

            int old = stage.HP;
            // HP is floored at zero: 5 HP taking 7 damage ends at 0, which returns OnDead.
            stage.HP = Mathf.Max(stage.HP + delta, 0);

            BSLog.GeneralLog("AddHPPolicy: HP from {0} to {1}", old, stage.HP);

            // The holder receives the damage as a positive number, e.g. 7 for a delta of -7; the
            // amount is not reduced when HP reaches zero first.
            stage.Owner.EntityHolder.OnTakeDamage(-delta);

            if(stage.HP <= 0)
                return EInteractType.OnDead;

            return EInteractType.None;
        }
    }

    public class AddPlayerSPPolicy : ClientPolicy
    {
        public int param0;

        public AddPlayerSPPolicy()
            : base()
        {
            this.param0 = 0;
        }

        public EInteractType executeAsServer(IPolicyOwner owner, Player p, ItemBase item)
        {
            int delta = param0;
            if(delta == 0)
                return EInteractType.None;

            // Positive param0 grants SP; negative param0 is a cost that must be paid in full, or
            // the interaction returns Break.
            if(delta > 0)
            {
                // Simply add
                p.AddSp(delta);
            }
            else
            {
                bool success = p.ConsumeSp(-delta);
                if(!success)
                {
                    GameFacade.OnNotEnoughSp();

                    return EInteractType.Break;
                }
            }

            return EInteractType.None;
        }

        public EInteractType executeAsClient(IPolicyOwner owner, Player p, ItemBase item)
        {
            int delta = param0;
            // The client path changes nothing; it only checks that a cost can be paid and ignores
            // grants.
            if(delta >= 0)
                return EInteractType.None;

            if(!p.HasEnoughSp(-delta))
            {
                GameFacade.OnNotEnoughSp();

                return EInteractType.Break;
            }

            return EInteractType.None;
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            // Offline, this client applies SP itself; online, it only checks ahead of the server.
            if(!GameFacade.IsOnlineGame())
            {
                return this.executeAsServer(owner, p, item);
            }
            else
            {
                return this.executeAsClient(owner, p, item);
            }
        }
    }

    public class AddPlayerGoldPolicy : ServerPolicy
    {
        public int param0;

        public AddPlayerGoldPolicy()
            : base()
        {
            this.param0 = 0;
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            int delta = this.param0;
            if(delta == 0)
                return EInteractType.None;

            if(delta > 0)
            {
                // Simply add
                p.AddGold(delta);

                // Only gains raise the side info event, with the amount as an unsigned value.
                GameFacade.DispatchEvent(EventID.ADD_SIDE_INFO, ESideInfoType.Money, (uint)delta);
            }
            else
            {
                // A failed payment returns Break without a notice, unlike AddPlayerSPPolicy.
                bool consumeSuccess = p.ConsumeGold(-delta);
                if(!consumeSuccess)
                    return EInteractType.Break;
            }

            return EInteractType.None;
        }
    }

    public class AddPlayerExperiencePolicy : ServerPolicy
    {
        /// <summary>
        /// Up to five skill IDs; Init marks every slot -1, which execute treats as empty.
        /// </summary>
        public int[] param0 = new int[5];
        public int param1;
        protected List<int> skills;

        public AddPlayerExperiencePolicy()
        {
        }

        public override void Init()
        {
            for(int i=0; i<this.param0.Length; ++i)
            {
                this.param0[i] = -1;
            }
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            int delta = param1;
            if(delta == 0)
                return EInteractType.None;

            // The skill list is built once, on the first call: param0 {3, 3, -1, 5, -1} gives [3,
            // 5].
            if(skills == null)
            {
                skills = new List<int>();
                for(int i=0; i<param0.Length; ++i)
                {
                    if(param0[i] != -1 && !skills.Contains(param0[i]))
                        skills.Add(param0[i]);
                }
            }

            // With no skills configured, the skill is chosen from the subtype of the stage's
            // harvest item. Subtypes other than the four farming ones, or a missing item, grant
            // nothing.
            if(skills.Count == 0)
            {
                InteractStage stage = owner as InteractStage;
                if (stage == null)
                    return EInteractType.None;

                int itemID = stage.HarvestItemID;
                ItemData d = ItemManager.instance.GetItemData((uint)itemID);
                if(d != null)
                {
                    EPlayerSkillType type;
                    switch(d.SubType)
                    {
                    case EItemSubType.Farming_Veggies:
                        type = EPlayerSkillType.Veggies;
                        break;
                    case EItemSubType.Farming_Fruit:
                        type = EPlayerSkillType.Fruit;
                        break;
                    case EItemSubType.Farming_Tree:
                        type = EPlayerSkillType.Tree;
                        break;
                    case EItemSubType.Farming_Flower:
                        type = EPlayerSkillType.Flower;
                        break;
                    default:
                        return EInteractType.None;
                    }

                    // The skill type enum is cast to int, the same ID form that configured skills
                    // use.
                    p.SkillSet.AddSkillExp((int) type, delta);
                }
            }
            else
            {
                // Every configured skill gets the full delta.
                for(int i=0; i<skills.Count; ++i)
                {
                    p.SkillSet.AddSkillExp(skills[i], delta);
                }
            }

            return EInteractType.None;
        }
    }

    public class GotoStagePolicy : ServerPolicy
    {
        public string param0;

        public GotoStagePolicy()
            : base()
        {
            this.param0 = string.Empty;
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null)
                return EInteractType.None;

            // The stage is looked up by its name in the owner's data.
            int stageIndex = stage.Owner.GetData().GetStageIndex(this.param0);

            // A negative index means the lookup failed; index 0 is the first stage.
            if(stageIndex >= 0)
            {
                stage.Owner.GotoStage(stageIndex, true);
            }
            else
            {
                BSLog.GeneralError("[GotoStagePolicy]don't get a stage name: {0}", this.param0);
            }

            return EInteractType.None;
        }
    }

    public class DiePolicy : ServerPolicy
    {
        public DiePolicy()
            : base()
        {
        }

        public override EInteractType execute(IPolicyOwner owner, Player p, ItemBase item)
        {
            InteractStage stage = owner as InteractStage;
            if (stage == null)
                return EInteractType.None;

            // Unlike AddHPPolicy, this returns None, not OnDead, after the stage dies.
            stage.Die();

            return EInteractType.None;
        }
    }
}

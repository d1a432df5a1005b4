/*
 * Describes the HUD tips: ETipType lists the tip kinds, two small enums give values that some tips
 * show, and each tip kind has an interface listing the getters its tip source implements. Every
 * provider interface extends ITipInfoProvider_Common, so any provider can be asked whether a tip
 * type is still valid and where on screen to draw it. The kind-specific getters then supply the
 * tip's content.
 */
using UnityEngine;

namespace Winter
{
    /// <summary>Kinds of HUD tips (the order of UIHudTipManagerController's cases).</summary>
    public enum ETipType
    {
        /// <summary>
        /// Later members take consecutive values from 0, so inserting or reordering a member shifts
        /// the value of every member after it.
        /// </summary>
        CropBasic = 0,
        CropStatus,
        AnimalBasic,
        AnimalFeedback,
        AnimalProduct,
        MonsterBasic,
        MonsterFeedback,
        FurnitureBasic,
        UseTip,
        Pickup,
        Fishing,
        NoMoney,
        ChangeMoney,
        ChangeSP,
        ChangeEXP,
        HPLose,
        GSTalk,
        ActiveChemReaction,
        FurnitureEvent,
        AnimalHungry,
    }

    /// <summary>What a crop asks for.</summary>
    public enum ETipCropStatus
    {
        None = 0,
        WaterPlease,
    }

    /// <summary>How an animal took what it was given.</summary>
    public enum ETipAnimalFeedback
    {
        /// <summary>
        /// Also the return type of the monster feedback getter, so a change here affects both tip
        /// kinds.
        /// </summary>
        Like = 0,
        Dislike,
    }

    /// <summary>Every tip provider: whether its tip still shows, and where.</summary>
    public interface ITipInfoProvider_Common
    {
        /// <summary>
        /// Takes the tip type because one object may implement several provider interfaces and must
        /// answer for each kind separately.
        /// </summary>
        bool TipIsValid(ETipType tipType);
        Vector3 GetScreenSpacePosition(ETipType tipType);
    }

    public interface ITipInfoProvider_CropBasic : ITipInfoProvider_Common
    {
        string TipGetName();
        int TipGetLevel();
    }

    public interface ITipInfoProvider_CropStatus : ITipInfoProvider_Common
    {
        ETipCropStatus TipGetStatus();
    }

    public interface ITipInfoProvider_UseTip : ITipInfoProvider_Common
    {
        EToolType TipGetToolDataID();
    }

    public interface ITipInfoProvider_FurnitureBasic : ITipInfoProvider_Common
    {
        string TipGetName();
    }

    public interface ITipInfoProvider_Pickup : ITipInfoProvider_Common
    {
        uint TipGetItemDataID();
        uint TipGetItemCount();
    }

    public interface ITipInfoProvider_AnimalBasic : ITipInfoProvider_Common
    {
        string TipGetName();
        float TipGetImpression();
        float TipGetImpressionMax();
    }

    public interface ITipInfoProvider_AnimalFeedback : ITipInfoProvider_Common
    {
        ETipAnimalFeedback TipGetFeedback();
    }

    public interface ITipInfoProvider_AnimalProduct : ITipInfoProvider_Common
    {
        uint TipGetProductItemID();
    }

    public interface ITipInfoPorvider_MonsterBasic : ITipInfoProvider_Common
    {
        string TipGetMonsterName();
        int TipGetHealth();
        int TipGetHealthMax();
    }

    public interface ITipInfoPorvider_MonsterFeedback : ITipInfoProvider_Common
    {
        ETipAnimalFeedback TipGetMonsterFeedback();
    }

    public interface ITipInfoProvider_GSTalk : ITipInfoProvider_Common
    {
        string TipGetContent();
    }

    /// <summary>
    /// Adds nothing to the common pair, so a tip of this kind needs only its validity and its
    /// position.
    /// </summary>
    public interface ITipInfoProvider_ChemReaction : ITipInfoProvider_Common
    {
    }

    public interface ITipInfoProvider_Fishing : ITipInfoProvider_Common
    {
    }
}

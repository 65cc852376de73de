/*
 * A building that puts horses in its horse action slots back into their default idle set. It
 * accepts only CSerializedStationary data for saving and loading. Its bonus text reports the
 * breeding cost factor for a prestige level.
 */
using System;
using UnityEngine;
using HarborMaster;

////////////////////
// CEntityBreedhouse //
////////////////////

public class CEntityBreedhouse : CEntityBuilding
{
    protected override void OnBuildingRadialMenu(CBuildingHUDMainParam _params)
    {
        base.OnBuildingRadialMenu(_params);
    }

    public override void StartActionAnimation()
    {
        // Horses that are missing or have a negative WishLinkUID are left unchanged.
        m_SlotManager.ForeachSlot((CSlotBase slot) =>
        {

            if (slot is CSlotActionHorse)
            {
                CEntityCharacter Horse = (slot as CSlotActionHorse).Entity as CEntityCharacter;
                if (Horse == null || Horse.WishLinkUID < 0)
                    return; // nothing todo

                Horse.PlayDefaultIdleSet();
            }
        });
    }

    #region Serialization

    protected override void OnSerializeEntityInto(ref CSerializedEntity _data)
    {
        // A null _data also fails the is test, so both null and the wrong type throw here before
        // the base serializer runs.
        if (_data is CSerializedStationary == false)
        {
            throw new GameConfigException("CEntityBreedhouse OnSerialize => Object is not of Type CSerializedStationary or NULL !");
        }

        base.OnSerializeEntityInto(ref _data);
    }

    public override void OnDeSerialize(CSerializedEntity _data)
    {
        // The type is checked before the base restores uid, level, XP, link and slots, so a wrong
        // record changes nothing.
        if (_data is CSerializedStationary == false)
        {
            throw new GameConfigException("CEntityBreedhouse OnDeSerialize => Object is not of Type CSerializedStationary or NULL !");
        }

        base.OnDeSerialize(_data);
    }

    #endregion
    /// <summary>
    /// Negative levels are clamped to 0. Levels above MaxSubLevel return an empty string. Otherwise
    /// the localized text 21017 is filled with the level's breeding cost factor as a percentage.
    /// Example: _Level -3 becomes 0 and shows the level 0 factor.
    /// </summary>
    public override string GetBuildingBonusTextForLevel(int _Level)
    {
        string _retStr = string.Empty;
        if (_Level < 0)
            _Level = 0;

        //valid prestige level
        if (_Level <= CStaticDataManager.Instance.GetInt("MaxSubLevel"))
        {
            CLevelTableBuilding _table = CStaticDataManager.Instance.GetBuildingLevelTable();
            float _costFactor = _table.GetBreedingCostFactor(_Level);
            _retStr = string.Format(CDralaviaLocaManager.GetInstance().Get(21017), GetPercentageStringFromFactor(_costFactor));
        }
        return _retStr;
    }
}

/*
 * Base training building that adds a training button to the radial menu, plays the default idle
 * set on linked horses in its slots, and reports two trainable values whose attributes come from
 * subclasses. Starting production scales the action's base time by the horse's level factor and
 * this building's level factor from the static level tables. The bonus text shows the building
 * factor as a percentage and the skill gain for a level.
 */
using System.Reflection;

using UnityEngine;


/// <summary>
/// Base class for training center
/// </summary>
[Obfuscation(Exclude = true)]
public class CEntityTraining : CEntityBuilding
{
    protected override void OnBuildingRadialMenu( CBuildingHUDMainParam _params )
    {
        base.OnBuildingRadialMenu( _params );

        _params.AddButton(EBuildingRadialButton.TRAINING);
    }

    override public void StartActionAnimation()
    {
        m_SlotManager.ForeachSlot(delegate (CSlotBase slot)
            {
                if (slot is CSlotActionHorse)
                {
                    CEntityCharacter horse = (slot as CSlotActionHorse).Entity as CEntityCharacter;
                    if (horse == null || horse.WishLinkUID < 0)
                        return;

                    horse.PlayDefaultIdleSet();
                }
            }
        );
    }

    /// <summary>
    /// Subclasses map indices 0 and 1 to concrete attributes; this base returns NONE for every
    /// index.
    /// </summary>
    virtual public int GetNumTrainableValues()                  { return 2; }
    virtual public CRTypes.EHorseProperty  GetTrainableAttrib(int _idx)    { return CRTypes.EHorseProperty.NONE; }

    protected override void StartActionProducer(ref CBuildingActionProducer _actProducer, ref CWishLink _link)
    {
        // Only a link that targets this building and has a nonzero horse id is accepted. Any other
        // link throws, and so does a horse id that does not resolve to a horse.
        if (_link.BuildingId == uid && _link.HorseId != 0)
        {
            CEntityHorse horse = CEntityManager.Instance.GetEntityByUID(_link.HorseId) as CEntityHorse;
            if (horse != null)
            {
                float curHorseLevelTrainingFactor = CStaticDataManager.Instance.GetHorseLevelTable().GetTrainingTimeFactor(horse.Level);
                float curBuildingLevelTrainingFactor = CStaticDataManager.Instance.GetBuildingLevelTable().GetTrainingTimeFactor(this.Level);

                int baseTime = _actProducer.DescriptionTimeSpan.SecondsTotal;
                // Each factor adds its own delta against the unscaled base, so the two deltas are
                // summed rather than multiplied; a factor above 1 rounds up and any other factor
                // rounds down. Example: base 100, horse 1.2, building 0.9 gives 100 + 20 - 10 =
                // 110.
                int newTime = baseTime;

                // Apply the horse level trainingftimefactor
                if(curHorseLevelTrainingFactor > 1.0f)
                    newTime += Mathf.CeilToInt((float)baseTime * curHorseLevelTrainingFactor) - baseTime;
                else
                    newTime += Mathf.FloorToInt((float)baseTime * curHorseLevelTrainingFactor) - baseTime;

                // Apply the building level trainingftimefactor
                if (curBuildingLevelTrainingFactor > 1.0f)
                    newTime += Mathf.CeilToInt((float)baseTime * curBuildingLevelTrainingFactor) - baseTime;
                else
                    newTime += Mathf.FloorToInt((float)baseTime * curBuildingLevelTrainingFactor) - baseTime;

                // Two small factors can push the sum below zero, for example base 100 with 0.3 and
                // 0.4 gives 100 - 70 - 60 = -30, which is clamped to 0.
                if (newTime < 0)
                    newTime = 0;

                _actProducer.StartActionProducer(_link.uid, new STimeSpan(newTime));
            }
            else
            {
                throw new GameConfigException("Cant StartActionProducer for Training failed (Cant fetch horse).");
            }
        }
        else
        {
            throw new GameConfigException("Cant StartActionProducer for Training failed.");
        }
    }

    public override string GetBuildingBonusTextForLevel(int _Level)
    {
        string description = string.Empty;

        if (_Level < 0)
            _Level = 0;

        // A level above the MaxSubLevel setting gives an empty string.
        if (_Level <= CStaticDataManager.Instance.GetInt("MaxSubLevel"))
        {
            CLevelTableBuilding table = CStaticDataManager.Instance.GetBuildingLevelTable();

            float reductionFactor = table.GetTrainingTimeFactor(_Level);
            description = string.Format(CDralaviaLocaManager.GetInstance().Get(21015), GetPercentageStringFromFactor(reductionFactor));

            int skillGain = table.GetTrainingSkillGain(_Level);
            description += "\n" + string.Format(CDralaviaLocaManager.GetInstance().Get(21016), skillGain);
        }

        return description;
    }
}

/*
 * Builds a localized bonus text from the level table's exhibition time factor, and clears
 * exhibition slots whose horse's exhibition producer has lost its link.
 */
using UnityEngine;

public class CEntityLoadingPoint : CEntityBuilding
{
	public override string GetBuildingBonusTextForLevel(int _Level)
	{
		string empty = string.Empty;
		// Negative levels are clamped to 0. Levels above MaxSubLevel leave the text empty.
		if (_Level < 0)
		{
			_Level = 0;
		}
		if (_Level <= CStaticDataManager.Instance.GetInt("MaxSubLevel"))
		{
		    var table = CStaticDataManager.Instance.GetBuildingLevelTable();
		    float exhibitionTimeFactor = table.GetExhibitionTimeFactor(_Level);
			empty = string.Format(CDralaviaLocaManager.GetInstance().Get(21018), GetPercentageStringFromFactor(exhibitionTimeFactor));
		}
		return empty;
	}

	public void ValidateExhibitionSlots()
	{
		var aSlots = GetSlots(CRTypes.ESlotType.EXHIBITION);

		foreach (var slot in aSlots)
		{
			// The cast expects every EXHIBITION slot to be a CSlotExhibition. Slots holding no
			// horse are skipped.
			var slotExhibition = (CSlotExhibition)slot;
			var entityHorse = slotExhibition.Entity as CEntityHorse;
			if (entityHorse != null)
			{
			    var producer = entityHorse.GetProducer<CExhibitionProducer>();
                if (producer.ExhibitionLink == null)
                {
                    CDralaviaDebug.LogWarning("Horse in slot of LoadingPoint lost ExhibitionLink. Clearing slot.");
                    // Emptying the slot, marking the building dirty and resetting the producer
                    // together detach the horse from this building.
                    slotExhibition.Entity = null;
                    dirty = true;
                    producer.EnterDefaultState();
                }
            }
		}
	}
}

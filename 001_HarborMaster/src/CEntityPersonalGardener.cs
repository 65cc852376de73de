/*
 * Drives a gardener personal that waters decorations. It picks a random decoration that has a
 * claimable watering producer and is not already targeted by any gardener. On arrival it claims
 * the watering and plays its animation without clearing its destination. Offline resources are
 * counted once per entity carrying a watering producer.
 */
using System.Collections.Generic;
using HarborMaster;
using UnityEngine;

/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a building entity, which is a part of the working field.
/// </summary>
public class CEntityPersonalGardener : CEntityPersonal
{
   public override bool DebugLogicImplemented { get { return true; } }

   #region HELPER FUNCTIONS

   /// <summary>
   /// Tries to find a fitting decoration which we can use as target for our personal
   /// It seeks decorations that need watering
   /// </summary>
   /// <returns>The found destination decoration or null</returns>
   protected override CEntityGridObject FetchRandomDestinationEntity()
   {
      List<CEntityDecoration>decorations = CEntityManager.Instance.GetAllEntitiesOfType<CEntityDecoration>();
      List<CEntityDecoration> matchingDecorations = new List<CEntityDecoration>();
      CEntityDecoration decoration = null;

      // Destinations of all gardeners, this one included, are excluded so a gardener does not pick
      // a decoration another gardener already targets.
      List<CEntityPersonalGardener> allGardeners = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalGardener>();
      List<CEntityGridObject> usedGardenEntities = new List<CEntityGridObject>();
      for (int n = 0; n < allGardeners.Count; n++)
      {
         if (allGardeners[n].DestinationEntity != null)
         {
            usedGardenEntities.Add(allGardeners[n].DestinationEntity);
         }
      }


      for (int ii = 0; ii < decorations.Count; ii++)
      {
         decoration = decorations[ii];
         if (decoration.Visual != null)
         {
            if (decoration.GridPosition != SGridPos.Invalid)
            {
               CWateringProducer wateringProducer = decoration.GetProducerOrNull<CWateringProducer>();
               if (wateringProducer != null && wateringProducer.IsClaimable() && (!usedGardenEntities.Contains(decoration)))
               {
                  matchingDecorations.Add(decoration);
               }
            }
         }
      }
      // The loop variable is reused as the result, so it must be reset here. Otherwise the last
      // decoration scanned would be returned even when none matched.
      decoration = null;
      if (matchingDecorations.Count > 0)
      {
         if (matchingDecorations.Count == 1)
         {
            decoration = matchingDecorations[0];
         }
         else
         {
            // Integer Random.Range excludes the upper bound, so the index falls between 0 and
            // Count-1.
            decoration = matchingDecorations[Random.Range(0, matchingDecorations.Count)];
         }
      }
      return decoration;
   }

   private void PlayPersonalActionAnimation()
   {
      CAnimSetDefinition animSetDef = new CAnimSetDefinition()
      {
         m_sAnimList = { "work_2" },
         m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE,
      };
      VisualCharacter.PlayAnimationSet(animSetDef);
   }

   protected override void NotifyPosReached(bool _bPosReachedValid)
   {
      if (DestinationEntity == null)
      {
         return;
      }

      if (_bPosReachedValid)
      {
         // The producer is checked again on arrival because its claimable state may differ from
         // the time of selection. Claiming comes before the animation. The destination is not
         // cleared, so the decoration stays excluded from other gardeners' picks while it remains
         // set.
         CWateringProducer wateringProducer = DestinationEntity.GetProducerOrNull<CWateringProducer>();
         if (wateringProducer != null && wateringProducer.IsClaimable())
         {
            wateringProducer.TryClaim();
            PlayPersonalActionAnimation();
         }
      }
   }

   protected override CResourceTable CalculateOfflineProgress(int _time, COfflineCalculationPersonalDesc _desc)
   {
      CResourceTable resultTable = new CResourceTable();
      int countWaterings = 0;
      // Counts entities of any type that carry a watering producer and adds the per-time amount
      // once for each. With none, the empty table is returned.
      CEntityManager.Instance.ForEachEntityOfType<CEntity>((CEntity _entity) => { if (_entity.GetProducerOrNull<CWateringProducer>() != null) ++countWaterings; });
      for (int i = 0; i < countWaterings; ++i)
      {
         resultTable += _desc.GetResourcesForTime(_time);
      }
      CDralaviaDebug.Log("Process Offline Gardener (numWatering: " + countWaterings + "): " + resultTable);
      return resultTable;
   }
   #endregion
}

/*
 * Drives a cleaner personal that picks a dirty lodge or a piece of trash to walk to, does the work
 * there, and estimates resources earned while offline. FetchRandomDestinationEntity gathers
 * candidates from every lodge and trash, skips entities that any cleaner already has as its
 * destination, and prefers lodges over trash. NotifyPosReached checks again that the target's
 * producer can still be claimed. Only then does it play the work animation, clear the destination
 * and claim the producer. CalculateOfflineProgress scales one time-based resource amount by the
 * lodge count plus one.
 */
using System.Collections.Generic;
using HarborMaster;
using UnityEngine;

/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a building entity, which is a part of the working field.
/// </summary>
public class CEntityPersonalCleaner : CEntityPersonal
{
   public override bool DebugLogicImplemented { get { return true; } }

   #region HELPER FUNCTIONS

   /// <summary>
   /// Tries to find a fitting lodge or trash which we can use as target for our personal
   /// It seeks dirty lodges first, then trash to collect
   /// </summary>
   /// <returns>The found destination entity or null</returns>
   protected override CEntityGridObject FetchRandomDestinationEntity()
   {
      List<CEntityLodge> lodges = CEntityManager.Instance.GetAllEntitiesOfType<CEntityLodge>();
      List<CEntityTrash> trashes = CEntityManager.Instance.GetAllEntitiesOfType<CEntityTrash>();
      List<CEntityGridObject> matchingLodges = new List<CEntityGridObject>();

      CEntityLodge lodge = null;
      CEntityTrash trash = null;
      CEntityGridObject lodgeResult = null;
      // Collects the destinations of every cleaner, this one included, so a cleaner does not pick
      // a lodge or trash that another cleaner already targets.
      List<CEntityPersonalCleaner> allCleaners = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalCleaner>();
      List<CEntityGridObject> usedCleanerEntities = new List<CEntityGridObject>();
      for (int n=0; n< allCleaners.Count; n++)
      {
         if (allCleaners[n].DestinationEntity != null)
         {
            usedCleanerEntities.Add(allCleaners[n].DestinationEntity);
         }
      }


      for (int ii = 0; ii < lodges.Count; ii++)
      {
         lodge = lodges[ii];
         if (lodge.Visual != null)
         {
            if (lodge.GridPosition != SGridPos.Invalid)
            {
               CLodgeDirtyProducer dirtyProducer = lodge.GetProducerOrNull<CLodgeDirtyProducer>();
               // A lodge qualifies only when it has a visual, a valid grid position, a dirt
               // producer that can be claimed now, and no cleaner heading to it.
               if (dirtyProducer != null && dirtyProducer.IsClaimable() && (!usedCleanerEntities.Contains(lodge)))
               {
                  matchingLodges.Add(lodge);
               }
            }
         }
      }

      // Trash is searched only when no lodge qualified, so dirty lodges always win over trash. In
      // that case matchingLodges holds trash entities.
      if (matchingLodges.Count == 0)
      {
         for (int ii = 0; ii < trashes.Count; ii++)
         {
            trash = trashes[ii];
            if (trash.Visual != null)
            {
               if (trash.GridPosition != SGridPos.Invalid)
               {
                  CTrashCollectProducer collectProducer = trash.GetProducerOrNull<CTrashCollectProducer>();
                  if (collectProducer != null && collectProducer.IsClaimable() && (!usedCleanerEntities.Contains(trash)))
                  {
                     matchingLodges.Add(trash);
                  }
               }
            }
         }
      }
      

      if (matchingLodges.Count > 0)
      {
         if (matchingLodges.Count == 1)
         {
            lodgeResult = matchingLodges[0];
         }
         else
         {
            // Unity's integer Random.Range excludes the upper bound, so with three candidates the
            // index is 0, 1 or 2.
            lodgeResult = matchingLodges[Random.Range(0, matchingLodges.Count)];
         }
      }
      return lodgeResult;
   }

   private void PlayPersonalActionAnimation()
   {
      CAnimSetDefinition animSetDef = new CAnimSetDefinition()
      {
         m_sAnimList = { "work_1" },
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
         // Any destination that is not a lodge is handled as trash. If it has no collect producer,
         // or the producer can no longer be claimed, nothing happens and the destination stays
         // set.
         if (DestinationEntity is CEntityLodge)
         {
            CLodgeDirtyProducer dirtyProducer = DestinationEntity.GetProducerOrNull<CLodgeDirtyProducer>();

            if (dirtyProducer != null && dirtyProducer.IsClaimable())
            {
               PlayPersonalActionAnimation();
               // The destination is cleared before claiming, which drops this entity from the used
               // list that FetchRandomDestinationEntity builds for other cleaners.
               ClearDestination();
               dirtyProducer.TryClaim();
            }
         }
         else
         {
            CTrashCollectProducer collectProducer = DestinationEntity.GetProducerOrNull<CTrashCollectProducer>();
            if (collectProducer != null && collectProducer.IsClaimable())
            {
               PlayPersonalActionAnimation();
               ClearDestination();
               collectProducer.TryClaim();
            }
         }
      }
   }

   protected override CResourceTable CalculateOfflineProgress(int _time, COfflineCalculationPersonalDesc _desc)
   {
      CResourceTable resultTable = new CResourceTable();
      int countLodges = 0;
      CEntityManager.Instance.ForEachEntityOfType<CEntityLodge>((CEntityLodge _lodge) => { ++countLodges; });
      // Adds the per-time amount once per lodge plus once more. With 3 lodges it is added four
      // times, and with no lodges it is still added once.
      for (int i = 0; i < (countLodges + 1); ++i)
      {
         resultTable += _desc.GetResourcesForTime(_time);
      }
      CDralaviaDebug.Log("Process Offline Cleaner (numLodges: " + countLodges + "  +1 Dirt): " + resultTable);
      return resultTable;
   }
   #endregion
}

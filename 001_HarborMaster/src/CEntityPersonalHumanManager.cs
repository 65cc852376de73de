/*
 * Drives a human manager personal that serves guests' production and building wishes.
 * FetchRandomDestinationEntity picks a random human whose wish qualifies, skipping departure
 * wishes and humans already targeted by any human manager. It then stops the chosen human's walk
 * so the personal can reach them. NotifyPosReached fulfils the wish on arrival. It restarts the
 * human's walk after a production wish and after a failed building action. It also restarts the
 * walk after a failed arrival, unless a small drag dialog is open or being created. Two shared
 * static debug flags block picks and abort running tasks.
 */
using System.Collections.Generic;
using HarborMaster;
using UnityEngine;

/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a building entity, which is a part of the working field.
/// </summary>
public class CEntityPersonalHumanManager : CEntityPersonal
{
   #region DEBUG

   /// <summary>
   /// Shared by every human manager. While it is set, FetchRandomDestinationEntity returns null.
   /// </summary>
   static bool s_bDisableHumanHandling = false;
   /// <summary>
   /// Members that influences the Personals behavior while processing Human Wishes
   /// </summary>
   public static bool DisableHumanHandling
   {
      set
      {
         // Only a false-to-true change aborts tasks, and only for managers with both a destination
         // and a destination parent. Any other assignment just stores the value.
         if (value && !s_bDisableHumanHandling)
         {
            s_bDisableHumanHandling = value;
            List<CEntityPersonalHumanManager> allHumanManagers = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalHumanManager>();
            for (int i = 0; i < allHumanManagers.Count; ++i)
            {
               if (allHumanManagers[i].DestinationEntity != null && allHumanManagers[i].DestinationEntityParent != null)
               {
                  allHumanManagers[i].AbortTask();
               }
            }
         }
         else
         {
            s_bDisableHumanHandling = value;
         }
      }
      get { return s_bDisableHumanHandling; }
   }

   static bool s_bDisableHumanHandlingCombinedWish = false;
   /// <summary>
   /// Gets or sets a value indicating whether this <see cref="CEntityPersonalHumanManager"/> disable combined wish handling
   /// </summary>
   /// <value><c>true</c> if disable combined wish handling; otherwise, <c>false</c>.</value>
   public static bool DisableHumanHandlingCombinedWish
   {
      set
      {
         // Follows the same rule as DisableHumanHandling, applied to the combined-wish flag.
         if (value && !s_bDisableHumanHandlingCombinedWish)
         {
            s_bDisableHumanHandlingCombinedWish = value;
            List<CEntityPersonalHumanManager> allHumanManagers = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalHumanManager>();
            for (int i = 0; i < allHumanManagers.Count; ++i)
            {
               if (allHumanManagers[i].DestinationEntity != null && allHumanManagers[i].DestinationEntityParent != null)
               {
                  allHumanManagers[i].AbortTask();
               }
            }
         }
         else
         {
            s_bDisableHumanHandlingCombinedWish = value;
         }
      }
      get { return s_bDisableHumanHandlingCombinedWish; }
   }

   public override bool DebugLogicImplemented { get { return true; } }

   #endregion // DEBUG

   #region HELPER FUNCTIONS

   /// <summary>
   /// Tries to find a fitting human which we can use as target for our personal
   /// It seeks via finding humans with wishes requiring a personal
   /// </summary>
   /// <returns>The found destination human or null</returns>
   protected override CEntityGridObject FetchRandomDestinationEntity()
   {
      List<CEntityHuman> humen = CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>();
      List<CEntityHuman> matchingHumen = new List<CEntityHuman>();
      CEntityHuman human = null;

      List<CEntityPersonalHumanManager> allHumanManagers = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalHumanManager>();
      List<CEntityGridObject> usedHumanEntities = new List<CEntityGridObject>();
      for (int n = 0; n < allHumanManagers.Count; n++)
      {
         if (allHumanManagers[n].DestinationEntity != null)
         {
            usedHumanEntities.Add(allHumanManagers[n].DestinationEntity);
         }
      }


      for (int ii = 0; ii < humen.Count; ii++)
      {
         human = humen[ii];
         if (human.Visual != null)
         {
            // A human qualifies only with a valid grid position, an active wish that is neither a
            // departure nor departured, and no human manager already heading to them.
            if (human.GridPosition != SGridPos.Invalid &&
                human.WishActive &&
                (!human.IsWishDepature) &&
                (!human.IsWishDepatured) &&
                (!usedHumanEntities.Contains(human)))
            {
               // Production wishes need the wished product to be available. Building wishes need
               // IsCurrentWishGrantable to be true.
               if (human.IsWishProduction)
               {
                  if (CGuiInsceneWishes.HasProduct(human.WishId))
                  {
                     matchingHumen.Add(human);
                  }
               }
               else if ((human.IsWishBuilding) && human.IsCurrentWishGrantable())
               {
                  matchingHumen.Add(human);
               }
            }
         }
      }
      human = null;
      // Both debug flags must be off for any human to be chosen. Otherwise null is returned even
      // when candidates exist.
      if (matchingHumen.Count > 0 && !DisableHumanHandling && !DisableHumanHandlingCombinedWish)
      {
         if (matchingHumen.Count == 1)
         {
            human = matchingHumen[0];
         }
         else
         {
            human = matchingHumen[Random.Range(0, matchingHumen.Count)];
         }
      }

      // The chosen human stops walking so the personal can reach them. NotifyPosReached is where
      // StartWay resumes the walk.
      if (human != null)
      {
         human.GridMover.StopWay();
      }

      return human;
   }

   private void PlayPersonalActionAnimation(bool bIsBuildingWish)
   {
      CAnimSetDefinition animSetDef = new CAnimSetDefinition();
      if (bIsBuildingWish)
      {
         animSetDef.m_sAnimList.Add("work_1");
      }
      else
      {
         animSetDef.m_sAnimList.Add("work_2");
      }
      animSetDef.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.ONCE;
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
         CEntityHuman desinatedHuman = DestinationEntity as CEntityHuman;
         if (desinatedHuman != null &&
            desinatedHuman.WishActive &&
            !desinatedHuman.IsWishDepature &&
            !desinatedHuman.IsWishDepatured)
         {
            // A production wish without an available product leaves the destination set and only
            // lets the human walk on.
            if (desinatedHuman.IsWishProduction)
            {
               if (CGuiInsceneWishes.HasProduct(desinatedHuman.WishId))
               {
                  PlayPersonalActionAnimation(false);
                  ClearDestination();
                  desinatedHuman.HandleWishAvailable(false);
                  desinatedHuman.GridMover.StartWay();
               }
               else
               {
                  desinatedHuman.GridMover.StartWay();
               }
            }
            else if (desinatedHuman.IsWishBuilding)
            {
               // The destination is cleared whether or not the building action succeeds. On
               // success the human is not restarted here; on failure the walk resumes.
               ClearDestination();
               if (ProcessBuildingAction(desinatedHuman))
               {
                  PlayPersonalActionAnimation(true);
               }
               else
               {
                  desinatedHuman.GridMover.StartWay();
               }
            }
         }
      }
      else
      {
         // After a failed arrival, the human's walk resumes only when no CSmallDragDialog logic
         // exists or is being created. The destination is not cleared on this path.
         if (!CLogicManager.Instance.IsLogicInCreation<CSmallDragDialog>() && CLogicManager.Instance.GetLogic<CSmallDragDialog>() == null)
         {
            // Start Way only if no small dialog
            CEntityHuman desinatedHuman = DestinationEntity as CEntityHuman;
            if (desinatedHuman != null && desinatedHuman.WishActive)
            {
               desinatedHuman.GridMover.StartWay();
            }
         }
      }
   }

   public override string ToStringDetailed()
   {
      return base.ToStringDetailed() + " HumanDisabled: " + DisableHumanHandling + " DisComb: " + DisableHumanHandlingCombinedWish;
   }

   protected override CResourceTable CalculateOfflineProgress(int _time, COfflineCalculationPersonalDesc _desc)
   {
      CResourceTable resultTable = new CResourceTable();
      int countHumans = 0;
      CEntityManager.Instance.ForEachEntityOfType<CEntityHuman>((CEntityHuman _human) =>
                      {
                         // Counts humans linked to a lodge that have no departure or departured
                         // wish. Each adds the per-time amount once, and zero humans give an empty
                         // table.
                         if ((_human.LinkedEntity is CEntityLodge) 
                            && !_human.IsWishDepature 
                            && !_human.IsWishDepatured)
                         {
                            ++countHumans;
                         }
                       }
      );
      for (int i = 0; i < countHumans; ++i)
      {
         resultTable += _desc.GetResourcesForTime(_time);
      }
      CDralaviaDebug.Log("Process Offline HumanManager (numHumans: " + countHumans + "): " + resultTable);
      return resultTable;
   }
   #endregion
}

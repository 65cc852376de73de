/*
 * Drives a horse manager personal that serves horse wishes in stables and breedhouses.
 * FetchRandomDestinationEntity gathers horses with an active, non-birthday wish that this personal
 * can fulfil and that no horse manager already targets. It picks one at random unless a debug flag
 * is on. NotifyPosReached checks the wish again on arrival and either hands over the product or
 * runs a building action. Two static debug flags, shared by all instances, can block new picks and
 * abort running tasks. Offline progress counts stable horses that are not pensioneers.
 */
using System.Collections.Generic;
using HarborMaster;
using UnityEngine;

/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a building entity, which is a part of the working field.
/// </summary>
public class CEntityPersonalHorseManager : CEntityPersonal
{
   #region DEBUG

   /// <summary>
   /// Shared by every horse manager. While it is set, FetchRandomDestinationEntity returns null.
   /// </summary>
   static bool s_bDisableHorseHandling = false;
   /// <summary>
   /// Members that influences the Personals behavior while processing Horse Wishes
   /// </summary>
   public static bool DisableHorseHandling
   {
      set
      {
         // Only a switch from false to true aborts tasks, and only for managers that have both a
         // destination and a destination parent. Setting true again, or setting false, just stores
         // the value.
         if (value && !s_bDisableHorseHandling)
         {
            s_bDisableHorseHandling = value;
            List<CEntityPersonalHorseManager> allHorseManagers = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalHorseManager>();
            for (int i = 0; i < allHorseManagers.Count; ++i)
            {
               if (allHorseManagers[i].DestinationEntity != null && allHorseManagers[i].DestinationEntityParent != null)
               {
                  allHorseManagers[i].AbortTask();
               }
            }
         }
         else
         {
            s_bDisableHorseHandling = value;
         }
      }
      get { return s_bDisableHorseHandling; }
   }

   static bool s_bDisableHorseHandlingCombinedWish = false;
   /// <summary>
   /// Gets or sets a value indicating whether this <see cref="CEntityPersonalHorseManager"/> disable combined wish handling
   /// </summary>
   /// <value><c>true</c> if disable combined wish handling; otherwise, <c>false</c>.</value>
   public static bool DisableHorseHandlingCombinedWish
   {
      set
      {
         // Follows the same rule as DisableHorseHandling: only a false-to-true change aborts
         // tasks, and only for managers with a destination and a destination parent.
         if (value && !s_bDisableHorseHandlingCombinedWish)
         {
            s_bDisableHorseHandlingCombinedWish = value;
            List<CEntityPersonalHorseManager> allHorseManagers = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalHorseManager>();
            for (int i = 0; i < allHorseManagers.Count; ++i)
            {
               if (allHorseManagers[i].DestinationEntity != null && allHorseManagers[i].DestinationEntityParent != null)
               {
                  allHorseManagers[i].AbortTask();
               }
            }
         }
         else
         {
            s_bDisableHorseHandlingCombinedWish = value;
         }
      }
      get { return s_bDisableHorseHandlingCombinedWish; }
   }

   public override bool DebugLogicImplemented { get { return true; } }

   #endregion // DEBUG

   #region HELPER FUNCTIONS

   /// <summary>
   /// Tries to find a fitting horse which we can use as target for our personal
   /// It seeks via finding horses with wishes requiring a personal
   /// </summary>
   /// <returns>The found destination horse or null</returns>
   protected override CEntityGridObject FetchRandomDestinationEntity()
   {
      List<CEntityHorse> horses = CEntityManager.Instance.GetAllEntitiesOfType<CEntityHorse>();
      List<CEntityHorse> matchingHorses = new List<CEntityHorse>();
      CEntityHorse horse = null;

      List<CEntityPersonalHorseManager> allManagers = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalHorseManager>();
      List<CEntityGridObject> usedHorseEntities = new List<CEntityGridObject>();
      for (int n = 0; n < allManagers.Count; n++)
      {
         if (allManagers[n].DestinationEntity != null)
         {
            usedHorseEntities.Add(allManagers[n].DestinationEntity);
         }
      }


      for (int ii = 0; ii < horses.Count; ii++)
      {
         horse = horses[ii];
         if (horse.Visual != null)
         {
            // Only horses linked to a stable or a breedhouse are considered. A building wish
            // additionally requires a stable.
            if (horse.LinkedEntity is CEntityStable ||
                horse.LinkedEntity is CEntityBreedhouse)
            {
               if (horse.WishActive &&
                  (!horse.IsVirtualBirthdayWish) &&
                  (!usedHorseEntities.Contains(horse)))
               {
                  // A production wish needs the wished product to be available. A building wish
                  // needs IsCurrentWishGrantable to be true.
                  if (horse.IsWishProduction)
                  {
                     if (CGuiInsceneWishes.HasProduct(horse.WishId))
                     {
                        matchingHorses.Add(horse);
                     }
                  }
                  else if ((horse.IsWishBuilding) && (horse.LinkedEntity is CEntityStable) && horse.IsCurrentWishGrantable())
                  {
                     matchingHorses.Add(horse);
                  }

               }
            }
         }
      }
      horse = null;
      // The candidate list is built even when a debug flag is set, but then no horse is chosen and
      // null is returned. Both flags must be off.
      if (matchingHorses.Count > 0 && !DisableHorseHandling && !DisableHorseHandlingCombinedWish)
      {
         if (matchingHorses.Count == 1)
         {
            horse = matchingHorses[0];
         }
         else
         {
            horse = matchingHorses[Random.Range(0, matchingHorses.Count)];
         }
      }

      return horse;
   }

   /// <summary>
   /// Plays work_1 for a building wish and work_2 for a production wish, both in ONCE mode.
   /// </summary>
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
         // The wish is checked again on arrival since it may no longer be active. A production
         // wish whose product is missing leaves the destination set.
         CEntityHorse desinatedHorse = DestinationEntity as CEntityHorse;
         if (desinatedHorse != null &&
            desinatedHorse.WishActive && !desinatedHorse.IsVirtualBirthdayWish)
         {
            if (desinatedHorse.IsWishProduction)
            {
               if (CGuiInsceneWishes.HasProduct(desinatedHorse.WishId))
               {
                  PlayPersonalActionAnimation(false);
                  ClearDestination();
                  desinatedHorse.HandleWishAvailable(false);
               }
            }
            else if (desinatedHorse.IsWishBuilding)
            {
               // The destination is cleared before the building action, whether or not it
               // succeeds. The animation plays only on success.
               ClearDestination();
               if (ProcessBuildingAction(desinatedHorse))
               {
                  PlayPersonalActionAnimation(true);
               }
            }
         }
      }
   }

   public override string ToStringDetailed()
   {
      return base.ToStringDetailed() + " HorseDisabled: " + DisableHorseHandling + " DisComb: " + DisableHorseHandlingCombinedWish;
   }



   protected override CResourceTable CalculateOfflineProgress(int _time, COfflineCalculationPersonalDesc _desc)
   {
      CResourceTable resultTable = new CResourceTable();
      int countHorses = 0;
      // Counts horses linked to a stable that lack the pensioneer flag; breedhouse horses are not
      // counted. The per-time amount is added once per counted horse.
      CEntityManager.Instance.ForEachEntityOfType<CEntityHorse>((CEntityHorse _horse) => { if (_horse.LinkedEntity is CEntityStable && !_horse.CheckPropertyFlag(CRTypes.EHorseProperty.IS_PENSIONEER)) ++countHorses; });
      for (int i = 0; i < countHorses; ++i)
      {
         resultTable += _desc.GetResourcesForTime(_time);
      }
      CDralaviaDebug.Log("Process Offline HorseManager (numHorses: " + countHorses + "): " + resultTable);
      return resultTable;
   }
   #endregion
}

/*
 * Drives a reception personal that sends departing guests off and places newly arrived guests into
 * lodges. FetchRandomDestinationEntity gathers humans no such personal already targets: departing
 * humans with an active wish, and humans linked to the main building that some lodge can take.
 * Departing humans come first and are picked at random. Otherwise the arrival candidate with the
 * highest Level is chosen, unless DisableReceptionHandling is set. On arrival, NotifyPosReached
 * checks the lodges again and drops the human into the highest-level valid one, or ends the
 * departure wish. Offline progress is counted per lodge.
 */
using System.Collections.Generic;
using HarborMaster;
using UnityEngine;

/// <summary>
/// Entity which is used by EntityManager to create new entity instances.
/// Represents a building entity, which is a part of the working field.
/// </summary>
public class CEntityPersonalManager : CEntityPersonal
{
   #region DEBUG

   /// <summary>
   /// Shared by all reception personals. It blocks only arrival candidates; departing humans are
   /// still picked.
   /// </summary>
   static bool s_bDisableReceptionHandling = false;
   /// <summary>
   /// Members that influences the Personals behavior
   /// </summary>
   public static bool DisableReceptionHandling
   {
      set
      {
         // Only a false-to-true change aborts tasks of personals that have both a destination and
         // a destination parent. Other assignments just store the value.
         if (value && !s_bDisableReceptionHandling)
         {
            s_bDisableReceptionHandling = value;
            List<CEntityPersonalManager> allReceptionPersonal = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalManager>();
            for (int i = 0; i < allReceptionPersonal.Count; ++i)
            {
               if (allReceptionPersonal[i].DestinationEntity != null && allReceptionPersonal[i].DestinationEntityParent != null)
               {
                  allReceptionPersonal[i].AbortTask();
               }
            }
         }
         else
         {
            s_bDisableReceptionHandling = value;
         }
      }
      get { return s_bDisableReceptionHandling; }
   }

   public override bool DebugLogicImplemented { get { return true; } }

   #endregion // DEBUG

   #region HELPER FUNCTIONS

   /// <summary>
   /// Tries to find a fitting human which we can use as target for our personal
   /// It seeks departing humans first, then arriving humans that fit into a lodge
   /// </summary>
   /// <returns>The found destination human or null</returns>
   protected override CEntityGridObject FetchRandomDestinationEntity()
   {
      List<CEntityHuman> humen = CEntityManager.Instance.GetAllEntitiesOfType<CEntityHuman>();
      List<CEntityLodge> lodges = CEntityManager.Instance.GetAllEntitiesOfType<CEntityLodge>();
      List<CEntityGridObject> matchingHumen = new List<CEntityGridObject>();
      List<CEntityGridObject> matchingLodges = new List<CEntityGridObject>();

      CEntityHuman human = null;
      CEntityGridObject humanResult = null;
      List<CEntityPersonalManager> allManagers = CEntityManager.Instance.GetAllEntitiesOfType<CEntityPersonalManager>();
      List<CEntityGridObject> usedManagerEntities = new List<CEntityGridObject>();
      for (int n = 0; n < allManagers.Count; n++)
      {
         if (allManagers[n].DestinationEntity != null)
         {
            usedManagerEntities.Add(allManagers[n].DestinationEntity);
         }
      }

      for (int ii = 0; ii < humen.Count; ii++)
      {
         human = humen[ii];
         if (human.Visual != null)
         {
            // Humans linked to the main building are arrival candidates. All other humans qualify
            // only through an active departure wish at a valid grid position.
            if (human.LinkedEntity is CEntityMainBuilding)
            {
               // Check Lodges with Empty Rooms
               bool success = false;
               // Stops at the first lodge that accepts the human, so each human is added at most
               // once. matchingLodges holds humans, not lodges.
               for (int iii = 0; iii < lodges.Count && (!success); ++iii)
               {
                  if (human.TestDropCustumorToLodgeValid(lodges[iii]).IsSuccessed &&
                      ! usedManagerEntities.Contains(human))
                  {
                     matchingLodges.Add(human);
                     success = true;
                  }
               }
            }
            else if (human.WishActive && human.GridPosition != SGridPos.Invalid)
            {
               if (human.IsWishDepature && !usedManagerEntities.Contains(human))
               {
                  matchingHumen.Add(human);
               }
            }
         }
      }

      humanResult = null;
      if (matchingHumen.Count > 0)
      {
         if (matchingHumen.Count == 1)
         {
            humanResult = matchingHumen[0];
         }
         else
         {
            humanResult = matchingHumen[Random.Range(0, matchingHumen.Count)];
         }
      }
      // Arrival candidates are used only when no departing human was found.
      if (humanResult == null && matchingLodges.Count > 0 && !DisableReceptionHandling)
      {
         // Keeps the candidate with the highest Level. The strict comparison lets the earlier one
         // win ties, so levels 2, 5, 5 select the first 5.
         humanResult = matchingLodges[0];
         for (int ii = 1; ii < matchingLodges.Count; ii++)
         {
            //get the highest lodge
            if (matchingLodges[ii].Level > humanResult.Level)
            {
               humanResult = matchingLodges[ii];                              
            }
         }
      }

      // Only a departing human is stopped from walking. An arrival candidate linked to the main
      // building keeps moving.
      if (humanResult is CEntityHuman && ! (humanResult.LinkedEntity is CEntityMainBuilding))
      {
         (humanResult as CEntityHuman).GridMover.StopWay();
      }
      return humanResult;
   }
   
   private void PlayPersonalActionAnimation()
   {
      CAnimSetDefinition animSetDef = new CAnimSetDefinition()
      {
         m_sAnimList = { "work_1" },
         m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.ONCE,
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
         CEntityHuman humanByLodge = DestinationEntity as CEntityHuman;
         if (humanByLodge != null)
         {
            // Lodges are tested again on arrival because their state may have changed since
            // selection. The valid lodge with the highest Level wins, and earlier lodges win ties.
            if (humanByLodge.LinkedEntity is CEntityMainBuilding)
            {
               List<CEntityLodge> lodges = CEntityManager.Instance.GetAllEntitiesOfType<CEntityLodge>();
               CEntityLodge highestLodgeForDrop = null;
               //Test the lodge again -> maybe the user has changed it, meanwhile
               for (int iii = 0; iii < lodges.Count; ++iii)
               {
                  if (humanByLodge.TestDropCustumorToLodgeValid(lodges[iii]).IsSuccessed)
                  {
                      if (highestLodgeForDrop == null)
                     {
                        highestLodgeForDrop = lodges[iii];
                     }
                     else
                     {
                        //Get the highest level lodge out of possibly moreone
                        if (lodges[iii].Level > highestLodgeForDrop.Level)
                        {
                           highestLodgeForDrop = lodges[iii];
                        }
                     }
                  }
               }
               //if the building info is shown, do not use the lodge in question
               if (CGuiHandler.Instance.Mode == CGuiHandler.MODE.SHOW_BUILDINGINFO && highestLodgeForDrop != null)
               {
                  if (CBuildingInfoMenu.CheckForPersonalOpenOnBuildingHelper != null)
                  {
                     if (CBuildingInfoMenu.CheckForPersonalOpenOnBuildingHelper == highestLodgeForDrop)
                     {
                        highestLodgeForDrop = null;
                     }
                  }
                  else
                  {
                     highestLodgeForDrop = null;
                  }
               }



               if (highestLodgeForDrop != null)
               {
                  CDralaviaDebug.LogError("Assing: " + humanByLodge.Visual.name + " to: " + highestLodgeForDrop.Visual.name);
                  PlayPersonalActionAnimation();
                  ClearDestination();
                  humanByLodge.ProcessDropOn(highestLodgeForDrop, true);


               }
               else
               {
                  // Without a usable lodge, the destination is cleared and the personal returns to
                  // idle.
                  ClearDestination();
                  ChangeState(ePersonalState.StateIdle);
               }
            }
            else if (humanByLodge.WishActive && humanByLodge.IsWishDepature)
            {
               PlayPersonalActionAnimation();
               ClearDestination();
               humanByLodge.HandleWishAvailable(false);
            }
         }
      }
      else
      {
         // After a failed arrival, the human walks on only when no CSmallDragDialog logic exists
         // or is being created.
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
      return base.ToStringDetailed() + " ReceptionDisabled: " + DisableReceptionHandling;
   }

   protected override CResourceTable CalculateOfflineProgress(int _time, COfflineCalculationPersonalDesc _desc)
   {
      CResourceTable resultTable = new CResourceTable();
      int countLodges = 0;
      CEntityManager.Instance.ForEachEntityOfType<CEntityLodge>((CEntityLodge _lodge) => { ++countLodges; });
      // Adds the per-time amount once per lodge. With 4 lodges it is added four times; with none,
      // the table stays empty.
      for (int i = 0; i < countLodges; ++i)
      {
         resultTable += _desc.GetResourcesForTime(_time);
      }
      CDralaviaDebug.Log("Process Offline PersonalManager (numLodges: " + countLodges + "): " + resultTable);
      return resultTable;
   }
   #endregion
}

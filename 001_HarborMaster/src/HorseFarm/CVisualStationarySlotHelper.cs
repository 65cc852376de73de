/*
 * Drives slot visuals from a slot manager. For each configured slot description, it fetches the
 * slots of that type and pairs them by index with the description's slot objects. Each slot object
 * may hold on, off, used-on and used-off GameObjects, any of them null. Slot objects beyond the
 * number of slots are hidden entirely, and slots beyond the number of objects are ignored.
 */
namespace HorseFarm
{
    using System.Collections.Generic;
    using UnityEngine;


    public class CVisualStationarySlotHelper : MonoBehaviour
    {
        /// <summary>
        /// Set in the Inspector; each entry pairs a slot type with an ordered list of slot objects.
        /// </summary>
        [SerializeField]
        private List<VisualStationarySlotDesc> m_Slots = new List<VisualStationarySlotDesc>();
        #region Public API
        public void UpdateVisibility(CSlotManager slotManager)
        {
            // With no manager or no descriptions nothing is touched, so objects keep their
            // previous state.
            if (slotManager == null || m_Slots.Count == 0)
            {
                return;
            }

            bool isSlotBought = false;
            foreach (VisualStationarySlotDesc curSlot in m_Slots)
            {
                // A null result is treated as an empty list, which hides every object of this
                // description below.
                List<CSlotBase> slotList = slotManager.GetSlots(curSlot.m_SlotType) ?? new List<CSlotBase>();

                if (slotList != null)
                {
                    //Visibility of used, not used slots
                    for (int i = 0; i < slotList.Count; i++)
                    {
                        // Example: slots [bought and used, bought and unused, not bought] with
                        // four objects give object 0 On and OnUsed, object 1 On and OffUsed,
                        // object 2 only Off, and object 3 nothing through the trailing loop.
                        if (i < curSlot.m_SlotObjects.Count)
                        {
                            // OnObject shows bought slots and OffObject unbought ones, so the two
                            // are always opposite when both exist.
                            isSlotBought = slotList[i].Bought;

                            if (curSlot.m_SlotObjects[i].OnObject != null)
                            {
                                curSlot.m_SlotObjects[i].OnObject.SetActive(isSlotBought);
                            }

                            if (curSlot.m_SlotObjects[i].OffObject != null)
                            {
                                curSlot.m_SlotObjects[i].OffObject.SetActive(!isSlotBought);
                            }

                            if (isSlotBought)
                            {
                                bool isSlotUsed = slotList[i].IsUsed;

                                if (curSlot.m_SlotObjects[i].OnUsedObject != null)
                                {
                                    curSlot.m_SlotObjects[i].OnUsedObject.SetActive(isSlotUsed);
                                }

                                if (curSlot.m_SlotObjects[i].OffUsedObject != null)
                                {
                                    curSlot.m_SlotObjects[i].OffUsedObject.SetActive(!isSlotUsed);
                                }
                            }
                            else //if not bought, all objects are not used
                            {
                                if (curSlot.m_SlotObjects[i].OnUsedObject != null)
                                {
                                    curSlot.m_SlotObjects[i].OnUsedObject.SetActive(false);
                                }

                                if (curSlot.m_SlotObjects[i].OffUsedObject != null)
                                {
                                    curSlot.m_SlotObjects[i].OffUsedObject.SetActive(false);
                                }
                            }
                        }
                    }

                    //slots which we don't have (maybe after a reset, etc.) must be removed too
                    if (slotList.Count < curSlot.m_SlotObjects.Count)
                    {
                        // Starts at slotList.Count, so only objects without a matching slot are
                        // affected.
                        for (int i = slotList.Count; i < curSlot.m_SlotObjects.Count; i++)
                        {
                            if (curSlot.m_SlotObjects[i].OnObject != null)
                            {
                                curSlot.m_SlotObjects[i].OnObject.SetActive(false);
                            }

                            if (curSlot.m_SlotObjects[i].OffObject != null)
                            {
                                curSlot.m_SlotObjects[i].OffObject.SetActive(false);
                            }

                            if (curSlot.m_SlotObjects[i].OnUsedObject != null)
                            {
                                curSlot.m_SlotObjects[i].OnUsedObject.SetActive(false);
                            }

                            if (curSlot.m_SlotObjects[i].OffUsedObject != null)
                            {
                                curSlot.m_SlotObjects[i].OffUsedObject.SetActive(false);
                            }
                        }
                    }
                }
            }
        }
        #endregion Public API
    }
}

/*
 * Shows building parts for a list of inventory items. UpdateVisibility first hides every child of
 * the five category roots. For each item id it looks up the sprite name, picks a category by
 * substring and parses names shaped "<part>_<base>[_<color>]". A parsable base index makes
 * HandlePrefabLoadDestroy swap in the matching prefab under the part root, tracked in
 * m_LoadedParts. A parsable color index colors that part root; otherwise children matching the
 * item name are switched on. GetPartColor reuses the same parsing to read a color back.
 */
namespace HorseFarm
{
    using UnityEngine;
    using System.Collections.Generic;

    public class CVisualStationaryPartHelper : MonoBehaviour
    {
        public GameObject m_CategoryDoor;
        public GameObject m_CategoryRoof;
        public GameObject m_CategoryWall;
        public GameObject m_CategoryWindows;
        public GameObject m_CategoryFence;

        /// <summary>
        /// Prefab instances created by HandlePrefabLoadDestroy, renamed to their catName so later
        /// name checks can match them.
        /// </summary>
        public List<GameObject> m_LoadedParts = new List<GameObject>();

        #region Public API

        public void UpdateVisibility(int[] itemList)
        {
            ForEachChildSetInvis(m_CategoryDoor);
            ForEachChildSetInvis(m_CategoryRoof);
            ForEachChildSetInvis(m_CategoryWall);
            ForEachChildSetInvis(m_CategoryWindows);
            ForEachChildSetInvis(m_CategoryFence);

            // A null list leaves every category fully hidden.
            if (itemList == null)
                return;

            string itemName = null;
            GameObject categoryObj = null;

            for (int i = 0; i < itemList.Length; i++)
            {
                itemName = FetchItemName(itemList[i]);

                if (!string.IsNullOrEmpty(itemName))
                {
                    categoryObj = FetchGroupByName(itemName);

                    string prefix = string.Empty;
                    string[] split = itemName.Split('_');

                    int baseIdx = -1;
                    int colIdx = -1;
                    CVisualStationaryPartColorHelper objectToColorize = null;

                    //extract part data
                    if (split.Length >= 2 && int.TryParse(split[1], out baseIdx))
                    {
                        // Example: "door_3_2" splits into "door", "3", "2", giving prefix
                        // "door_03" and loading the part for base index 3.
                        prefix = split[0] + "_" + baseIdx.ToString("D2");
                        HandlePrefabLoadDestroy(categoryObj, split[0], baseIdx);
                    }

                    //exctract color data
                    if (split.Length >= 3 && int.TryParse(split[1], out baseIdx) && int.TryParse(split[2], out colIdx))
                    {
                        // With a color index as well, the part root named by the prefix is looked
                        // up in the category; for "door_3_2" that is the child "door_03", colored
                        // with index 2.
                        prefix = split[0] + "_" + baseIdx.ToString("D2");
                        GameObject go = FetchChildObject(categoryObj, prefix);

                        if (go != null)
                        {
                            objectToColorize = go.GetComponent<CVisualStationaryPartColorHelper>();
                        }
                    }


                    // A color helper takes over visibility; without one, children whose name
                    // starts with the full item name are activated instead.
                    if (objectToColorize != null)
                    {
                        objectToColorize.gameObject.SetActive(true);
                        objectToColorize.SetColor(colIdx);
                    }
                    else
                    {
                        if (categoryObj != null)
                        {
                            ForEachChildSetVis(categoryObj, itemName);
                        }
                    }
                }
            }

        }
        #endregion Public API

        #region SetActive: Visible/Invis

        /// <summary>
        /// Ensures the prefab for &lt;prefix&gt;_&lt;NN&gt; is instantiated under its part root,
        /// destroying other tracked parts of the same prefix first. Does nothing when this object
        /// has no CVisualStationary. Throws GameConfigException when the part root or the prefab is
        /// missing.
        /// </summary>
        void HandlePrefabLoadDestroy(GameObject _catObj, string _prefix, int _baseIdx)
        {
            CVisualStationary stationary = GetComponent<CVisualStationary>();

            if (!stationary)
                return;

            _prefix = RemoveIndividualName(_prefix);
            string catName = _prefix + "_" + _baseIdx.ToString("D2");

            //load prefab
            List<GameObject> toRemove = new List<GameObject>();
            // Collected into a separate list because removing from m_LoadedParts inside this
            // foreach would invalidate the enumerator.
            foreach (GameObject current in m_LoadedParts)
            {
                //already loaded
                if (current.name == catName)
                {
                    // Returning here also skips the destroy pass, so other tracked parts of this
                    // prefix stay as they are.
                    return;
                }
                else if (current.name.StartsWith(_prefix))
                {
                    //this category

                    toRemove.Add(current);
                }
            }

            //destroy all others in this category
            foreach (GameObject removeme in toRemove)
            {
                // Any tracked part whose name starts with the prefix is destroyed, e.g. "door_01"
                // when "door_03" is requested.
                CDralaviaDebug.LogError("Destroy part: " + stationary.name.Replace("(Clone)", string.Empty) + "/" + removeme.name);
                m_LoadedParts.Remove(removeme);
                DestroyImmediate(removeme);
            }
            //end: destroy all others in this category

            GameObject parent = FetchChildObject(_catObj, catName);
            if (parent != null)
            {
                // A child already named catName under the part root counts as loaded even if it is
                // not in m_LoadedParts.
                GameObject subParentObj = FetchChildObject(parent, catName);
                if (subParentObj != null)
                {
                    //already loaded
                    return;
                }
            }
            else
            {
                throw new GameConfigException("Cant find Part-Root for Element: + '" + catName + "'");
            }

            // The path becomes Buildings/<stationary name without "(Clone)" and without anything
            // up to the last '-'>/<catName>.
            string charpart = RemoveIndividualName(stationary.name.Replace("(Clone)", string.Empty));

            string prefabPath = "Buildings/" + charpart + "/" + catName;
            GameObject prefab = Instantiate(Resources.Load(prefabPath, typeof(GameObject))) as GameObject;

            if (prefab != null)
            {
                // Parented with worldPositionStays false so the prefab keeps its local transform
                // under the part root, then renamed to drop the "(Clone)" suffix Instantiate adds.
                prefab.transform.SetParent(parent.transform, false);
                prefab.name = catName;

                m_LoadedParts.Add(prefab);
            }
            else
            {
                throw new GameConfigException("Part Prefab doesnt exist: " + catName);
            }
        }

        /// <summary>
        /// Searches direct children only, comparing exact names against the name stripped to its
        /// last '-' segment. Returns the first match, or null for an empty name or a null parent.
        /// </summary>
        public GameObject FetchChildObject(GameObject _objParent, string name)
        {
            if (string.IsNullOrEmpty(name) || _objParent == null)
                return null;

            int childs = _objParent.transform.GetChildCount();
            string filteredName = RemoveIndividualName(name);

            for (int i = 0; i < childs; i++)
            {
                if (_objParent.transform.GetChild(i).gameObject.name.Equals(filteredName))
                {
                    return _objParent.transform.GetChild(i).gameObject;
                }
            }

            return null;
        }

        private void ForEachChildSetInvis(GameObject _obj)
        {
            int childs = _obj.transform.GetChildCount();
            for (int i = 0; i < childs; i++)
            {
                _obj.transform.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Activates direct children whose last '-' segment starts with _prefix, e.g. "fence" turns
        /// on "fence_01" and "house-fence_02".
        /// </summary>
        private void ForEachChildSetVis(GameObject _obj, string _prefix)
        {
            int childs = _obj.transform.GetChildCount();
            GameObject curObj = null;

            for (int i = 0; i < childs; i++)
            {
                curObj = _obj.transform.GetChild(i).gameObject;

                if (RemoveIndividualName(curObj.name).StartsWith(_prefix))
                {
                    curObj.SetActive(true);
                }
            }
        }
        #endregion SetActive: Visible/Invis

        #region Filter
        /// <summary>
        /// Returns the last '-'-separated segment of a name, for instance: "house-door_01" => "door_01"
        /// </summary>
        string RemoveIndividualName(string _name)
        {
            string result = _name;
            // Split always yields at least one element, so a name without '-' comes back unchanged
            // and one ending in '-' gives an empty string.
            string[] parts = _name.Split(new char[] { '-' });

            if (parts.Length > 0)
                result = parts[parts.Length - 1];

            return result;
        }
        #endregion Filter

        #region Item => Part
        /// <summary>
        /// Maps an inventory item id to its description's sprite name; negative ids and ids without
        /// a description give null.
        /// </summary>
        string FetchItemName(int _itemId)
        {
            if (_itemId < 0)
                return null;

            CInventoryItemDescription desc = CInventoryManager.Instance.GetDescription(_itemId, false);
            if (desc != null)
            {
                return desc.Spritename;
            }

            return null;
        }

        /// <summary>
        /// First match wins in door, roof, wall, window, fence order, so "roof_window_1" maps to
        /// the roof category; other names give null.
        /// </summary>
        public GameObject FetchGroupByName(string name)
        {
            if (name == null)
                return null;

            // door, wall, window, fence, roof
            if (name.Contains("door"))
                return m_CategoryDoor;

            if (name.Contains("roof"))
                return m_CategoryRoof;

            if (name.Contains("wall"))
                return m_CategoryWall;

            if (name.Contains("window"))
                return m_CategoryWindows;

            if (name.Contains("fence"))
                return m_CategoryFence;

            return null;
        }
        #endregion Item => Part


        /// <summary>
        /// Gets the color.
        /// </summary>
        /// <returns><c>true</c>, if available, false otherwise.</returns>
        /// <param name="_partName">Part name.</param>
        public bool GetPartColor(string _partName, out Color _color)
        {
            _color = Color.white;

            GameObject categoryObj = null;
            // Unlike UpdateVisibility, the individual name is stripped before parsing, so
            // "house-door_3_2" parses as "door_3_2"; _color stays white on every earlier failure.
            _partName = RemoveIndividualName(_partName);
            categoryObj = FetchGroupByName(_partName);

            if (categoryObj == null)
                return false;

            string prefix = string.Empty;
            string[] split = _partName.Split('_');

            int baseIdx = -1;
            int colIdx = -1;
            CVisualStationaryPartColorHelper objectToColorize = null;

            //exctract color data
            if (split.Length >= 3 && int.TryParse(split[1], out baseIdx) && int.TryParse(split[2], out colIdx))
            {
                prefix = split[0] + "_" + baseIdx.ToString("D2");
                GameObject go = FetchChildObject(categoryObj, prefix);

                if (go != null)
                {
                    objectToColorize = go.GetComponent<CVisualStationaryPartColorHelper>();
                }
            }

            // True only when a color helper exists on the part root and its GetColor succeeds for
            // the parsed color index.
            if (objectToColorize != null && objectToColorize.GetColor(colIdx, out _color))
            {
                return true;
            }

            return false;
        }
    }
}

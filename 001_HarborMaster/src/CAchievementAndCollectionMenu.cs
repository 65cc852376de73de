/*
 * Runs the HUD's achievement menu as a popup logic. OnStart locks camera scrolling, zoom and
 * selection input, finds the two panels and the two templates, subscribes to the achievement
 * completed and claimed events, and opens the achievement tab; OnEnd undoes each of these. ShowTab
 * destroys every entry built so far and refills the chosen panel from the managers' current state,
 * so each tab switch and each achievement change rebuilds the whole list. Button releases close
 * the menu, switch tabs, or claim the achievement whose uid is read back from the claim button's
 * name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using HarborMaster;
using HorseFarm;

/// <summary>
/// The achievements menu of the HUD's Achievement button. One tab lists the achievements (title,
/// description, progress of the open condition, and a claim button once done); the other lists
/// the item collections with how many of each item the player owns. Entries are copies of the
/// templates "AchievementEntry" and "CollectionEntry"; claim buttons are named
/// "btn_Claim_&lt;uid&gt;". Camera and selection input are locked while it is open.
/// </summary>
public class CAchievementAndCollectionMenu : CGuiLogicBase
{
    /// <summary>
    /// FillAchievements appends the uid after this prefix and OnUGuiButtonReleased parses it back
    /// after it, so both rely on the same text.
    /// </summary>
    private const string CLAIM_BUTTON_PREFIX = "btn_Claim_";

    private RectTransform m_AchievementPanel;
    private RectTransform m_CollectionPanel;
    private GameObject m_AchievementTemplate;
    private GameObject m_CollectionTemplate;
    /// <summary>
    /// Holds every copy made by CreateEntry, so ShowTab can destroy the previous list before it
    /// builds the next one.
    /// </summary>
    private List<GameObject> m_Entries = new List<GameObject>();
    /// <summary>
    /// Tells which tab is shown; OnAchievementChanged rebuilds the list only while it is false.
    /// </summary>
    private bool m_bShowCollections = false;

    public CAchievementAndCollectionMenu()
    {
        Scene = "AchievementMenu";
        IsPopup = true;
    }

    public override void OnStart()
    {
        base.OnStart();

        CCamera2DSmooth.Instance.ActivatedScrolling = false;
        CCamera2DSmooth.Instance.ActivatedZoom = false;
        CSelectionManager.Instance.LockInput();

        // Opening the menu has shown the new achievements.
        CMainGUI.Instance.SetNewAchievementIcon(false);

        m_AchievementPanel = FindTransform("PanelAchievements", true);
        m_CollectionPanel = FindTransform("PanelCollections", true);
        m_AchievementTemplate = FindTransform("AchievementEntry", true).gameObject;
        m_CollectionTemplate = FindTransform("CollectionEntry", true).gameObject;
        // The templates stay hidden and only serve as sources to copy; CreateEntry activates each
        // copy.
        m_AchievementTemplate.SetActive(false);
        m_CollectionTemplate.SetActive(false);

        // Both events rebuild the achievement list, so a newly done or claimed achievement changes
        // rank and its claim button appears or disappears while the menu is open.
        CAchievementManager.Instance.OnAchievementCompleted += OnAchievementChanged;
        CAchievementManager.Instance.OnAchievementClaimed += OnAchievementChanged;

        ShowTab(false);
    }

    public override void OnEnd()
    {
        base.OnEnd();

        // Unsubscribes the handlers added in OnStart, so the manager stops calling a menu that has
        // closed.
        CAchievementManager.Instance.OnAchievementCompleted -= OnAchievementChanged;
        CAchievementManager.Instance.OnAchievementClaimed -= OnAchievementChanged;

        CCamera2DSmooth.Instance.ActivatedScrolling = true;
        CCamera2DSmooth.Instance.ActivatedZoom = true;
        CSelectionManager.Instance.UnlockInput();
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // Both close buttons remove this logic from the logic manager.
        if (_EventIdentifier == "BtnClose" || _EventIdentifier == "BtnBGClose")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
        else if (_EventIdentifier == "btn_TabAchievements")
        {
            ShowTab(false);
        }
        else if (_EventIdentifier == "btn_TabCollections")
        {
            ShowTab(true);
        }
        else if (_EventIdentifier.StartsWith(CLAIM_BUTTON_PREFIX))
        {
            int achievementUid;
            // For example "btn_Claim_42" gives "42" and so uid 42; a suffix that is not a number,
            // or a uid the manager doesn't know, is ignored.
            if (int.TryParse(_EventIdentifier.Substring(CLAIM_BUTTON_PREFIX.Length), out achievementUid))
            {
                CAchievement achievement = CAchievementManager.Instance.GetAchievement(achievementUid);
                if (achievement != null)
                {
                    achievement.Claim();
                }
            }
        }
    }

    private void OnAchievementChanged(CAchievement _achievement)
    {
        if (!m_bShowCollections)
        {
            ShowTab(false);
        }
    }

    private void ShowTab(bool _bCollections)
    {
        m_bShowCollections = _bCollections;
        m_AchievementPanel.gameObject.SetActive(!_bCollections);
        m_CollectionPanel.gameObject.SetActive(_bCollections);

        // Unity's Object.Destroy takes effect at the end of the frame, so the old rows still exist
        // while the new ones are added.
        foreach (GameObject entry in m_Entries)
        {
            Object.Destroy(entry);
        }
        m_Entries.Clear();

        if (_bCollections)
        {
            FillCollections();
        }
        else
        {
            FillAchievements();
        }
    }

    /// <summary>
    /// In registry order: claimable first, then open, then claimed achievements.
    /// </summary>
    private void FillAchievements()
    {
        // Sorts a copy, so the manager's own list keeps its order.
        List<CAchievement> achievements = new List<CAchievement>(CAchievementManager.Instance.ActiveAchievementsList);
        achievements.Sort((a, b) =>
        {
            int rankA = GetListRank(a);
            int rankB = GetListRank(b);
            if (rankA != rankB)
            {
                // Ranks are 0 to 2, so their difference orders claimable, then open, then claimed.
                return rankA - rankB;
            }
            // Within a rank, a lower sortIndex comes first; an achievement without achievementInfo
            // counts as int.MaxValue.
            return GetSortIndex(a) - GetSortIndex(b);
        });

        foreach (CAchievement achievement in achievements)
        {
            GameObject entry = CreateEntry(m_AchievementTemplate, "Achievement_" + achievement.uid);

            SetText(entry, "TxtTitle", CDralaviaLocaManager.GetInstance().Get(achievement.TitleLocaId));
            SetText(entry, "TxtDescription", CDralaviaLocaManager.GetInstance().Get(achievement.DescriptionLocaId));
            SetText(entry, "TxtProgress", GetProgressText(achievement));

            Button claimButton = CUnityUtils.FindScript<Button>(entry, "btn_Claim");
            if (claimButton != null)
            {
                // Puts the uid into the button's name, which later comes back as the event
                // identifier of its release.
                claimButton.name = CLAIM_BUTTON_PREFIX + achievement.uid;
                // Shown only for rank 0, i.e. done but not yet claimed.
                claimButton.gameObject.SetActive(achievement.IsDone && !achievement.IsClaimed);
                // Registers the copied button with the screen so its release reaches
                // OnUGuiButtonReleased.
                GuiScreens[0].SetupCallbackReceiver(claimButton);
            }
            SetChildActive(entry, "ImgClaimed", achievement.IsClaimed);
        }
    }

    private static int GetListRank(CAchievement _achievement)
    {
        // Example: done and unclaimed gives 0, claimed gives 2, anything else (still open) gives
        // 1.
        if (_achievement.IsDone && !_achievement.IsClaimed)
        {
            return 0;
        }
        return _achievement.IsClaimed ? 2 : 1;
    }

    private static int GetSortIndex(CAchievement _achievement)
    {
        return _achievement.achievementInfo != null ? _achievement.achievementInfo.sortIndex : int.MaxValue;
    }

    /// <summary>
    /// The first condition not yet completed, e.g. "3/10" or "30%"; empty when all are completed.
    /// </summary>
    private static string GetProgressText(CAchievement _achievement)
    {
        foreach (CAchievementCondition condition in _achievement.GetConditions())
        {
            if (condition.ConditionCompleted)
            {
                continue;
            }
            if (condition.IsPercentage)
            {
                // Floors the fraction, e.g. Percentage 0.456 becomes 45.6 and shows "45%".
                return Mathf.FloorToInt(condition.Percentage * 100f) + "%";
            }
            if (condition.HasProgress)
            {
                return condition.CurProgress + "/" + condition.MaxProgress;
            }
            // A condition with neither a percentage nor a count shows its own formatted text.
            return condition.FormattedText;
        }
        return string.Empty;
    }

    /// <summary>
    /// Each collection with its items: owned items show their count, missing ones are greyed.
    /// </summary>
    private void FillCollections()
    {
        foreach (CInventoryCollection collection in CInventoryManager.Instance.Collections)
        {
            GameObject entry = CreateEntry(m_CollectionTemplate, "Collection_" + collection.CollectionId);
            SetText(entry, "TxtTitle", CDralaviaLocaManager.GetInstance().Get(collection.TitleLocaId));
            SetText(entry, "TxtDescription", CDralaviaLocaManager.GetInstance().Get(collection.DescriptionLocaId));

            List<CInventoryItemDescription> items = CInventoryManager.Instance.GetItemsForCollection(collection.CollectionId);
            int owned = 0;
            // Item i fills the slots "ImgItem_i" and "TxtItemCount_i"; slots the template lacks
            // are skipped by the null checks.
            for (int i = 0; i < items.Count; i++)
            {
                int count = CInventoryManager.Instance.Inventory.GetItemCount(items[i].Id);
                if (count > 0)
                {
                    // Counts distinct owned items, not amounts: owning 3 of 5 items gives "3/5"
                    // whatever their counts.
                    owned++;
                }

                Image icon = CUnityUtils.FindScript<Image>(entry, "ImgItem_" + i);
                if (icon != null)
                {
                    icon.sprite = CCollectableSpriteInfo.GetInstance().GetCollectableSprite(items[i].Id, false);
                    icon.color = count > 0 ? Color.white : Color.grey;
                }
                SetText(entry, "TxtItemCount_" + i, count.ToString());
            }
            SetText(entry, "TxtProgress", owned + "/" + items.Count);
        }
    }

    private GameObject CreateEntry(GameObject _template, string _name)
    {
        GameObject entry = (GameObject)Object.Instantiate(_template);
        entry.name = _name;
        // Parents the copy next to the template in the same panel; false keeps the template's
        // local layout values instead of its world position.
        entry.transform.SetParent(_template.transform.parent, false);
        entry.SetActive(true);
        m_Entries.Add(entry);
        return entry;
    }

    private static void SetText(GameObject _entry, string _name, string _text)
    {
        // A missing child leaves the entry unchanged.
        Text text = CUnityUtils.FindScript<Text>(_entry, _name);
        if (text != null)
        {
            text.text = _text;
        }
    }

    private static void SetChildActive(GameObject _entry, string _name, bool _bActive)
    {
        GameObject child = CUnityUtils.FindGameObject(_entry, _name);
        if (child != null)
        {
            child.SetActive(_bActive);
        }
    }
}

/*
 * Shows one inventory collection: its item icons, its reward icons and a collect button that is
 * enabled only while every item is owned. Start builds both lists once from the assigned
 * Collection and then refreshes. Later refreshes run in Update after SetGuiStateDirty, so several
 * dirty calls in one frame cost a single refresh. The refresh dims missing items to half alpha and
 * shows counts for owned ones.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HorseFarm;

// - = CLASS ========================================================
public class CGuiInventoryCollection : MonoBehaviour {
  public CCMonoBehaviour.CGuiResourceList ResourceList;
  public CCMonoBehaviour.CGuiResourceList RewardList;
  public Button CollectButton;
  public Text TitleTextBox;

  [HideInInspector]
  private CInventoryCollection m_Collection;
  private bool m_bGuiStateDirty = false;
  /// <summary>
  /// Each icon is paired with its item id so that a refresh can query the inventory.
  /// </summary>
  private List<KeyValuePair<int, CGuiResourceIcon>> m_Icons = new List<KeyValuePair<int, CGuiResourceIcon>>();

  public CInventoryCollection Collection { get { return m_Collection; }
                                           set { m_Collection = value; } }

  public void Start() {
    // Without a collection, Start builds nothing and skips the first refresh.
    if (Collection == null) {
      return;
    }

    TitleTextBox.text = CDralaviaLocaManager.GetInstance().Get(Collection.TitleLocaId);

    List<HorseFarm.CInventoryItemDescription> Items = CInventoryManager.Instance.GetItemsForCollection(Collection.CollectionId);
    foreach (CInventoryItemDescription Item in Items) {
      CGuiResourceIcon Icon = ResourceList.AddResourceIcon(Item);
      m_Icons.Add(new KeyValuePair<int, CGuiResourceIcon>(Item.Id, Icon));
    }

    Text CollectButtonText = CUnityUtils.FindScript<Text>(CollectButton.gameObject, "Text", true);
    CollectButtonText.text = CDralaviaLocaManager.GetInstance().Get(800003);
    // The button starts disabled; UpdateGui enables it once no item is missing.
    CollectButton.interactable = false;

    for (int i = 0; i < Collection.Reward.GetNumRows(); ++i) {
      CResourceTable.CTableRow Reward = Collection.Reward.GetRow(i);
      RewardList.AddResourceIcon(Reward);
    }

    UpdateGui();
  }

  public void SetGuiStateDirty() {
    m_bGuiStateDirty = true;
  }

  public void Update() {
    if (m_bGuiStateDirty) {
      m_bGuiStateDirty = false;
      
      UpdateGui();
    }
  }

  private void UpdateGui() {
    // Set if any collection item is absent from the inventory; it decides the button state below.
    bool bAnyMissing = false;
    foreach (KeyValuePair<int, CGuiResourceIcon> Entry in m_Icons) {
      CGuiResourceIcon Icon = Entry.Value;
      
      if (!CInventoryManager.Instance.Inventory.HasItem(Entry.Key)) {
        bAnyMissing = true;
        
        CanvasRenderer[] Renderers = CUnityUtils.GetScripts<CanvasRenderer>(Icon.gameObject);
        foreach (CanvasRenderer Renderer in Renderers) {
          Renderer.SetAlpha(0.5f);
        }
        
        Icon.SetText(string.Empty);
      } else {
        CanvasRenderer[] Renderers = CUnityUtils.GetScripts<CanvasRenderer>(Icon.gameObject);
        foreach (CanvasRenderer Renderer in Renderers) {
          Renderer.SetAlpha(1.0f);
        }
        
        int ItemCount = CInventoryManager.Instance.Inventory.GetItemCount(Entry.Key);
        Icon.SetText("x" + ItemCount);
      }
    }
    
    // Writes interactable only when the value changes.
    if (bAnyMissing && CollectButton.interactable) {
      CollectButton.interactable = false;
    } else if (!bAnyMissing && !CollectButton.interactable) {
      CollectButton.interactable = true;
    }
  }

  /// <summary>
  /// Checks the inventory directly instead of the button state; it returns true when there are no
  /// icons.
  /// </summary>
  public bool HasAllItems() {
    bool bHasItems = true;
    foreach (KeyValuePair<int, CGuiResourceIcon> Entry in m_Icons) {
      CGuiResourceIcon Icon = Entry.Value;
      
      if (!CInventoryManager.Instance.Inventory.HasItem(Entry.Key)) {
        bHasItems = false;
      }
    }
    
    return bHasItems;
  }
}

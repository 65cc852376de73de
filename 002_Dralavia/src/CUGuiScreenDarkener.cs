using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// A panel that is meant to darken the background behind a panel. The darkener will display
/// as long as it is <code>Enabled</code>, it is the lowest element on the canvas draw order
/// and the Screen is the topmost Screen.
/// <br /><br />
/// The component must be on a UI element derived from Graphic.
/// 
/// It is important that all Darkeners reside on the same level in the Hierarchy, otherwise
/// it might not work correctly. All other UI elements shouldn't reside on the same level as
/// Darkeners.
/// </summary>
public class CUGuiScreenDarkener : MonoBehaviour {

    // PRIVATE
    /// <summary> Is darkener enabled (script). This presumes that the darkener (can be used multiple times in a scene) gets controlled through script.
    /// <br />True by default, as the darkener should be enabled by default when creating the UI using Unity's GUI tools. </summary>
    private bool m_bDarkenerEnabled;

    // COMPONENTS AND STATES (PRIVATE)
    private Graphic m_Graphics;

    // PROTECTED & PRIVATE STATIC
    /// <summary> List of all currently instantiated Darkeners in the scene. </summary>
    private static List<CUGuiScreenDarkener> s_Darkeners = new List<CUGuiScreenDarkener>(8);

    #region PUBLIC ACCESSORS & MUTATORS
    
    /// <summary> Is darkener enabled (script). This presumes that the darkener (can be used multiple times in a scene) gets controlled through script.
    /// <br />True by default, as the darkener should be enabled by default when creating the UI using Unity's GUI tools. </summary>
    public bool DarkenerEnabled {
        get { return m_bDarkenerEnabled;  }
    }
    
    /// <summary> Gets the flag signalling whether or not this screen darkener is currently drawn.
    /// This is independent of whether the darkener itself is enabled, and only changes automatically
    /// when this screen darkener is the top active darkener for the scene. </summary>
    public bool RendererEnabled {
        get { return m_Graphics.enabled; }
    }
    
    /// <summary> List of all active Darkeners in the scene. </summary>
    public List<CUGuiScreenDarkener> Darkeners {
        // Returns the shared static list itself, not a copy, so callers that change it change the
        // order used by every darkener.
        get { return s_Darkeners;  }
    }

    #endregion

    #region MonoBehaviour callbacks
    
    /// <summary>
    /// Initializes component variables and handles initial enabling/activity.
    /// </summary>
    protected void Awake() {
        m_Graphics = GetComponent<Graphic>();
        // Starts hidden. Only LateUpdate decides whether the graphic is drawn.
        m_Graphics.enabled = false;
    }

    private void AddDarkener() {
        if(!s_Darkeners.Contains(this)) {
            s_Darkeners.Add(this);
        }
    }
    
    private void RemoveDarkener() {
        // Remove is a no-op when this darkener is absent, so disabling twice is harmless.
        if(s_Darkeners.Count > 0) {
            s_Darkeners.Remove(this);
        }
    }

    private void SortDarkeners() {
        // Ascending order puts the darkener that should show at the end of the list, which
        // _PostUpdate reads as the top.
        CUnityUtils.InsertionSort(s_Darkeners, SortDarkeners);
    }

    /// <summary>
    /// Handles enabled state. Adds this darkener to the list of darkeners.
    /// </summary>
    protected void OnEnable() {
        m_bDarkenerEnabled = true;
        AddDarkener();
    }

    /// <summary>
    /// Handles enabled state. Removes this darkener from the list of darkeners.
    /// </summary>
    protected void OnDisable() {
        m_bDarkenerEnabled = false;
        RemoveDarkener();
    }

    /// <summary>
    /// Sorts darkeners by depth.
    /// </summary>
    /// <param name="_l">left operand for comparison.</param>
    /// <param name="_r">right operand for comparison.</param>
    /// <returns>-1 if left less or in other way less important than right, 0 if equal or irrelevant (shouldn't happen in our case), 1 if left greater or more important than right</returns>
    private static int SortDarkeners(CUGuiScreenDarkener _l, CUGuiScreenDarkener _r) {
        // sort handling for very specific instance cases
        if(_l != null && _r == null) {
            return 1;
        }
        if(_l == null && _r != null) {
            return -1;
        }
        if(_l == null && _r == null) {
            return 0;
        }
        
        // don't sort disabled darkeners - doesn't matter where they'll be (lose their race)
        if(_l.m_bDarkenerEnabled && !_r.m_bDarkenerEnabled) {
            return 1; // we want enabled colors to be in front in the list, that's easier to handle later
        }
        if(!_l.m_bDarkenerEnabled && _r.m_bDarkenerEnabled) {
            return -1;
        }
        
        // get canvas references
        Canvas lC = _l.GetCanvas();
        Canvas rC = _r.GetCanvas();
        
        // check canvas draw order
        if(lC.sortingOrder > rC.sortingOrder) {
            return 1;
        } else if(lC.sortingOrder < rC.sortingOrder) {
            return -1;
        } else {
            // same canvas; check depth
            float lDepth = _l.transform.GetSiblingIndex();
            float rDepth = _r.transform.GetSiblingIndex();
            // A smaller depth draws earlier, i.e. further back, and ranks higher, so the darkener
            // below its sibling panels wins.
            if(lDepth < rDepth) {
                return 1;
            } else if(lDepth > rDepth) {
                return -1;
            } else {
                return 0; // same depth on the same canvas means darkener order doesn't matter. keep things equal. (compl. unlikely)
            }
        }
    }
    
    public Canvas GetCanvas() {
        return m_Graphics.canvas;
    }
    
    public int Depth {
        get { return m_Graphics.depth;  }
    }

    /// <summary> Updates whether this darkener is drawn, depending on whether it is
    /// the topmost enabled and visible darkener. </summary>
    void LateUpdate() {
        _PostUpdate();
    }

    #endregion
    
    private void _PostUpdate() {
        bool shouldBeTopDarkener = false;
        // Every darkener re-sorts the shared list each frame, so with n darkeners the list is
        // sorted n times per frame.
        SortDarkeners();
        
        // is top darkener?
        if(s_Darkeners.Count > 0) {
            // Only the last entry may draw. That entry still hides itself if its object is
            // inactive or scaled near zero, and then no darkener shows that frame.
            CUGuiScreenDarkener topMostDarkener = s_Darkeners[s_Darkeners.Count - 1];
            if(topMostDarkener == this) {
                shouldBeTopDarkener = true;
            } else {
                shouldBeTopDarkener = false;
            }
        }
        
        // enabled and visible?
        bool isEnabled = false;
        if(shouldBeTopDarkener && m_bDarkenerEnabled && enabled && gameObject.activeInHierarchy) {
            // Treats a near-zero x scale, such as a panel scaled in from 0, as invisible.
            if(transform.lossyScale.x > 0.01f) { // slight offset for imprecision
                isEnabled = true;
            }
        }
        
        // execute
        if(isEnabled) {
            m_Graphics.enabled = true;
        } else {
            m_Graphics.enabled = false;
        }
        
    }

}

/*
 * Base MonoBehaviour for overhead GUI elements: Enabled toggles the GameObject, and Unity's
 * per-frame Update forwards to the virtual OnUpdate.
 */
using Dralavia;
using UnityEngine;
using UnityEngine.UI;

public class COverheadElement : MonoBehaviour
{
    public string ElementId;

    public bool Enabled
    {
        set { gameObject.SetActive(value); }
        get { return gameObject.activeSelf; }
    }

    public virtual void OnAddToGui(CUGuiScreen _Screen)
    {
    }

    public void Update()
    {
        OnUpdate();
    }

    public virtual void OnUpdate()
    {
    }
}

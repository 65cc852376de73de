/*
 * MonoBehaviour tying an entity to its scene object. It computes claim, particle and floor
 * positions from the model root and forwards hits and overhead button presses to the entity. It
 * also owns the entity's overhead GUI elements, stored in insertion order with an id lookup. Any
 * add, remove or progress bar change marks the layout dirty, and the next OnUpdate shows only the
 * newest element, or none while a progress bar is visible. Subclasses override GetModelRoot and
 * the OnInit, OnInternAwake and OnInternDestroy hooks, and two static flags turn on editor gizmos
 * for anchor positions and grid footprint.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[System.Reflection.Obfuscation(Exclude = true)]
public class CVisual : MonoBehaviour, ISyncTarget
{
    /// <summary>
    /// When set, OnDrawGizmos marks the claim and particle positions; the flag is shared by all
    /// visuals.
    /// </summary>
    public static bool DrawClaimIconPosition;

    /// <summary>
    /// When set, OnDrawGizmos outlines the grid footprint of stationary visuals.
    /// </summary>
    public static bool DrawSize;

    public enum EAttachPosition
    {
        CLAIM_POSITION = 0,
        FLOOR_POSITION,
        PARTICLE_POSITION
    }

    public CEntity Entity
    {
        get { return m_Entity; }
        set { m_Entity = value; }
    }

    public bool OverheadUIDirty
    {
        get { return m_bOverheadUIDirty; }
        set { m_bOverheadUIDirty = value; }
    }

    public Vector3 OffsetClaim
    {
        get { return m_vOffsetClaim; }
        set { m_vOffsetClaim = value; }
    }

    public Vector3 OffsetParticle
    {
        get { return m_vOffsetParticle; }
        set { m_vOffsetParticle = value; }
    }


    public virtual Vector3 GetClaimPosition()
    {
        GameObject modelroot = GetModelRoot();
        Transform t = modelroot.transform;

        // The offset is rotated with the model root, so it follows the model's orientation. A root
        // at (10, 0, 5) turned 90 degrees about Y with offset (1, 0, 0) gives (10, 0, 4).
        return t.position + t.rotation * m_vOffsetClaim;
    }

    public virtual Vector2 GetClaimPosition2D()
    {
        GameObject modelroot = GetModelRoot();
        Transform t = modelroot.transform;

        Vector3 pos = t.position + t.rotation * m_vOffsetClaim;
        // The 2D position drops the height, taking x and z.
        return new Vector2(pos.x, pos.z);

    }

    public virtual Vector3 GetParticlePosition()
    {
        GameObject modelroot = GetModelRoot();
        Transform t = modelroot.transform;

        return t.position + t.rotation * m_vOffsetParticle;
    }

    public virtual Vector3 GetFloorCenterPosition()
    {
        GameObject modelroot = GetModelRoot();
        Transform t = modelroot.transform;

        return t.position;
    }

    public virtual void OnInit()
    {
    }


    /// <summary>
    /// The base returns this object, so offsets and visibility apply to it unless a subclass
    /// returns a child model.
    /// </summary>
    public virtual GameObject GetModelRoot()
    {
        // Overridden
        return gameObject;
    }

    public void SetVisible(bool _Visible)
    {
        GetModelRoot().SetActive(_Visible);
    }

    public COverheadElement AddOverheadElement(string _elementId, string _prefab)
    {
        COverheadElement element = null;
        // An id that is already present returns the existing element and ignores _prefab.
        if (!m_overheadElementsById.TryGetValue(_elementId, out element))
        {
            element = CMainGUI.Instance.CreateOverheadElement(_prefab, this, _elementId);

            CIsoPositionSyncer isoSync = element.GetComponent<CIsoPositionSyncer>();
            isoSync.SyncToVisual = this;
            isoSync.Sync();

            // New elements start disabled; RearrangeOverheadUI decides which one is shown.
            element.Enabled = false;

            m_overheadElements.Add(_elementId);
            m_overheadElementsById[_elementId] = element;
        }

        m_bOverheadUIDirty = true;
        return element;
    }

    public COverheadElement AddOverheadElement(string _elementId, COverheadElement _element)
    {
        CDralaviaDebug.Assert(_element != null, "Called AddOverheadElement for " + _elementId + " with an NULL OverheadElement");

        // If the id is taken, _element is returned but neither registered nor synced, and the
        // stored element stays.
        if (!m_overheadElementsById.ContainsKey(_elementId))
        {
            CIsoPositionSyncer isoSync = _element.GetComponent<CIsoPositionSyncer>();
            isoSync.SyncToVisual = this;
            isoSync.Sync();

            _element.Enabled = false;

            m_overheadElements.Add(_elementId);
            m_overheadElementsById[_elementId] = _element;
        }

        m_bOverheadUIDirty = true;
        return _element;
    }

    /// <summary>
    /// Scans the ordered id list and returns the element stored for a match, or null when the id is
    /// unknown.
    /// </summary>
    public COverheadElement GetOverheadElement(string _elementId)
    {
        if (m_overheadElements.Count <= 0)
        {
            return null;
        }
        foreach (string uid in m_overheadElements)
        {
            if (uid == _elementId)
            {
                return m_overheadElementsById[uid];
            }
        }

        return null;
    }

    public void RemoveOverheadElement(string _elementId)
    {
        if (!m_overheadElementsById.ContainsKey(_elementId))
        {
            return;
        }

        // The element is removed from both collections before its GameObject is destroyed, so the
        // next rearrangement no longer sees it.
        COverheadElement element = m_overheadElementsById[_elementId];
        m_overheadElementsById.Remove(_elementId);
        m_overheadElements.Remove(_elementId);

        UnityEngine.GameObject.Destroy(element.gameObject);

        m_bOverheadUIDirty = true;
    }

    /// <summary>
    /// Unregisters only when _element is the instance stored under _elementId. It detaches the
    /// position syncer but leaves the GameObject to the caller. It returns false for an unknown id
    /// or a different instance.
    /// </summary>
    public bool RemoveOverheadElement(string _elementId, COverheadElement _element)
    {
        if (!m_overheadElementsById.ContainsKey(_elementId))
        {
            return false;
        }

        COverheadElement element = m_overheadElementsById[_elementId];
        if (_element == element)
        {
            CIsoPositionSyncer isoSync = element.GetComponent<CIsoPositionSyncer>();
            isoSync.SyncToVisual = null;

            m_overheadElementsById.Remove(_elementId);
            m_overheadElements.Remove(_elementId);
            m_bOverheadUIDirty = true;

            return true;
        }

        return false;
    }

    public void AddParticle(string _particleId, string _prefab, EAttachPosition _attachPosition)
    {
        CDralaviaDebug.Log("Todo spawn particles?");
    }

    public void RemoveParticle(string _particleId)
    {
        // Unknown ids are ignored.
        if (!m_particlesById.ContainsKey(_particleId))
        {
            return;
        }

        GameObject particle = m_particlesById[_particleId];
        m_particlesById.Remove(_particleId);
        m_particles.Remove(_particleId);

        GameObject.Destroy(particle);
    }

    public void SetHasProgressBarVisible(bool _Visible)
    {
        m_bProgressBarVisible = _Visible;
        m_bOverheadUIDirty = true;
    }

    /// <summary>
    /// For ids [a, b, c] without a progress bar, only c is enabled; with a progress bar, all three
    /// are disabled.
    /// </summary>
    private void RearrangeOverheadUI()
    {
        if (m_bProgressBarVisible)
        {        // Hide all Overhead GUI Elements (in case of Upgrading or Building)
            for (int i = 0; i < m_overheadElements.Count; i++)
            {
                string uid = m_overheadElements[i];
                m_overheadElementsById[uid].Enabled = false;
            }
        }
        else
        {       // Display the last Overhead GUI Element (most recently placed) only
            for (int i = 0; i < m_overheadElements.Count; i++)
            {
                string uid = m_overheadElements[i];
                bool visible = (i == (m_overheadElements.Count - 1));
                m_overheadElementsById[uid].Enabled = visible;
            }
        }
    }


    public virtual void OnUpdate()
    {
        // Layout changes are applied at most once per OnUpdate call, however many adds or removes
        // happened before it.
        if (m_bOverheadUIDirty)
        {
            RearrangeOverheadUI();
            m_bOverheadUIDirty = false;
        }

    }

    /// <summary>
    /// Called when a selectable object was clicked/hit, called from outside - e.g. in CSelectionManager to forward to entity
    /// </summary>
    /// <param name="_HitInfo">Structure that was built from CSelectionManager, contains all information what was hit and where.</param>
    public void OnHitReleased(ref RaycastHit _HitInfo)
    {
        // Let Entity handle the response. Entity tells the Actor to walk, tells the GUI to open management menu, ....
        m_Entity.OnHitReleased(ref _HitInfo);
    }

    public void OnOverheadButtonPressed(string _ElementId, Selectable _Button)
    {
        CDralaviaDebug.Log("CVisual::OnOverheadButtonPressed: " + _ElementId);
        if (m_Entity != null)
        {
            m_Entity.OnOverheadButtonPressed(_ElementId, _Button);
        }
    }



    /// <summary>
    /// Normal Unity Function called when the editor renders the scene to the screen or some debug view
    /// </summary>
    public virtual void OnDrawGizmos()
    {
        // A cyan sphere marks the claim position and a yellow one the particle position, each with
        // radius 5.
        if (DrawClaimIconPosition)
        {
            Color oldColor = Gizmos.color;
            Gizmos.color = Color.cyan;
            Gizmos.DrawSphere(GetClaimPosition(), 5f);
            Gizmos.color = Color.yellow;
            Gizmos.DrawSphere(GetParticlePosition(), 5.0f);
            Gizmos.color = oldColor;
        }

        if (DrawSize)
        {
            Color oldColor = Gizmos.color;
            Gizmos.color = Color.cyan;
            GameObject obj = GameObject.Find("TileMap");
            if (obj == null)
            {
                CDralaviaDebug.LogError("tilemap error");
                return;
            }

            // Only stationary visuals have a grid footprint; other visuals draw nothing here.
            CVisualStationary visual = this as CVisualStationary;
            if (visual != null)
            {
                tk2dTileMap tileMap = (tk2dTileMap)obj.GetComponent<tk2dTileMap>();
                Vector3 sizeTile = tileMap.data.tileSize;
                Vector3 deltaX = tileMap.TileXDelta;
                Vector3 deltaY = tileMap.TileYDelta;
                // Half of TileXDelta minus TileYDelta, added to the tile center of the grid
                // position, gives the corner the outline starts from.
                Vector3 delta = deltaX - deltaY;
                delta /= 2.0f;

                // Flipped visuals swap which size axis scales which tile direction. Size (2, 3)
                // scales deltaX by 2 and deltaY by 3 normally, but deltaY by 2 and deltaX by 3
                // when flipped.
                if (visual.Flipped)
                {
                    deltaY *= visual.Size.x;
                    deltaX *= visual.Size.y;
                }
                else
                {
                    deltaX *= visual.Size.x;
                    deltaY *= visual.Size.y;
                }

                Vector3[] tilePositions = new Vector3[4];
                tilePositions[0] = tileMap.GetTileCenterPosition(visual.GridPosition.x, visual.GridPosition.y);
                tilePositions[0] += delta;

                // The four corners are walked in order, so the four lines close into a
                // parallelogram.
                tilePositions[1] = tilePositions[0] - deltaX;
                tilePositions[2] = tilePositions[0] - deltaX + deltaY;
                tilePositions[3] = tilePositions[0] + deltaY;

                Gizmos.DrawLine(tilePositions[0], tilePositions[1]);
                Gizmos.DrawLine(tilePositions[1], tilePositions[2]);
                Gizmos.DrawLine(tilePositions[2], tilePositions[3]);
                Gizmos.DrawLine(tilePositions[3], tilePositions[0]);
            }

            Gizmos.color = oldColor;
        }
    }

    /// <summary>
    /// Normal Unity Function called when the editor renders the scene to the screen or some debug view.
    /// only called for selected objects
    /// </summary>
    public virtual void OnDrawGizmosSelected()
    {
    }

    private void Awake()
    {
        OnInternAwake();
    }

    /// <summary>
    /// Overhead elements that are still registered are deactivated and destroyed with the visual.
    /// Elements unregistered through the instance overload are not touched.
    /// </summary>
    public void OnDestroy()
    {
        for (int i = 0; i < m_overheadElements.Count; ++i)
        {
            string uid = m_overheadElements[i];
            COverheadElement element = m_overheadElementsById[uid];
            if (element != null)
            {
                element.gameObject.SetActive(false);
                GameObject.Destroy(m_overheadElementsById[uid].gameObject);
            }
        }
        // The subclass hook runs after the overhead elements are cleaned up.
        OnInternDestroy();
    }

    public virtual void OnInternAwake()
    {
        // Overridden
    }

    public virtual void OnInternDestroy()
    {
        // Overridden
    }

    /// <summary>
    /// Both string methods return the entity's detailed string.
    /// </summary>
    public string ToStringDetailed()
    {
        return m_Entity.ToStringDetailed();
    }

    public string ToInfoString()
    {
        return m_Entity.ToStringDetailed();
    }

    /// <summary>
    /// Serialized, so the offsets can be set per object in the Unity inspector. Both default to
    /// zero, which places the anchors at the model root.
    /// </summary>
    [SerializeField]
    protected Vector3 m_vOffsetClaim = new Vector3(0.0f, 0.0f, 0.0f);
    [SerializeField]
    protected Vector3 m_vOffsetParticle = new Vector3(0.0f, 0.0f, 0.0f);
    private Dictionary<string, COverheadElement> m_overheadElementsById = new Dictionary<string, COverheadElement>();
    /// <summary>
    /// Keeps insertion order, so the last entry is the newest and is the one RearrangeOverheadUI
    /// shows. It must hold the same ids as m_overheadElementsById.
    /// </summary>
    private List<string> m_overheadElements = new List<string>();
    private Dictionary<string, GameObject> m_particlesById = new Dictionary<string, GameObject>();
    private List<string> m_particles = new List<string>();
    /// <summary>
    /// Set through Entity. OnHitReleased requires it to be set, while OnOverheadButtonPressed skips
    /// forwarding when it is null.
    /// </summary>
    protected CEntity m_Entity;
    private bool m_bOffsetParticleCalculated = false;
    private bool m_bProgressBarVisible = false;
    private bool m_bOverheadUIDirty = false;
}

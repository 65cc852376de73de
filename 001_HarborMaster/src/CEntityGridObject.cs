/*
 * Gives a map entity a grid placement that it saves and loads, lets it be previewed at a new place
 * before that place is committed, and lets it claim and release cells on a CGrid. Reads and writes
 * of the placement go through CurrentGridPlacement. That property uses the move-mode preview while
 * one exists and the committed placement otherwise. DoPlacement flips and snaps the visual, copies
 * the values, and marks the entity dirty and calls OnPosChanged only for committed writes. A move
 * starts with EnableMovedPos and ends with either PlaceOnGrid, which commits it, or
 * RevertMovedPos, which discards it.
 */
using UnityEngine;
using System;

/// <summary>
/// Base class of an entity objects which uses grid placement on the map.
/// </summary>
public class CEntityGridObject : CEntity
{
    //Konstruktor
    public CEntityGridObject()
    {
    }

    #region entity serialization
    public override CSerializedEntity Serialize()
    {
        // The grid-specific container is created here and passed down as its base type, so every
        // override in the chain fills the same object.
        var serializedObject = new CSerializedGridEntity();
        CSerializedEntity _pSerializedObject = serializedObject;

        OnSerializeEntityInto(ref _pSerializedObject);

        return _pSerializedObject;
    }

    protected override void OnSerializeEntityInto(ref CSerializedEntity _data)
    {
        // The type test is also false for null, so a null argument throws here instead of failing
        // in the base call.
        if (!(_data is CSerializedGridEntity))
        {
            throw new GameConfigException("CEntityGridObject OnSerialize => Object is not of Type CSerializedGridEntity or NULL !");
        }
        base.OnSerializeEntityInto(ref _data);

        var serializedObject = _data as CSerializedGridEntity;

        // A destroyed entity keeps the container's default grid fields.
        if(!IsDestroyed)
        {
            serializedObject.flipped = m_GridPlacement.Flipped;
            serializedObject.gridPos = m_GridPlacement.GridPosition;
        }
    }

    //Objekt auslesen, Stats und Position werden einmalig beim Laden einer Speicherdatei zugewiesen
    public override void OnDeSerialize(CSerializedEntity _data)
    {
        if (!(_data is CSerializedGridEntity))
        {
            throw new GameConfigException("CEntityGridObject OnDeSerialize => Object is not of Type CSerializedGridEntity or NULL !");
        }
        base.OnDeSerialize(_data);

        var serializedObject = _data as CSerializedGridEntity;

        if (!IsDestroyed)
        {
            // This goes through DoPlacement, which sets dirty whenever the loaded value differs
            // from the default Invalid position, so the flag is cleared afterwards.
            GridPlacement = new CEntityGridPlacement(serializedObject.gridPos, serializedObject.flipped);
        }
        dirty = false;
    }
    #endregion //entity serialization

    //Backwards compatibility - but the game doesn't contain any premium entities: just don't use it.
    public virtual bool IsPremium { get { return DescriptionContainer.Description.IsPremium; } }
    /// <summary>
    /// While a move preview exists, this reports the preview's flip and not the committed one.
    /// </summary>
    public bool EntityFlipped { get { return CurrentGridPlacement.Flipped; } }

    public CVisualGridObject VisualGridObject { get { return m_Visual as CVisualGridObject; } set { m_Visual = value; } }
    public Vector2 Size
    {
        get
        {
            // Visuals that are not CVisualStationary, and a missing visual, give a zero size.
            var vis = m_Visual as CVisualStationary;
            if(vis != null)
            {
                return vis.Size;
            }
            return Vector2.zero;
        }
    }

    public bool IsPlacedOnGrid { get { return m_bPlacedOnGrid; } set { m_bPlacedOnGrid = value; } }

    #region moving grid pos
    protected CEntityGridPlacement m_MoveModePlacement;
    protected bool m_bPlacedOnGrid;
    public bool HasMovedPosChanged()
    {
        if (m_MoveModePlacement == null)
        {
            return false;
        }

        // This compares the preview against the committed placement, by flip and then by position.
        return m_MoveModePlacement.HasChanged(m_GridPlacement);
    }

    //Eine SGridPos kopieren zur Vorschaufigur
    public void EnableMovedPos()
    {
        if (m_MoveModePlacement == null)
        {
            // GridPlacement returns a clone, so later preview writes change only this copy and
            // leave m_GridPlacement alone.
            m_MoveModePlacement = GridPlacement;
        }
    }
    public bool RevertMovedPos()
    {
        if (HasMovedPosChanged())
        {
            // The preview is dropped first, so the self-assignment below reads and writes the
            // committed placement and moves the visual back to it. No dirty flag is set because
            // the values are unchanged. An unchanged preview is left active.
            m_MoveModePlacement = null;
            GridPosition = GridPosition;
            return true;
        }
        return false;
    }
    #endregion

    #region grid placement
    protected CEntityGridPlacement m_GridPlacement = new CEntityGridPlacement();
    /// <summary>
    /// Setting the position keeps the current flip.
    /// </summary>
    public SGridPos GridPosition { get { return CurrentGridPlacement.GridPosition; } set { CurrentGridPlacement = new CEntityGridPlacement(value, CurrentGridPlacement.Flipped); } }

    protected bool m_bUseEntityGrid = true;
    public void Flip()
    {
        CurrentGridPlacement = new CEntityGridPlacement(CurrentGridPlacement.GridPosition, !CurrentGridPlacement.Flipped);
    }
    public CEntityGridPlacement GridPlacement
    {
        get
        {
            // A clone is returned because changing the stored object directly would skip
            // DoPlacement, so no visual update, dirty flag or OnPosChanged would follow.
            return CurrentGridPlacement.Clone();
        }
        set
        {
            CurrentGridPlacement = value;
        }
    }

    internal CEntityGridPlacement CurrentGridPlacement
    {
        get
        {
            if (m_MoveModePlacement != null)
            {
                return m_MoveModePlacement; 
            }
            return m_GridPlacement;
        }

        set
        { 
            if (m_MoveModePlacement != null)
            {
                DoPlacement(ref m_MoveModePlacement, ref value, false);
            }
            else
            {
                DoPlacement(ref m_GridPlacement, ref value, true);
            }
        }
    }

    /// <summary>
    /// The visual is updated even when the stored values do not change. The reference comparison
    /// with m_GridPlacement holds only when committed state is written, so preview moves never call
    /// OnPosChanged.
    /// </summary>
    void DoPlacement(ref CEntityGridPlacement _storeInto, ref CEntityGridPlacement _source, bool _bMarkDirty)
    {
        if(VisualGridObject != null)
        {
            if (VisualGridObject.Flipped != _source.Flipped)
            {
                VisualGridObject.Flip();
            }

            SnapToGrid(CTerrainManager.Instance.Terrain.Grid.TileMap, _source.GridPosition);
        }

        if (_storeInto.HasChanged(_source))
        {
            _storeInto.Flipped = _source.Flipped;
            _storeInto.GridPosition = _source.GridPosition;

            if (_bMarkDirty)
            {
                dirty = true;
            }
            if (m_GridPlacement.Equals(_storeInto))
            {
                if (_bMarkDirty)
                {
                    OnPosChanged();
                }
            }
        }
    }

    public void ForEachGridPos(Action<SGridPos> _Action)
    {
        var at = GridPosition;

        // Fractional sizes round up, for example 2.5 by 1 visits 3 by 1 cells. Width and height
        // are not swapped for flip, and positions that fail IsGridPosValid are skipped.
        var width = Mathf.CeilToInt(Size.x);
        var height = Mathf.CeilToInt(Size.y);
        for(int x = 0; x < width; x++)
        {
            for(int y = 0; y < height; y++)
            {
                var pos = new SGridPos(GridPosition);
                at.x = pos.x + x;
                at.y = GridPosition.y + y;
                if (CTerrain.IsGridPosValid(at))
                {
                    _Action(at);
                }
            }
        }
    }

    public virtual void SnapToGrid(tk2dTileMap _TileMap, SGridPos _Pos)
    {
        var visual = VisualGridObject;
        if (visual != null)
        {
            visual.SnapToGrid(_TileMap, _Pos);
        }
    }

    public virtual void OnPosChanged()
    {
    }

    #endregion

    #region Convenience accessor
    /// <summary>
    /// Returns null while no terrain is assigned.
    /// </summary>
    public CGrid Grid { get { if (m_Terrain != null) { return m_Terrain.Grid; } return null; } }
    #endregion

    #region Callbacks

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

    public virtual void OnGridChanged()
    {
    }

    public override void FromDescription(CEntityDescriptionContainer _Description)
    {
        //Init the entity from the factory
        base.FromDescription(_Description);

        m_DescriptionContainer = _Description;

        var description = m_DescriptionContainer.Description;
        if(description.Producers != null)
        {
            // One producer is fetched or created for each description entry, keyed by its type id.
            for(int i = 0; i < description.Producers.Length; i++)
            {
                var producer = GetOrCreateProducer(description.Producers[i].m_TypeId);
                producer.FromDescription(description.Producers[i]);
            }
        }
    }

    public override void OnDeInit()
    {
        base.OnDeInit();

        if (m_Visual != null)
        {
            // The object is deactivated first because Destroy takes effect only at the end of the
            // frame.
            m_Visual.gameObject.SetActive(false);
            GameObject.Destroy(m_Visual.gameObject);
        }
    }

    public virtual void RemoveFromGrid(CGrid _Grid)
    {
        // Every tile is scanned rather than only the footprint, so each cell that references this
        // entity is cleared, whatever placement was stored.
        for (int i = 0; i < _Grid.TileMap.width; i++)
        {
            for (int j = 0; j < _Grid.TileMap.height; j++)
            {
                if (_Grid.EntityGrid[i, j] == this)
                {
                    _Grid.EntityGrid[i,j] = null;
                    _Grid.RemoveTileFlag(i, j, CGrid.EMapFlags.Building | CGrid.EMapFlags.AlwaysWalkable);
                }
            }
        }
    }

    public virtual bool PlaceOnGrid(CGrid _Grid, SGridPos _GridPos, bool _flipped)
    {
        var visual = VisualGridObject;
        CDralaviaDebug.Assert(visual != null);

        int sizex = Mathf.RoundToInt(Size.x);
        int sizey = Mathf.RoundToInt(Size.y);

        // The footprint turns with the entity's current flip and not with the _flipped argument.
        // For example, a 3 by 2 entity that is flipped takes 2 columns and 3 rows.
        if (EntityFlipped)
        {
            int tmp = sizex;
            sizex = sizey;
            sizey = tmp;
        }

        if (m_bUseEntityGrid)
        {
            for (int j = 0; j < sizey; j++)
            {
                for (int i = 0; i < sizex; i++)
                {
                    var x = i + _GridPos.x;
                    var y = j + _GridPos.y;
                    if (_Grid.EntityGrid[x, y] == null)
                    {
                        _Grid.EntityGrid[x, y] = this;
                        _Grid.AddTileFlag(x, y, CGrid.EMapFlags.Building );
                    }
                    else
                    {
                        // The method returns false at the first occupied cell. A cell that this
                        // entity already holds also returns false, but without logging.
                        if (_Grid.EntityGrid[x, y] != this)
                        {
                            CDralaviaDebug.LogError("GridPos locked!");
                        }
                        return false;
                    }
                }
            }
        }

        // Logs a warning when the preview differs from the target that is being committed.
        if (m_MoveModePlacement != null && m_MoveModePlacement.HasChanged(new CEntityGridPlacement(_GridPos, _flipped)))
        {
            CDralaviaDebug.LogError(@"### ### ### WARNING: Different Positions in MovedPos and PlaceEntity !!!!!");
        }

        // The preview is cleared before the assignment, so the write reaches m_GridPlacement and
        // marks the entity dirty.
        m_MoveModePlacement = null;
        GridPlacement = new CEntityGridPlacement(_GridPos, _flipped);

        return true;
    }

    public override string ToString()
    {
        var description = DescriptionContainer.Description;

        return description.m_Name + " uid:" + uid;
    }

    public override string ToStringDetailed()
    {
        var description = DescriptionContainer.Description;

        // During a move this prints the preview position.
        return description.m_Name + " uid:" + uid + " id:" + description.m_Id + " at [" + GridPosition.x + "," + GridPosition.y + "]";
    }

    #endregion
}

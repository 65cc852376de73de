/*
 * Special character whose grid walk is stopped when its visual is created and started in PostInit
 * at speed 0.65. It switches between a walk animation and a random idle loop as the grid mover
 * changes state. PostInit also puts its CCashHorseProducer back into production if that producer
 * is inactive or claimed. Clicking empty ground restarts the walk, and a drop only plays a sound.
 */
using UnityEngine;
using HarborMaster;

/// <summary>
/// CEntityCashHorse
/// walks along its grid way.
/// can not be clicked or dragged.
/// </summary>
public class CEntityCashHorse : CEntityCharacterSpecial
{
    /// <summary>
    /// Serialize
    /// </summary>
    public override CSerializedEntity Serialize()
    {
        CSerializedCharacter returnData = (CSerializedCharacter)base.Serialize();
        return returnData;
    }

    public override void OnDeSerialize(CSerializedCharacter _data)
    {
        base.OnDeSerialize(_data);
    }

    /// <summary>
    /// Does nothing when there is no grid mover; otherwise sets the fixed speed before starting the
    /// way.
    /// </summary>
    private void StartGridMover()
    {
        if (GridMover != null)
        {
            GridMover.m_fMoveSpeed = 0.65f;
            GridMover.StartWay();
        }
    }

    /// <summary>
    /// Starts the walk, makes the visual visible and then makes sure the producer runs.
    /// </summary>
    public override void PostInit()
    {
        base.PostInit();
        StartGridMover();
        VisualCharacter.SetVisible(true);
        EnsureProducerRunning();
    }

    /// <summary>
    /// A producer that is inactive or already claimed is put through inactive, ready and restart in
    /// that order; a producer in any other state is left alone.
    /// </summary>
    private void EnsureProducerRunning()
    {
        CCashHorseProducer producer = GetProducerOrNull<CCashHorseProducer>();
        if (producer != null)
        {
            if (producer.IsInactiveCore || producer.IsClaimed)
            {
                producer.SetInactive();
                producer.SetReadyForProduction();
                producer.Restart();
            }
        }
    }

    private void EnsureProducerDisabled()
    {
        CCashHorseProducer producer = GetProducerOrNull<CCashHorseProducer>();
        if (producer != null)
        {
            producer.SetInactive();
        }
    }

    public override void CreateVisualObject()
    {        
        base.CreateVisualObject();
        //GridMover should not moving at startup
        this.m_GridMover.StopWay();
    }

    public override void OnDeInit()
    {        
        base.OnDeInit();
    }

    public override void OnPostDeserializedGameDoneChilds()
    {
        base.OnPostDeserializedGameDoneChilds();
    }    
    
    public override bool IsCurrentlyClickable()
    {
        return false;
    }

    public override bool IsCurrentlyDraggable()
    {
        return false;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();
        if (!m_bIsInitialized)
        {
            return;
        }
    }

    public override void OnClickUp()
    {
        base.OnClickUp();
    }

    protected override void OnGridMoverStateChanged(CCharacterGridMover.eSTATE _newState)
    {
        // Only MOVE_WAY plays the walk animation; every other state falls back to the idle set.
        if(_newState == CCharacterGridMover.eSTATE.MOVE_WAY)
        {
            CAnimSetDefinition animDef = new CAnimSetDefinition();
            animDef.m_sAnimList.Add("walk");
            animDef.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
            VisualCharacter.PlayAnimationSet(animDef);
        }
        else
        {
            PlayDefaultIdleSet();
        }
    }

    /// <summary>
    /// Loops through the five idle clips, picking them at random.
    /// </summary>
    public override void PlayDefaultIdleSet()
    {
        CAnimSetDefinition animDef = new CAnimSetDefinition();
        animDef.m_sAnimList.Add("idle_1");
        animDef.m_sAnimList.Add("idle_2");
        animDef.m_sAnimList.Add("idle_3");
        animDef.m_sAnimList.Add("idle_4");
        animDef.m_sAnimList.Add("idle_5");
        animDef.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP;
        VisualCharacter.PlayAnimationSet(animDef);
    }

    protected override void OnEmptyClick(CEntity _entity)
    {
        // A click that hit no entity restarts the walk.
        if (_entity == null)
        {
            StartGridMover();
        }
    }

    public override void OnDragStart()
    {
        base.OnDragStart();
    }

    public override bool TestDropValid(CEntity _dstEntity)
    {
        // No drop target is ever valid for this character.
        return false;
    }

    public override void OnDragTraceEnd(SGridPos gridPos)
    {
        base.OnDragTraceEnd(gridPos);
    }

    public override void ProcessDropOn(CEntityStationary _dropOn, bool _bFromManager)
    {
        // A drop only plays the drop sound; no placement happens.
        PlayDropSound(false);
    }

    public override string ToStringDetailed()
    {
        return base.ToStringDetailed();
    }
} // end ... class CEntityCashHorse

/*
 * Manager singleton, registered and unregistered through the manager lifecycle, that can lock the
 * 2D camera onto an entity. Setting CameraTarget turns camera scrolling off, and clearing it turns
 * scrolling back on. While a target is set, every manager update moves the camera to the entity's
 * visual position, using world x and z as the camera's 2D coordinates.
 */
using Dralavia;
using UnityEngine;

public class CTutorialManager: CDralaviaManagerBase
{
    private CEntity m_CameraTarget;

    // --- enums / const / fields -------------------------------------------
    private static CTutorialManager s_Instance;
    public CTutorialManager()
    : base()
    {}

    // --- properties ---------------------------------------------------
    public CEntity  CameraTarget
    {
        get{ return this.m_CameraTarget;}
        // Any non-null target disables scrolling; assigning null re-enables it.
        set
        {
            if(value != null)
                CCamera2DSmooth.Instance.ActivatedScrolling = false;
            else
                CCamera2DSmooth.Instance.ActivatedScrolling = true;

            this.m_CameraTarget = value;
        }
    }

    // --- factory methods / accessors --------------------------------------
    public static CTutorialManager Instance
    {
        get
        {
            return s_Instance;
        }
    }

    // ------------------------------------------------------------

    protected override void OnAddManager()
    {
        base.OnAddManager();
        s_Instance = this;
    }

    protected override void OnRemoveManager()
    {
        base.OnRemoveManager();
        s_Instance = null;
    }

    public void Clear()
    {
        // Writes the field directly and bypasses the setter, so ActivatedScrolling keeps its
        // current value.
        this.m_CameraTarget = null;
    }

    protected override void OnUpdateManager(float aTimeElapsed)
    {
        base.OnUpdateManager(aTimeElapsed);

        // Repeated every update so the camera follows the entity if it moves.
        if(CameraTarget != null)
        {
            // temporally fix: camera must be switched off (while tutorial phase is active) 
            CCamera2DSmooth.Instance.SetCameraPosition(
                new Vector2(
                    this.CameraTarget.VisualTransform.position.x,
                    this.CameraTarget.VisualTransform.position.z
                )
            );
        }
    }
}

/*
 * Fades a UI hierarchy by writing one computed alpha into the color of each Graphic on this object
 * and, when recursive, on its descendants. Four alpha inputs, each shaped by its usage mode, are
 * multiplied into a target, and the current alpha steps toward it by the Speed fraction per
 * evaluation. In immediate mode an evaluation runs only from an Alpha setter; otherwise LateUpdate
 * runs one every frame.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[ExecuteInEditMode]
public class CUGuiFadeHelper : MonoBehaviour
{
    /// <summary>
    /// Chooses how one alpha input enters the product: as is, as one minus the value, or replaced
    /// by 1 so it has no effect.
    /// </summary>
    public enum EUsage
    {
        NORMAL,
        REVERSED,
        IGNORE
    };

    [SerializeField] private EUsage    m_Usage0          = EUsage.NORMAL;
    [SerializeField] private EUsage    m_Usage1          = EUsage.NORMAL;
    [SerializeField] private EUsage    m_Usage2          = EUsage.NORMAL;
    [SerializeField] private EUsage    m_Usage3          = EUsage.NORMAL;
    [SerializeField] private bool      m_ImmediateMode;
    [SerializeField] private bool      m_AdjustRaycast;
    [SerializeField] private float     m_Alpha0          = 1.0f;
    [SerializeField] private float     m_Alpha1          = 1.0f;
    [SerializeField] private float     m_Alpha2          = 1.0f;
    [SerializeField] private float     m_Alpha3          = 1.0f;
    [SerializeField] private float     m_fSpeed          = 0.1f;
    [SerializeField] private bool      m_Recursive       = true;
    /// <summary>
    /// Last alpha written to the hierarchy and the start point of each lerp step; the -1 start
    /// always differs from the first result, so the first evaluation always pushes a value.
    /// </summary>
    private float                      m_CurrentAlpha    = -1.0f;

    // Properties -----------------------------------------------------------------------------------------------------
    public bool ImmediateMode
    {
        get { return m_ImmediateMode; }
        set { m_ImmediateMode = value; }
    }


    public float Speed
    {
        get { return m_fSpeed; }
        // Clamped because it is the lerp fraction per evaluation: 0 freezes the fade and 1 jumps
        // straight to the target.
        set { m_fSpeed = Mathf.Clamp( value, 0.0f, 1.0f ); }
    }

    public bool AdjustRaycast
    {
        get { return m_AdjustRaycast; }
        set { m_AdjustRaycast = value; }
    }

    public bool Recursive
    {
        get { return m_Recursive; }
        set { m_Recursive = value; }
    }

    public EUsage Usage0
    {
        get { return m_Usage0; }
        set { m_Usage0 = value; }
    }

    public EUsage Usage1
    {
        get { return m_Usage1; }
        set { m_Usage1 = value; }
    }

    public EUsage Usage2
    {
        get { return m_Usage2; }
        set { m_Usage2 = value; }
    }

    public EUsage Usage3
    {
        get { return m_Usage3; }
        set { m_Usage3 = value; }
    }

    public float Alpha0
    {
        get { return m_Alpha0; }
        set
        {
            m_Alpha0 = value;
            // Evaluates at once only in immediate mode; otherwise the next LateUpdate picks up the
            // new value.
            UpdateAlphaValue( m_ImmediateMode );
        }
    }


    public float Alpha1
    {
        get { return m_Alpha1; }
        set
        {
            m_Alpha1 = value;
            UpdateAlphaValue( m_ImmediateMode );
        }
    }


    public float Alpha2
    {
        get { return m_Alpha2; }
        set
        {
            m_Alpha2 = value;
            UpdateAlphaValue( m_ImmediateMode );
        }
    }


    public float Alpha3
    {
        get { return m_Alpha3; }
        set
        {
            m_Alpha3 = value;
            UpdateAlphaValue( m_ImmediateMode );
        }
    }


    private void UpdateAlphaValue( bool _ImmediateMode )
    {
        if ( !_ImmediateMode )
        {
            return;
        }

        float OldAlpha = m_CurrentAlpha;

        float Alpha0 = m_Alpha0;
        if ( m_Usage0 == EUsage.REVERSED )
        {
            Alpha0 = 1.0f - m_Alpha0;
        }
        else if ( m_Usage0 == EUsage.IGNORE )
        {
            Alpha0 = 1.0f;
        }

        float Alpha1 = m_Alpha1;
        if ( m_Usage1 == EUsage.REVERSED )
        {
            Alpha1 = 1.0f - m_Alpha1;
        }
        else if ( m_Usage1 == EUsage.IGNORE )
        {
            Alpha1 = 1.0f;
        }

        float Alpha2 = m_Alpha2;
        if ( m_Usage2 == EUsage.REVERSED )
        {
            Alpha2 = 1.0f - m_Alpha2;
        }
        else if ( m_Usage2 == EUsage.IGNORE )
        {
            Alpha2 = 1.0f;
        }

        float Alpha3 = m_Alpha3;
        if ( m_Usage3 == EUsage.REVERSED )
        {
            Alpha3 = 1.0f - m_Alpha3;
        }
        else if ( m_Usage3 == EUsage.IGNORE )
        {
            Alpha3 = 1.0f;
        }

        // Example: Alpha0 0.8 NORMAL, Alpha1 0.3 REVERSED (0.7), Alpha2 and Alpha3 IGNORE gives
        // 0.8 * 0.7 * 1 * 1 = 0.56.
        m_CurrentAlpha = Alpha0 * Alpha1 * Alpha2 * Alpha3;
        

        // With Speed 0.1, from -1 toward 1 the steps are -0.8 (snapped to 0 below), then 0.1,
        // 0.19, 0.271, until a step reaches 0.95 and snaps to 1.
        m_CurrentAlpha = Mathf.Lerp( OldAlpha, m_CurrentAlpha, Speed );

        // Snapping ends the lerp's endless approach, so the fade reaches exactly 0 or 1 and later
        // calls stop changing the value.
        if ( m_CurrentAlpha >= 0.95f )
        {
            m_CurrentAlpha = 1.0f;
        }
        if ( m_CurrentAlpha <= 0.05f )
        {
            m_CurrentAlpha = 0.0f;
        }

        // Skipping the walk when nothing moved means a settled fade does no per-frame tree
        // traversal.
        if ( !Mathf.Approximately( m_CurrentAlpha, OldAlpha ) )
        {
            UpdateAlpha( transform, this, 0 );
        }
    }

    private void UpdateAlpha( Transform _Parent, CUGuiFadeHelper _This, int _RecursionDepth )
    {
        // Depth 0 is this helper's own object; deeper, another helper owns that subtree, so the
        // walk stops there without descending.
        if ( _RecursionDepth > 0 )
        {
            // Check for another FadeHelper a childof that one. Don't update if this is the case.
            CUGuiFadeHelper F = _Parent.GetComponent<CUGuiFadeHelper>();
            if ( F != null )
            {
                return;
            }
        }

        Graphic C = _Parent.GetComponent<Graphic>();
        if ( C != null )
        {
            var Color = C.color;
            // Only alpha is replaced; the Graphic's RGB is kept.
            Color.a = m_CurrentAlpha;
            C.color = Color;

            // Set the raycast, if this should adjust hit rates:
            if ( m_AdjustRaycast )
            {
                // The CIgnoreRaycast component is added on first need and kept; raycasts are
                // enabled only above 0.95 alpha.
                var Ignore = C.GetComponent<CIgnoreRaycast>();
                if ( Ignore == null )
                {
                    Ignore = C.gameObject.AddComponent<CIgnoreRaycast>();
                }

                Ignore.RaycastEnabled = ( m_CurrentAlpha > 0.95f );
            }
        }

        // Without recursion only this object's own Graphic is faded.
        if ( m_Recursive )
        {
            for ( int i = 0; i < _Parent.childCount; i++ )
            {
                Transform T = _Parent.transform.GetChild( i );
                if ( ( T != null ) && ( T.gameObject != null ) )
                {
                    UpdateAlpha( T, _This, _RecursionDepth + 1 );
                } //if ( ( T != null ) )
            } //for ( int i = 0; i < _Parent.childCount; i++ )
        } //    if ( m_Recursive )
    } //private void UpdateAlpha( Transform _Parent, CUGuiFadeHelper _This, int _RecursionDepth )


    public void LateUpdate()
    {
        if ( !m_ImmediateMode )
        {
            // Passing true forces an evaluation every frame in non-immediate mode.
            UpdateAlphaValue( true );
        }
    } // public void LateUpdate()


    /// <summary>
    /// Every helper adds itself in Awake and removes itself in OnDestroy.
    /// </summary>
    private static HashSet<CUGuiFadeHelper> s_FadeHelpers = new HashSet<CUGuiFadeHelper>();
    public static HashSet<CUGuiFadeHelper> FadeHelpers
    {
        get { return s_FadeHelpers; }
    }

	// Lifecycle ------------------------------------------------------------------------------------------------------
	public void Awake()
	{
        if ( CDralaviaAppInfo.IsInEditor() )
        {
            // In the editor the fade starts from fully opaque instead of -1.
            m_CurrentAlpha = 1.0f;
        }
        s_FadeHelpers.Add( this );
	} // void Awake()


    public void OnDestroy()
    {
        s_FadeHelpers.Remove( this );
    }
    
}

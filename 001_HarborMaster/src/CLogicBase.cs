/*
 * Base logic that finds its scene root object by name when started and destroys it when ended,
 * unless m_ManualUnload is set.
 */
using UnityEngine;

public class CLogicBase : CLogic
{
    protected GameObject m_LogicSceneRoot;
    protected bool m_ManualUnload;

    protected bool PlayPopupSound
    {
        get;
        set;
    }

    public override void OnLoad()
    {
        base.OnLoad();
        PlayPopupSound = true;
    }

    public override void OnStart()
    {
        base.OnStart();

        // Example: Scene "LoadingScreen" looks up "SceneRoot_LoadingScreen".
        m_LogicSceneRoot = GameObject.Find( "SceneRoot_" + Scene );
    }
        
    public override void OnEnd()
    {
        base.OnEnd();

        if( !m_ManualUnload )
        {
            GameObject.Destroy( m_LogicSceneRoot );
        }
    }
}

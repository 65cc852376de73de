using System;
using UnityEngine;

/**
 * Description:
 * Provides access to the current Camera-Combiner and
 * holds camera-combiner global variables like Camera-Combiner-Name
 **/
public class CameraCombinerHandler
{
    // static variables: 
    // ---------------------
    private static Camera ms_Camera;
    /// <summary>
    /// Looked up by CameraCombinerName on first use and again once destroyed; while none is found,
    /// every forwarding method below does nothing.
    /// </summary>
    private static ICameraCombiner m_Combiner;
    // Camera-Combiner
    private static String m_CameraCombinerName = "CCameraCombiner";
    /// <summary>
    /// Name of the game object whose combiner the handler looks up.
    /// </summary>
    public static String CameraCombinerName { get { return CameraCombinerHandler.m_CameraCombinerName; } set { CameraCombinerHandler.m_CameraCombinerName = value; } }
    
    // static accessor:
    // ---------------------

    // Camera
    public static Camera Camera
    {
        get
        {
            return CameraCombinerHandler.ms_Camera; //only use this directly at editor time
        }
    }

    // Combiner
    private static ICameraCombiner Combiner
    {
        get
        {
            if ((CameraCombinerHandler.m_Combiner as UnityEngine.Object) == null)
            {
                GameObject lCombinerObject = GameObject.Find(CameraCombinerHandler.m_CameraCombinerName);
                if (lCombinerObject != null)
                {
                    CameraCombinerHandler.m_Combiner = lCombinerObject.GetComponent<CCameraCombiner>();
                }
            }
            return CameraCombinerHandler.m_Combiner;
        }
    }
    
    // static functions:
    // ---------------------
    public static void RegisterCamera(Camera _Camera)
    {
        // Each forwarder drops the call silently when no combiner exists, so callers need no null
        // check of their own.
        ICameraCombiner lCombiner = CameraCombinerHandler.Combiner;
        if (lCombiner != null)
        {
            lCombiner.RegisterCamera(_Camera);
        }
        
    }
    public static void DeregisterCamera(Camera _Camera)
    {
        ICameraCombiner lCombiner = CameraCombinerHandler.Combiner;
        if (lCombiner != null)
        {
            lCombiner.DeregisterCamera(_Camera);
        }
    }
    //--------------------------    
    // Rendering
    //--------------------------    
    public static void EnableRendering(bool _bEnable)
    {
        ICameraCombiner lCombiner = CameraCombinerHandler.Combiner;
        if (lCombiner != null)
        {
            lCombiner.EnableRendering(_bEnable);            
        }
    }
    //--------------------------
    // Fading
    //--------------------------
    public static void SetFadeValue(float _Fade)
    {
        // Passed through unchanged; this class applies no range check to the fade value.
        ICameraCombiner lCombiner = CameraCombinerHandler.Combiner;
        if (lCombiner != null)
        {
            lCombiner.SetFadeValue(_Fade);
        }
    }
}

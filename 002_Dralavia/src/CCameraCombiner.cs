/*
 * Draws a list of registered cameras itself instead of letting Unity render them. LateUpdate
 * disables them each frame. OnRenderImage forwards to a renderer chosen per platform in Awake.
 * That renderer draws each eligible camera into one of two screen-sized render textures, published
 * globally as _CamTex and _CamTex2. It then blits the camera shader material, with _Fade set, to
 * the destination. Cameras are kept sorted by ascending depth, which sets their render order. A
 * fade close to 0 or 1 skips rendering one of the two groups.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;


public class CCameraCombiner : MonoBehaviour, ICameraCombiner
{
	public List<Camera> CamsToCombine { get { return m_CamsToCombine; } set{m_CamsToCombine = value;} }
    List<Camera> m_CamsToCombine = new List<Camera>();

    /// <summary>
    /// While positive, each render call returns early and decrements it.
    /// </summary>
    int m_FrameSkip;
	RenderTexture m_LastValidSource;
	RenderTexture m_LastValidSource2;
	/// <summary>
	/// Cleared when the first texture is newly created and set once any eligible camera has been
	/// processed. The final blit happens only while it is set.
	/// </summary>
	bool m_bTargetTextureValid = false;
	bool m_bTargetTextureValid2 = false;
	bool m_bInitialized = false;
	Action<RenderTexture, RenderTexture> m_Renderer;

	//fade effect
	public float m_Fade;
    Shader m_Shader;
    Material m_Material;
	/// <summary>
	/// Static, so it is shared by every combiner. Emptying the list turns it off, and only
	/// EnableRendering turns it back on.
	/// </summary>
	static bool m_bRenderActive = true;
	/// <summary>
	/// Taken from Screen when the class is initialised. Only the Android path refreshes it, when it
	/// recreates the first texture.
	/// </summary>
	static Vector2 m_ScreenSize = new Vector2(Screen.width,Screen.height);

	public static Vector2 ScreenSize
	{
		get
		{
			return m_ScreenSize;
		}
	}

	void OnApplicationQuit()
    {

    }
    void Awake()
    {
        // iPhone players get the iOS renderer; every other platform uses the Android renderer.
        m_Shader = Shader.Find("dralavia/CameraShader");
        m_Material = new Material(m_Shader);

        if (Application.platform == RuntimePlatform.IPhonePlayer)
		{
			CDralaviaDebug.Log("Camera system set to: iOS renderer");
			m_Renderer = OnRenderImageIOS;
		}
	    else
		{
			CDralaviaDebug.Log("Camera system set to: Android renderer");
			m_Renderer = OnRenderImageAndroid;
		}

        m_Fade = 0.5f;
    }

    void OnEnable()
    {

    }
	IEnumerator OnFinishedRenderingEverything()
	{
		yield return new WaitForEndOfFrame();
	}
    //-------------------------------------------------------------------------------
    void LateUpdate()
    {
		StartCoroutine(OnFinishedRenderingEverything());

        //disable all cams
        for (int i = 0; i < m_CamsToCombine.Count; ++i)
        {
            Camera cam = m_CamsToCombine[i];
            if (cam != null && cam.gameObject.activeInHierarchy)
                cam.enabled = false;
        }
        if (!m_bInitialized)
        {
			enabled = false;
			enabled = true;
			m_bInitialized = true;
        }
    }

    void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
		if( m_Renderer != null)
			m_Renderer(source, destination);
    }

	void OnRenderImageAndroid(RenderTexture source, RenderTexture destination)
	{
		if (m_FrameSkip > 0)
		{
			--m_FrameSkip;
			return;
		}

		// Recreates a texture whenever it is missing or no longer matches the screen size, using a
		// 24-bit depth buffer. The warning is logged only when an existing texture is replaced.
		if (m_LastValidSource == null || m_LastValidSource.width != Screen.width || m_LastValidSource.height != Screen.height)
		{
			//avoid to many log messages
			if(m_LastValidSource != null)
			{
				CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
			}
			m_ScreenSize = new Vector2(Screen.width,Screen.height);
			m_LastValidSource = new RenderTexture(Screen.width, Screen.height, 24);
		}

		if (m_LastValidSource2 == null || m_LastValidSource2.width != Screen.width || m_LastValidSource2.height != Screen.height)
		{
			//avoid to many log messages
			if(m_LastValidSource2 != null)
			{
				CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
			}
			m_LastValidSource2 = new RenderTexture(Screen.width, Screen.height, 24);
		}

		// Runs on first creation and again whenever the texture has been lost. Each time it sets
		// point filtering, republishes the global shader name and marks the texture as expected to
		// be restored.
		if (!m_LastValidSource.IsCreated())
        {
			m_LastValidSource.antiAliasing = 1;
			m_LastValidSource.filterMode = FilterMode.Point;
			m_LastValidSource.SetGlobalShaderProperty("_CamTex");
            m_LastValidSource.Create();
			m_LastValidSource.MarkRestoreExpected();
			m_bTargetTextureValid = false;
        }

        if (!m_LastValidSource2.IsCreated())
        {
            m_LastValidSource2.antiAliasing = 1;
            m_LastValidSource2.filterMode = FilterMode.Point;
			m_LastValidSource2.SetGlobalShaderProperty("_CamTex2");
            m_LastValidSource2.Create();
			m_LastValidSource2.MarkRestoreExpected();
			m_bTargetTextureValid2 = false;
        }

		// Ensures both textures are discarded exactly once, right before the first eligible camera
		// renders this frame.
		bool useRenderTexture = false;
		if (m_bRenderActive)
		{
			for (int i = 0; i < m_CamsToCombine.Count; ++i)
			{
				Camera cam = m_CamsToCombine[i];
				// Cameras whose mask includes layer 8 are skipped. Those that include layer 9 draw
				// into the second texture; all others draw into the first.
				if (cam != null && cam.gameObject.activeInHierarchy && (cam.cullingMask & (1 << 8)) == 0)
				{
					if (!useRenderTexture)
					{
						m_LastValidSource.DiscardContents();
						m_LastValidSource2.DiscardContents();
					}


					if ((cam.cullingMask & (1 << 9)) == 0)
					{
						// A fade of 0.999 or more skips the first group, and 0.001 or less skips
						// the second.
						if (m_Fade < 0.999f)
						{
							cam.targetTexture = m_LastValidSource;
							cam.Render();
						}
					}
					else
					{
						if (m_Fade > 0.001f)
						{
							cam.targetTexture = m_LastValidSource2;
							cam.Render();
						}
					}
					// The target is reset so the camera does not keep drawing into the texture.
					cam.targetTexture = null;
					useRenderTexture = true;
					m_bTargetTextureValid = true;
				}
			}
		}

		if (m_bTargetTextureValid)
		{
			m_Material.SetFloat("_Fade", m_Fade);
			// Blits with a null source, so the output comes from the material and the global
			// textures.
			Graphics.Blit(null, destination, m_Material);
		}

	}

	/// <summary>
	/// Same flow as the Android path, with three differences: a 16-bit depth buffer, no discard
	/// before rendering, and no restore marking or screen size update.
	/// </summary>
	void OnRenderImageIOS(RenderTexture source, RenderTexture destination)
	{
		if (m_FrameSkip > 0)
		{
			--m_FrameSkip;
			return;
		}

		if (m_LastValidSource == null || m_LastValidSource.width != Screen.width || m_LastValidSource.height != Screen.height)
		{
			//avoid to many log messages
			if(m_LastValidSource != null)
			{
				CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
			}
			m_LastValidSource = new RenderTexture(Screen.width, Screen.height, 16);
		}

		if (m_LastValidSource2 == null || m_LastValidSource2.width != Screen.width || m_LastValidSource2.height != Screen.height)
		{
			//avoid to many log messages
			if(m_LastValidSource2 != null)
			{
				CDralaviaDebug.LogWarning("Recreated camera target due to resolution change, this should not happen often!");
			}
			m_LastValidSource2 = new RenderTexture(Screen.width, Screen.height, 16);
		}

		//render first part
		if (!m_LastValidSource.IsCreated())
		{
			m_LastValidSource.antiAliasing = 1;
			m_LastValidSource.filterMode = FilterMode.Point;
			m_LastValidSource.SetGlobalShaderProperty("_CamTex");
			m_LastValidSource.Create();
			m_bTargetTextureValid = false;
		}

		//render second part
		if (!m_LastValidSource2.IsCreated())
		{
			m_LastValidSource2.antiAliasing = 1;
			m_LastValidSource2.filterMode = FilterMode.Point;
			m_LastValidSource2.SetGlobalShaderProperty("_CamTex2");
			m_LastValidSource2.Create();
			m_bTargetTextureValid2 = false;
		}

		if (m_bRenderActive)
		{
			for (int i = 0; i < m_CamsToCombine.Count; ++i)
			{
				Camera cam = m_CamsToCombine[i];
				if (cam != null && cam.gameObject.activeInHierarchy && (cam.cullingMask & (1 << 8)) == 0)
				{
					if ((cam.cullingMask & (1 << 9)) == 0)
					{
						//first part of the screen
						if (m_Fade < 0.999f)
						{
							cam.targetTexture = m_LastValidSource;
							cam.Render();
						}
					}
					else
					{
						//second part of the screen
						if (m_Fade > 0.001f)
						{
							cam.targetTexture = m_LastValidSource2;
							cam.Render();
						}
					}
					cam.targetTexture = null;
					m_bTargetTextureValid = true;
				}
			}
		}
		if (m_bTargetTextureValid)
		{
			m_Material.SetFloat("_Fade", m_Fade);
			Graphics.Blit(null, destination, m_Material);
		}
	}

	/// <summary>
	/// Equal references compare as 0, and a null camera sorts before any non-null one.
	/// </summary>
	static int CompareCameraDepths(Camera lhs, Camera rhs)
    {
        if (lhs == rhs)
            return 0;
        if (lhs == null)
            return -1;
        if (rhs == null)
            return 1;
        return lhs.depth.CompareTo(rhs.depth);
    }

	public void RegisterCamera(Camera camera)
    {
        // Duplicates are ignored, and the list is re-sorted by depth after every call.
        if (!m_CamsToCombine.Contains(camera))
        {
            m_CamsToCombine.Add(camera);
        }

        m_CamsToCombine.Sort(CompareCameraDepths);
    }

	public void DeregisterCamera(Camera camera)
    {
        m_CamsToCombine.Remove(camera);

        //no cams registered
        if (m_CamsToCombine.Count == 0)
        {
            // RegisterCamera does not turn rendering back on.
            m_bRenderActive = false;
        }
    }

    public void EnableRendering(Boolean _bEnableRendering)
    {
        if (m_bRenderActive != _bEnableRendering)
        {
            m_bRenderActive = _bEnableRendering;
        }
    }

	public void SetFadeValue(float _Fade)
    {
        m_Fade = _Fade;
    }
}

/*
 * Loads an additive scene of building visual templates and keeps them in a dictionary keyed by
 * building path, for CEntityFactory to clone. PreloadVisuals starts the load and stores the
 * callback. Update, ticked by the factory, notices completion, registers each child of the scene's
 * root object under the buildings prefix, deactivates it, sets the terrain layer, and waits one
 * update before invoking the callback. Paths that were not preloaded are loaded from Resources on
 * first request and cached under the same root.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.SceneManagement;

public class CEntityFactoryPreloader
{
    static readonly string m_PreloadedVisualsGameObjectRootName = "Preloaded_Visuals";

    private GameObject							m_PreloadedVisualsRoot;
    private readonly Dictionary<string, GameObject>
                                                m_PreloadedVisuals = new Dictionary<string, GameObject>();
    private int 								m_numPreloadedVisuals;
    private AsyncOperation 						m_asyncOp;

    private Action								m_OnPreloadingFinishedCallback;

    public AsyncOperation PreloadVisuals(Action _OnPreloadingFinishedCallback)
    {
        CDralaviaDebug.Log("PreloadVisuals()");
        m_OnPreloadingFinishedCallback = _OnPreloadingFinishedCallback;

        m_asyncOp = SceneManager.LoadSceneAsync(m_PreloadedVisualsGameObjectRootName, LoadSceneMode.Additive);
        return m_asyncOp;
    }

    public void Update()
    {
        if ( m_asyncOp != null && m_asyncOp.isDone )
        {
            // Clearing the operation first makes registration run once per load.
            m_asyncOp = null;
            RegisterPreloadedVisuals();
        }
    }

    void RegisterPreloadedVisuals()
    {
        m_PreloadedVisualsRoot = GameObject.Find(m_PreloadedVisualsGameObjectRootName);
        CDralaviaDebug.Assert(m_PreloadedVisualsRoot != null, "Preloaded Visuals Root GameObject is missing: " + m_PreloadedVisualsGameObjectRootName);
        m_PreloadedVisuals.Clear();
        foreach (Transform c in m_PreloadedVisualsRoot.transform)
        {
            GameObject go = c.gameObject;

            // Keys are the buildings prefix plus the object name and must match the requested path
            // case-sensitively.
            string path = CEntityFactory.m_BuildingsPrefix + go.name;
            m_PreloadedVisuals[path] = go;
            m_numPreloadedVisuals++;

            go.SetActive(false);
            CUnityUtils.SetLayerRecursive(go, CRGlobals.TerrainLayer);
        }

        // Invoking the callback is deferred by one update through the timer manager.
        CTimerManager.Instance.AddWaitForUpdates("WaitForFinishPreloading", 1, _ =>
        {
            FinishPreloading();
        });
    }

    private void FinishPreloading()
    {
        CDralaviaDebug.Log($"Finished Preloading {m_numPreloadedVisuals} visual prefabs");
        m_OnPreloadingFinishedCallback();
    }

    private GameObject GetPreloadedVisualOrNull(string _visualPath)
    {
        GameObject preloadedGo = null;
        // On a miss, TryGetValue leaves preloadedGo null.
        m_PreloadedVisuals.TryGetValue(_visualPath, out preloadedGo);
        return preloadedGo;
    }

    public GameObject GetPreloadedVisual(string _visualPath)
    {
        var preloadedGo = GetPreloadedVisualOrNull(_visualPath);

        if (preloadedGo == null)
        {
            // VisualPath not preloaded! (case sensitive)
            var prefab = (GameObject) Resources.Load(_visualPath);
            var go = GameObject.Instantiate(prefab);
            if (go == null)
            {
                throw new GameConfigException("CreateBuildingVisual(): "+_visualPath+" not found: "+prefab+" "+go);
            }
            go.name = prefab.name;
            go.SetActive(false);

            CUnityUtils.SetLayerRecursive(go, CRGlobals.TerrainLayer);
            // Parenting under the root requires RegisterPreloadedVisuals to have run, since it
            // sets m_PreloadedVisualsRoot.
            go.transform.parent = m_PreloadedVisualsRoot.transform;
            m_PreloadedVisuals[_visualPath] = go;
            preloadedGo = go;
        }
        return preloadedGo;
    }
}

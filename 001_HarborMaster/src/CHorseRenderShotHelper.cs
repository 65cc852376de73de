/*
 * Renders horse models offscreen into sprites. Awake instantiates one hidden model per breed under
 * "RenderShot/Horses" and points a disabled camera at a RenderTexture sized like m_DefaultTex.
 * RequestShot returns a sprite at once, backed by a copy of the default texture, and queues a
 * request; requests with an equal type and outfit share one sprite through a reference count.
 * Update runs a state machine: after a frame delay it shows one model, lets the camera render for
 * a frame and reads the result into that sprite's texture. FreeShot queues releases, which
 * DoFreeingShots applies while idle, destroying any texture whose count reaches zero.
 */
using System.Collections.Generic;
using UnityEngine;

using Dralavia;
using System;

public class CHorseRenderShotHelper : MonoBehaviour {

  /// <summary>
  /// One shot request: the breed, the outfit to render, the sprite handed to callers, and how many
  /// callers share it.
  /// </summary>
  private class CAction
  {
    public CRTypes.EHorseType eType = CRTypes.EHorseType.NONE;
    public CVisualHorseOutfit Outfit = null;
    public Sprite sprite = null;
    public int refCount = 0;
  }

  /// <summary>
  /// DO_NOTHING waits and applies releases, PREPARE_SHOT sets up the next request, SHOT lets the
  /// camera render one frame, and POST_SHOT reads the result back.
  /// </summary>
  private enum eSTATE
  {
    DO_NOTHING,
    PREPARE_SHOT,
    SHOT,
    POST_SHOT
  }

  /// <summary>
  /// Number of idle frames counted down before a queued shot starts, and before the debug shots.
  /// </summary>
  private const int REQUEST_DBG_DELAY = 20;

  public Texture2D m_DefaultTex = null;
  private Sprite m_DefaultSprite = null;

  private GameObject m_HorseDest = null;
  private Camera m_Camera = null;
  public RenderTexture m_RenderTex = null;
  private RenderTextureFormat m_TexFormat = RenderTextureFormat.ARGB32;

  private eSTATE m_eState = eSTATE.DO_NOTHING;
  private Dictionary<CRTypes.EHorseType, CVisualCharacter> m_HorseMap = new Dictionary<CRTypes.EHorseType, CVisualCharacter>();
  private Dictionary<CRTypes.EHorseType, CVisualHorseOutfit> m_HorseMapOutfit = new Dictionary<CRTypes.EHorseType, CVisualHorseOutfit>();
  public List<Texture2D> m_TextureList = new List<Texture2D>();

  private CAction m_RunningAction = null;
  private List<CAction> m_RequestShots = new List<CAction>(64);
  private List<CAction> m_FinishedShots = new List<CAction>(64);
  private List<Sprite> m_FreedShots = new List<Sprite>(64);

  private GameObject m_DbgPlane = null;
  private GameObject m_DbgPlane2 = null;
  /// <summary>
  /// One countdown shared by the debug shots and by the wait before each queued shot.
  /// </summary>
  private int mi_DbgLoopDelay = REQUEST_DBG_DELAY;
  private bool mb_DbgShotTaken = false;

  private void Awake()
  {
    CDralaviaStopWatch.Start("HFSTOP:CHorseRenderShotHelper::Awake");

    name = name.Replace("(Clone)", string.Empty);
    // Every failed request returns this default sprite. Without m_DefaultTex the component throws,
    // because all shot textures are sized and filled from it.
    if (m_DefaultTex != null)
      m_DefaultSprite = Sprite.Create(m_DefaultTex, new Rect(0, 0, m_DefaultTex.width, m_DefaultTex.height), new Vector2(0.5f, 0.5f));
    else
      throw new GameConfigException("Render Shot helper has no default tex assigned!");

    // If a RenderTexture is already assigned, all scene lookup and model creation is skipped and
    // m_HorseMap stays empty, so RequestShot then returns the default sprite.
    if (m_RenderTex != null)
      return;

    m_DbgPlane = GameObject.Find("RndShotDBGPlane");
    m_DbgPlane2 = GameObject.Find("RndShotDBGPlane2");

    if (m_HorseDest == null) m_HorseDest = GameObject.Find("RenderShot/Horses");

    if (m_HorseDest == null)
    {
      CDralaviaDebug.LogError("Cant find Horse Destination Object (HorseDest)");
      return;
    }

    GameObject camera = GameObject.Find("RenderShot/Camera");

    if (camera == null)
    {
      CDralaviaDebug.LogError("Cant find Camera Object (RenderShot/Camera)");
      return;
    }

    m_Camera = camera.GetComponent<Camera>();

    if (m_Camera == null)
    {
      CDralaviaDebug.LogError("Object (RndShotCamera) does not contain a Camera Component");
      return;
    }

    // Same size as m_DefaultTex, so a render matches the sprite textures copied from it; it has a
    // 16-bit depth buffer.
    m_RenderTex = new RenderTexture(m_DefaultTex.width, m_DefaultTex.height, 16, m_TexFormat);

    if (m_RenderTex == null)
    {
      CDralaviaDebug.LogError("Cant Create RenderTexture)");
      return;
    }

    m_Camera.targetTexture = m_RenderTex;
    // The camera stays disabled and is active only from PREPARE_SHOT until POST_SHOT.
    m_Camera.gameObject.SetActive(false);

    // One model per breed; for any breed not created here, RequestShot returns the default sprite.
    CreateHorse(CRTypes.EHorseType.ARABER, "Araber");
    CreateHorse(CRTypes.EHorseType.ANDALUSIER, "Andalusier");
    CreateHorse(CRTypes.EHorseType.APPALOOSA, "Appaloosa");
    CreateHorse(CRTypes.EHorseType.HANNOVERANER, "Hannoveraner");
    CreateHorse(CRTypes.EHorseType.KNABSTRUPPER, "Knabstrupper");
    CreateHorse(CRTypes.EHorseType.LIPIZZANER, "Lipizzaner");
    CreateHorse(CRTypes.EHorseType.CLYDESDALE, "Clydesdale");
    CreateHorse(CRTypes.EHorseType.QUATER_HORSE, "Quarter_Horse");
    CreateHorse(CRTypes.EHorseType.SELLE_FRANCAIS, "Selle_Francais");
    CreateHorse(CRTypes.EHorseType.NORIKER, "Noriker");
    CreateHorse(CRTypes.EHorseType.SHETLAND_PONY, "Shetland_Pony");
    CreateHorse(CRTypes.EHorseType.DARTMOOR_PONY, "Dartmoor_Pony");

    CDralaviaStopWatch.Stop("HFSTOP:CHorseRenderShotHelper::Awake");
  }

  private void OnDestroy()
  {
    // Textures of pending, finished and running shots belong to this component and are destroyed
    // along with it.
    foreach (CAction a in m_RequestShots)
    {
      DestroyImmediate(a.sprite.texture);
    }

    m_RequestShots.Clear();

    foreach(CAction a in m_FinishedShots)
    {
      DestroyImmediate(a.sprite.texture);
    }

    m_FinishedShots.Clear();

    if (m_RunningAction != null)
      DestroyImmediate(m_RunningAction.sprite.texture);

    m_RunningAction = null;

    if (m_Camera != null)
      m_Camera.targetTexture = null;

    if (m_RenderTex != null)
    {
      DestroyImmediate(m_RenderTex);
      m_RenderTex = null;
    }

    foreach (KeyValuePair<CRTypes.EHorseType, CVisualCharacter> h in m_HorseMap)
    {
      DestroyImmediate(h.Value.gameObject);
    }

    m_HorseDest = null;
    m_HorseMap = null;
  }

  private void CreateHorse(CRTypes.EHorseType _type, string _file)
  {
    // Skips an unset destination, an empty resource name, or a breed already created, so repeated
    // calls add nothing.
    if (m_HorseDest == null || string.IsNullOrEmpty(_file))
      return;

    if (m_HorseMap.ContainsKey(_type))
      return;

    GameObject horse = (GameObject)Instantiate(Resources.Load(_file));

    if (horse == null)
      return;

    CVisualCharacter comp = horse.GetComponent<CVisualCharacter>();

    if (comp == null)
    {
      DestroyImmediate(horse);
      CDralaviaDebug.LogError("Cant Fetch CVisualCharacter for: " + _file);
      return;
    }

    comp.ApplyGuiEventBreedingDragSettings();
    comp.DestroyAnimationForRenderShot();

    comp.OutfitAssigner().AssignOutfit(comp.OutfitAssigner().Outfit, true);

    horse.transform.parent = m_HorseDest.transform;
    horse.transform.localPosition = Vector3.zero;
    horse.transform.localScale = Vector3.one;
    horse.transform.rotation = Quaternion.identity;

    // The model and all its children take the destination's layer, and the model stays hidden
    // until a shot needs it.
    CUnityUtils.SetLayerRecursive(horse, m_HorseDest.layer);

    horse.SetActive(false);

    m_HorseMap.Add(_type, comp);
    // Keeps a clone of the prefab's own outfit as the breed default, so it stays unchanged when
    // later shots assign other outfits to the live model.
    m_HorseMapOutfit.Add(_type, comp.OutfitAssigner().Outfit.Clone());

  }

  public void Update()
  {
    // Nothing runs when Awake did not set up a render target.
    if (m_RenderTex == null && m_DefaultTex != null)
      return;

    switch (m_eState)
    {
      case eSTATE.DO_NOTHING:
        // Debug path: runs once when a "RndShotDBGPlane" object exists, requesting two shots after
        // the delay and showing them on the two debug planes.
        if (!mb_DbgShotTaken && m_DbgPlane != null && mi_DbgLoopDelay > 0)
        {
          mi_DbgLoopDelay--;
          if (mi_DbgLoopDelay <= 0)
          {
            mi_DbgLoopDelay = 0;

            //Dbg Output
            mb_DbgShotTaken = true; //Set to false to loop !

            m_DbgPlane.GetComponent<Renderer>().material.mainTexture = RequestShot(CRTypes.EHorseType.NORIKER).texture;

            CVisualHorseOutfit dbgOutfit = new CVisualHorseOutfit();
            dbgOutfit.m_HorseType = CRTypes.EHorseType.SHETLAND_PONY;
            dbgOutfit.m_MainColor = VisualHorseMainColor.BLACK;
            dbgOutfit.m_Mane = VisualHorseMane.SPIKES;
            dbgOutfit.m_ManeColor = VisualHorseManeColor.BLOND;
            dbgOutfit.m_Pattern = VisualHorsePattern.CLYDESDALE;
            dbgOutfit.m_PatternColor = VisualHorsePatternColor.DARKGREY;
            dbgOutfit.m_Size = VisualHorseSize.MEDIUM;
            m_DbgPlane2.GetComponent<Renderer>().material.mainTexture = RequestShot(CRTypes.EHorseType.ARABER, dbgOutfit).texture;
          
            mi_DbgLoopDelay = REQUEST_DBG_DELAY;
          }
        }

        // Releases are applied only here in the idle state, after POST_SHOT has already moved the
        // running action to the finished list.
        DoFreeingShots();

        // The countdown moves only while requests wait. For example, with the counter at 20, the
        // twentieth idle frame with a pending request switches to PREPARE_SHOT and resets the
        // counter to 20.
        if (m_RequestShots.Count > 0 && mi_DbgLoopDelay > 0)
        {
          mi_DbgLoopDelay--;
          if (mi_DbgLoopDelay <= 0)
          {
            mi_DbgLoopDelay = REQUEST_DBG_DELAY;

            m_eState = eSTATE.PREPARE_SHOT;
          }
        }
        break;

     case eSTATE.PREPARE_SHOT:

        // Requests are served oldest first, one per cycle. While an action runs it sits in neither
        // list, so an equal request in that window creates a new action.
        m_RunningAction = m_RequestShots[0];
        m_RequestShots.RemoveAt(0);

        //Enable Horse
        m_HorseMap[m_RunningAction.eType].gameObject.SetActive(true);

        //Enable Model
        m_HorseMap[m_RunningAction.eType].OutfitAssigner().Outfit = m_RunningAction.Outfit;

        //Enable Camera
        m_Camera.gameObject.SetActive(true);

        // The assigned outfit stays on the live model after the shot; requests without an outfit
        // use the stored clone, not the model's current outfit.
        m_eState = eSTATE.SHOT;
        break;
      case eSTATE.SHOT:
        //Nothig to do just wait for render after the camera work
        m_eState = eSTATE.POST_SHOT;
        break;
      // The camera rendered during the SHOT frame, so the render texture now holds the model. It
      // is copied into the action's own texture, which callers already hold through its sprite.
      case eSTATE.POST_SHOT:
        if (m_RunningAction != null)
        {
          //Disable Horse
          m_HorseMap[m_RunningAction.eType].gameObject.SetActive(false);

          //Disable Camera
          m_Camera.gameObject.SetActive(false);

          //Texture Out
          CopyTexture(m_RenderTex, m_RunningAction.sprite.texture);

          m_FinishedShots.Add(m_RunningAction);
        }
        m_RunningAction = null;
        m_eState = eSTATE.DO_NOTHING;
        break;
    }
  }

  public Sprite RequestShot(CRTypes.EHorseType _type, CVisualHorseOutfit _outfit = null)
  {
    // Every guard here returns the shared default sprite, which is never queued and which FreeShot
    // ignores.
    if (m_RenderTex == null)
    {
      CDralaviaDebug.LogError("RenderTexture cant create .... return Default Texture");
      return m_DefaultSprite;
    }

    if (_type == CRTypes.EHorseType.NONE)
    {
      CDralaviaDebug.LogError("Horse Type is NONE .... return Default Texture");
      return m_DefaultSprite;
    }

    if (!m_HorseMap.ContainsKey(_type))
    {
      CDralaviaDebug.LogError("Horse Type is not Created (" + _type.ToString() + ") .... return Default Texture");
      return m_DefaultSprite;
    }

    if (m_HorseMap[_type].OutfitAssigner() == null)
    {
      CDralaviaDebug.LogError("Horse has no OutfitAssigner.... return Default Texture");
      return m_DefaultSprite;
    }

    // With no outfit given, the breed's default clone from CreateHorse is used.
    if (_outfit == null)
      _outfit = m_HorseMapOutfit[_type];

    // A pending or finished shot of the same breed, with an outfit that IsRenderShotEquals
    // accepts, is shared: its count rises and the same sprite is returned. So each RequestShot
    // needs its own FreeShot.
    foreach (CAction a in m_RequestShots)
    {
      if (a.eType == _type && a.Outfit.IsRenderShotEquals(_outfit))
      {
        a.refCount++;
        return a.sprite;
      }
    }

    foreach (CAction a in m_FinishedShots)
    {
      if (a.eType == _type && a.Outfit.IsRenderShotEquals(_outfit))
      {
        a.refCount++;
        return a.sprite;
      }
    }

    CAction action = new CAction();
    action.eType = _type;
    action.Outfit = _outfit;
    action.refCount = 1;

    Texture2D tex2D = null;

    // The new texture starts as a pixel copy of the default, so the sprite shows the default image
    // until POST_SHOT overwrites it.
    tex2D = new Texture2D(m_DefaultTex.width, m_DefaultTex.height, TextureFormat.ARGB32, false);
    tex2D.SetPixels32(m_DefaultTex.GetPixels32());
    tex2D.Apply();

    m_TextureList.Add(tex2D);

    if (tex2D == null)
    {
      action = null;
      CDralaviaDebug.LogWarning("Cant create Texture for Horse ... return default");
      return m_DefaultSprite;
    }

    action.sprite = Sprite.Create(tex2D, new Rect(0, 0, tex2D.width, tex2D.height), new Vector2(0.5f, 0.5f));

    if (action.sprite == null)
      throw new GameConfigException("Cant create RenderShot Sprite!");

    m_RequestShots.Add(action);

    return action.sprite;
  }

  public void FreeShot(Sprite _sprite)
  {
    // The default sprite has no count and is never freed; any other sprite is queued until the
    // next idle frame.
    if (_sprite == null || _sprite.Equals(m_DefaultSprite))
      return;

    m_FreedShots.Add(_sprite);
  }

  private void DoFreeingShots()
  {
    // Matches are collected and removed after each scan, because removing from a list inside its
    // foreach throws. Each queued sprite lowers the count once per matching action, so freeing the
    // same sprite twice counts twice.
    List<CAction> freeActions = new List<CAction>();

    foreach (Sprite s in m_FreedShots)
    {
      foreach (CAction a in m_RequestShots)
      {
        if (s.Equals(a.sprite))
        {
          a.refCount--;
          if (a.refCount <= 0)
          {
            m_TextureList.Remove(a.sprite.texture);
            DestroyImmediate(a.sprite.texture);
            freeActions.Add(a);
          }
        }
      }

      foreach(CAction a in freeActions)
      {
        m_RequestShots.Remove(a);
      }
      freeActions.Clear();

      foreach (CAction a in m_FinishedShots)
      {
        if (s.Equals(a.sprite))
        {
          a.refCount--;
          if (a.refCount <= 0)
          {
            DestroyImmediate(a.sprite.texture);
            freeActions.Add(a);
          }
        }
      }

      foreach(CAction a in freeActions)
      {
        m_FinishedShots.Remove(a);
      }
      freeActions.Clear();
    }

    m_FreedShots.Clear();
  }

  private void CopyTexture(RenderTexture _rt, Texture2D _dst)
  {
    if (_rt == null || _dst == null )
      return;

    // Reads a fixed 330 by 334 region, starting at the origin of the active render texture, into
    // the destination. Apply then uploads it, and active is cleared afterwards.
    RenderTexture.active = _rt;
    _dst.ReadPixels(new Rect(0, 0, 330, 334), 0, 0);
    _dst.Apply();
    RenderTexture.active = null;

  }
}

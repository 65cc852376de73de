/*
 * Drives the visual side of a grid-placed character: it keeps a per-renderer material list, swaps
 * drag shaders, positions the object on the terrain tile map, and plays animation sets.
 * PlayAnimationSet chooses the current set; UpdateAnimationHandling, called each OnUpdate, then
 * starts, chains or restarts clips according to the set's play mode. InstantiateDisabled makes an
 * inert copy that owns its own material list and skips update, positioning and gizmo work. The
 * static SInstantiatingObjectMode flag blocks material collection while Instantiate runs, so the
 * order of steps inside InstantiateDisabled matters. Materials are collected on awake and
 * destroyed on OnInternDestroy, or handed over whole by ApplyMaterialsFromVisualChar.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class CVisualCharacter : CVisualGridObject
{
	/// <summary>
	/// Set only on copies made by InstantiateDisabled; such copies skip init, update, positioning
	/// and gizmos.
	/// </summary>
	bool m_bIsDisabledClone = false;
	
	/// <summary>
	/// One entry per MeshRenderer or SkinnedMeshRenderer found under this object, each holding only
	/// that renderer's first material.
	/// </summary>
	List<CMaterialStorage> m_ObjectMaterials = new List<CMaterialStorage> { };
	
	/// <summary>
	/// Static, so it is shared by every instance; while true, InitMaterialStorage returns at once
	/// on any instance.
	/// </summary>
	static bool SInstantiatingObjectMode = false;

	protected bool m_bRegistered = false;
	
	protected Animation m_Animation = null;
	
	CAnimSetDefinition m_AnimSet = null;

    /// <summary>
    /// Seconds left before PRIMARY_LOOP inserts a random extra clip.
    /// </summary>
    float m_iRandomTimeLeft = 0;

	public override void OnInternAwake()
	{
		base.OnInternAwake();
		
		InitMaterialStorage();
	}
	
	public void NotifyOutfitAssignerReady()
	{
		if (OutfitAssigner() != null)
		{
			OutfitAssigner().AssignOutfit( OutfitAssigner().Outfit,  true);
		}
	}
	
	public override void OnInternDestroy()
	{
		base.OnInternDestroy();
		
		DestroyInstanciatedObjectMaterials();
	}
	
	/// <summary>
	/// Destroys material instances only in play mode, because edit mode stores sharedMaterial
	/// assets that must survive.
	/// </summary>
	void DestroyInstanciatedObjectMaterials()
	{
		if (Application.isPlaying)
		{
			foreach (CMaterialStorage _data in m_ObjectMaterials)
			{
				if (_data.mat != null)
				{
					Destroy(_data.mat);
					_data.mat = null;
				}
			}
		}
		
		m_ObjectMaterials.Clear();
	}
	
	/// <summary>
	/// Takes ownership of the other character's entries after freeing this one's own. The other
	/// list is emptied so that its own destroy step cannot destroy the materials now held here.
	/// </summary>
	public void ApplyMaterialsFromVisualChar(CVisualCharacter _other)
	{
		if (_other == this)
		{
			return;
		}
		
		if (Application.isPlaying)
		{
			foreach (CMaterialStorage _data in m_ObjectMaterials)
			{
				if (_data.mat != null)
				{
					Destroy(_data.mat);
					_data.mat = null;
				}
			}
		}
		
		m_ObjectMaterials.Clear();
		
		foreach (CMaterialStorage _data in _other.m_ObjectMaterials)
		{
			m_ObjectMaterials.Add(_data);
		}
		_other.m_ObjectMaterials.Clear();
	}
	
	void InitMaterialStorage()
	{
		if (SInstantiatingObjectMode)
		{
			return;
		}
		
		// A second collection would register the same renderers twice, so it is logged and
		// skipped.
		if (m_ObjectMaterials.Count > 0)
		{
			CDralaviaDebug.LogError("IGNORE INSTANTIATE MATERIALS FOR: " + gameObject.name + " while already Initialized with " +  m_ObjectMaterials.Count + " Materials ");
			return;
		}
		
		MeshRenderer[] _renderer = GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer _curRen in _renderer)
		{			
			if (FetchMaterialForObject(_curRen.gameObject) != null)
			{
				// Each GameObject may appear only once in the list, because FetchMaterialForObject
				// returns the first match.
				throw new GameConfigException("Material already Registered");
			}
			
			
			CMaterialStorage mat = new CMaterialStorage();
			mat.obj = _curRen.gameObject;
			mat.renderer =  _curRen;
			if (Application.isPlaying)
			{
				// In play mode the per-renderer material instance is stored, so shader swaps
				// change only this character.
				mat.mat = _curRen.material;
			}
			else
			{
				mat.mat = _curRen.sharedMaterial;
			}
			
			m_ObjectMaterials.Add(mat);
		}
		
		SkinnedMeshRenderer[] _skinnedRenderer = GetComponentsInChildren<SkinnedMeshRenderer>(true);
		foreach (SkinnedMeshRenderer _curRen in _skinnedRenderer)
		{			
			if (FetchMaterialForObject(_curRen.gameObject) != null)
			{
				throw new GameConfigException("Material already Registered");
			}
			
			
			CMaterialStorage mat = new CMaterialStorage();
			mat.obj = _curRen.gameObject;
			mat.renderer =  _curRen;
			if (Application.isPlaying)
			{
				mat.mat = _curRen.material;
			}
			else
			{
				mat.mat = _curRen.sharedMaterial;
			}
			
			m_ObjectMaterials.Add(mat);
		}
	}
	
	/// <summary>
	/// Moves every material whose shader name starts with "HorseFarm/" between the normal and the
	/// drag variant, for example "HorseFarm/Body" to "HorseFarm/Drag/Body" and back. Materials with
	/// other shaders are left alone.
	/// </summary>
	public void ApplyDragShader(bool _bApply)
	{
		foreach (CMaterialStorage _data in m_ObjectMaterials)
		{
			if (_data.mat != null)
			{
				if (_data.mat.shader.name.StartsWith("HorseFarm/"))
				{
					if (_bApply)
					{
						// The check keeps repeated calls from inserting "Drag/" twice.
						if (!_data.mat.shader.name.Contains("/Drag/"))
						{
							string _shaderpath = _data.mat.shader.name.Replace("HorseFarm/", "HorseFarm/Drag/");
							_data.mat.shader = Shader.Find(_shaderpath);
							// A high sorting order lifts the dragged character above other
							// renderers, and 0 restores it on release.
							_data.renderer.sortingOrder = 999;
						}
					}
					else
					{
						if (_data.mat.shader.name.Contains("/Drag/"))
						{
							string _shaderpath = _data.mat.shader.name.Replace("HorseFarm/Drag/", "HorseFarm/");
							_data.mat.shader = Shader.Find(_shaderpath);
							_data.renderer.sortingOrder = 0;
						}
					}
				}
			}
		}
	}
	
	
	public Material FetchMaterialForObject(GameObject _obj)
	{
		if (_obj == null)
		{
			return null;
		}
		
		foreach (CMaterialStorage _data in m_ObjectMaterials)
		{
			if (_data.obj == _obj)
			{
				return _data.mat;
			}
		}

		return null;
	}
	
	CMaterialStorage FetchStoreObjectForRenderer(Renderer _renderer)
	{
		if (_renderer == null)
		{
			return null;
		}
		
		foreach (CMaterialStorage _data in m_ObjectMaterials)
		{
			if (_data.renderer == _renderer)
			{
				return _data;
			}
		}

		return null;
	}
	
	public bool IsDisabledClone
	{
		get
		{
			return m_bIsDisabledClone;
		}
	}

	public CEntityCharacterCore character
	{
		get
		{
			return m_Entity as CEntityCharacterCore;
		}
	}
    
   
	public CVisualHorseOutfitAssigner OutfitAssigner()
	{
		return GetComponent<CVisualHorseOutfitAssigner>();
	}

	/// <summary>
	/// Returns null when the game logic, its shot helper or an outfit is missing. NONE means the
	/// outfit's own horse type is used.
	/// </summary>
	public Sprite GetHorseThumbnailCore(CRTypes.EHorseType _mdlType)
	{
		if (CGameLogic.currentInstance ==  null)
		{
			return null;
		}
		
		if (CGameLogic.currentInstance.HorseRenderShotHelper == null)
		{
			return null;
		}
		
		CVisualHorseOutfit _outfit = null;
		
		if (OutfitAssigner() != null)
		{
			_outfit = OutfitAssigner().Outfit;
		}
		
		if (_outfit == null)
		{
			return null;
		}
		
		if (_mdlType == CRTypes.EHorseType.NONE)
		{
			return CGameLogic.currentInstance.HorseRenderShotHelper.RequestShot(_outfit.m_HorseType, _outfit);
		}
		else
		{
			return CGameLogic.currentInstance.HorseRenderShotHelper.RequestShot(_mdlType, _outfit);
		}
	}
  
	
	public override void OnInit()
	{
		if (IsDisabledClone)
		{
			return;
		}
		
		
		m_Animation = gameObject.GetComponentInChildren<Animation>();
		
		// base.OnInit snaps to the grid, so it is skipped until a valid grid position has been
		// assigned.
		if (GridPosition.IsValid())
		{
			base.OnInit();
		}
	}
	
	/// <summary>
	/// The Animation component is fetched again and the current set replayed, since the child
	/// holding it may have changed.
	/// </summary>
	public void ReinitAfterExchange()
	{
		if (IsDisabledClone)
		{
			return;
		}
		
		
		m_Animation = gameObject.GetComponentInChildren<Animation>();
		
		PlayAnimationSet(m_AnimSet);
	}
	
	
	public override void OnUpdate()
	{
		if (IsDisabledClone)
		{
			return;
		}
		
		UpdateAnimationHandling();
		
		base.OnUpdate();
	}

	public void UpdatePosition(Vector3 _newPos, bool bSnapToGrid)
	{
		if (IsDisabledClone)
		{
			return;
		}
		
		if ( bSnapToGrid )
		{
			// Snapping uses the tile centre, while the free path only flattens y to 0.
			SnapToGrid(CTerrain.TileMap, CalcGridPos(_newPos));
		}
		else
		{
			_newPos.y = 0;
			transform.position = _newPos;
		}
	}
	
	/// <summary>
	/// Gives (-1,-1) if the tile map leaves the outputs untouched, and Invalid for disabled copies.
	/// </summary>
	public SGridPos CalcGridPos(Vector3 _objectWorldPosition)
	{
		if (IsDisabledClone)
		{
			return SGridPos.Invalid;
		}
		
		int _x = -1;
		int _y = -1;
		CTerrain.TileMap.GetTileAtPosition(_objectWorldPosition, out _x, out _y);
		return new SGridPos(_x,   _y);
	}
	
	
	
	

	/// <summary>
	/// Unlike the base overload, this places the character at the tile centre and does not call
	/// AdjustCenterPosition. Invalid positions are ignored.
	/// </summary>
	public override void SnapToGrid(tk2dTileMap _TileMap, SGridPos _gridPos)
	{		
		if (IsDisabledClone)
		{
			return;
		}
		
		if (_gridPos.IsValid())
		{

			Vector3 pos = _TileMap.GetTileCenterPosition(_gridPos.x, _gridPos.y);
			pos.y = 0;
			transform.position = pos;
			
			GridPosition = _gridPos;
		}
	}
	
	public static bool s_RenderCharWayGizmos = false;
	
	public void OnDrawGizmos()
	{
		if (IsDisabledClone)
		{
			return;
		}
		
		if (s_RenderCharWayGizmos)
		{
			if (character != null && character.GridMover != null)
			{
				character.GridMover.OnDrawGizmos();	
			}
		}
	}
  

	/// <summary>
	/// Raising the flag first makes InitMaterialStorage return early while Instantiate runs; the
	/// copy's list is then emptied.
	/// </summary>
	public CVisualCharacter InstantiateDisabled()
	{
		SInstantiatingObjectMode = true;
		
		CVisualCharacter _newClone = Instantiate(this) as CVisualCharacter;
		_newClone.m_ObjectMaterials.Clear();
		
		
		_newClone.m_bIsDisabledClone = true;
		_newClone.enabled = false;
		
		// A nested character under the "skSPINE_B" child is destroyed immediately so that its
		// renderers are not collected into the copy's list.
		Transform _newCloneBip = CUnityUtils.FindScript<Transform>(_newClone.gameObject, "skSPINE_B", false);
		if (_newCloneBip != null)
		{
			CVisualCharacter _charToRemove = _newCloneBip.gameObject.GetComponentInChildren<CVisualCharacter>(true);
			if (_charToRemove != null)
			{
				DestroyImmediate(_charToRemove.gameObject);
			}
		}
		
		// The flag is lowered before InitMaterialStorage, otherwise the copy would end up with no
		// materials.
		SInstantiatingObjectMode = false;
		
		_newClone.InitMaterialStorage();
		_newClone.gameObject.SetActive(true);
		
		return _newClone;
	}
	
	
	public void ApplyGuiEventBreedingDragSettings()
	{
		CVisualHorseOutfitAssigner _outfitAssigner = GetComponent<CVisualHorseOutfitAssigner>();
		
		if (_outfitAssigner != null)
		{
			_outfitAssigner.FixedScale = true;
			
			_outfitAssigner.Outfit = _outfitAssigner.Outfit;

			Transform _shadow = CUnityUtils.FindScript<Transform>(gameObject, "Shadow");
			if (_shadow != null)
			{
				_shadow.gameObject.SetActive(false);
			}
		}
	}
	
	public void DestroyAnimationForRenderShot()
	{
		if (m_Animation == null)
		{
			m_Animation = gameObject.GetComponentInChildren<Animation>();
		}
		
		if (m_Animation != null)
		{
			m_Animation.Stop();
			Destroy(m_Animation);
			m_Animation = null;
		}
	}
	
	/// <summary>
	/// Index into m_AnimSet.m_sAnimList of the clip now running, with -1 meaning no clip has been
	/// started yet, so UpdateAnimationHandling starts one.
	/// </summary>
	int m_iCurPlayId = -1;
	
	/// <summary>
	/// For ONCE sets, the number of plays still to start. A value of 2 gives two plays and then the
	/// finished callback.
	/// </summary>
	int m_iOnceRepeat = 0;
	
	/// <summary>
	/// A set flagged m_bNotChangeable locks the current set while an Animation exists. With a
	/// previous set, the new one starts at once by cross-fade; with none, only the ONCE counter is
	/// stored and UpdateAnimationHandling starts it next frame.
	/// </summary>
	public void PlayAnimationSet(CAnimSetDefinition set)
	{
		gameObject.SetActive(true);
		
		if (m_Animation != null)
		{
			if ( m_AnimSet != null && m_AnimSet.m_bNotChangeable == true )
			{
				return;
			}
		}
	
		if (m_Animation != null && set == null)
		{
			CDralaviaDebug.LogError("TRY STOP ANIMATION");
			m_Animation.Stop();
			m_AnimSet = set;
			m_iCurPlayId = -1;
			return;
		}
		
		if (set == null)
		{
			m_AnimSet = set;
			m_iCurPlayId = -1;
			return;
		}
		
		// Sets with at most one clip become SINGLE, which also ensures that PRIMARY_LOOP always
		// has an index 1 to insert. This changes the shared definition itself.
		if (set.m_sAnimList.Count <= 1 && set.m_ePlayMode != CAnimSetDefinition.ANIM_PLAY_MODE.ONCE)
		{
			set.m_ePlayMode = CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE;
		}
		
		if (m_AnimSet != null)
		{
			switch (set.m_ePlayMode)
			{
				case CAnimSetDefinition.ANIM_PLAY_MODE.PRIMARY_LOOP:
					{
						CrossFadeAnimation(set.m_sAnimList[0], true );
						
						m_iRandomTimeLeft = UnityEngine.Random.Range(set.m_InsertRandomBase, set.m_InsertRandomBase + set.m_InsertRandomOffset);
						m_iCurPlayId = 0;
					}
					break;
					
				case CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP:
					{
						CrossFadeAnimation(set.m_sAnimList[0], true );
						
						m_iRandomTimeLeft = 0;
						m_iCurPlayId = 0;
					}
					break;
					
				case CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE:
					{
						CrossFadeAnimation(set.m_sAnimList[0], true );
						
						m_iRandomTimeLeft = 0;
						m_iCurPlayId = 0;
					}
					break;
					
				case CAnimSetDefinition.ANIM_PLAY_MODE.ONCE:
					{
						CrossFadeAnimation(set.m_sAnimList[0], false );
						
						m_iRandomTimeLeft = 0;
						m_iCurPlayId = 0;
						
						m_iOnceRepeat = set.m_iOnceRepeat;
						if (m_iOnceRepeat > 0)
						{
							// The play started just above uses up one repeat. The path without a
							// previous set does not decrement, because UpdateAnimationHandling
							// does it when it starts the clip.
							m_iOnceRepeat--;
						}
					}
					break;
			}
		}
		else if (set.m_ePlayMode == CAnimSetDefinition.ANIM_PLAY_MODE.ONCE)
		{
			m_iOnceRepeat = set.m_iOnceRepeat;
		}
	
		m_AnimSet = set;
	}
	
	/// <summary>
	/// The three frame accessors act only while a valid clip index is set; otherwise they return 0
	/// or do nothing.
	/// </summary>
	public float GetCurAnimationFrame()
	{
		if (m_Animation == null || m_iCurPlayId < 0 || m_iCurPlayId >= m_AnimSet.m_sAnimList.Count)
		{
			return 0.0f;
		}
		
		return m_Animation[m_AnimSet.m_sAnimList[m_iCurPlayId]].time;
	}
	
	public void SetCurAnimationFrame(float fTime)
	{
		if (m_Animation == null || m_iCurPlayId < 0 || m_iCurPlayId >= m_AnimSet.m_sAnimList.Count)
		{
			return;
		}
		
		fTime = Mathf.Clamp( fTime, 0.0f, m_Animation[m_AnimSet.m_sAnimList[m_iCurPlayId]].length);
		
		m_Animation[m_AnimSet.m_sAnimList[m_iCurPlayId]].time = fTime;
	}
	
	public void SetCurAnimationFrameNormalized(float fTimeRatio)
	{
		if (m_Animation == null || m_iCurPlayId < 0 || m_iCurPlayId >= m_AnimSet.m_sAnimList.Count)
		{
			return;
		}
		
		fTimeRatio = Mathf.Clamp(fTimeRatio, 0.0f, 1.0f);
		
		m_Animation[m_AnimSet.m_sAnimList[m_iCurPlayId]].normalizedTime = fTimeRatio;
	}
	
	public bool IsAnimationRunning()
	{
		
		if (m_Animation == null || m_AnimSet == null)
		{
			return false;
		}
		
		if (m_AnimSet.m_ePlayMode == CAnimSetDefinition.ANIM_PLAY_MODE.ONCE && m_iOnceRepeat > 0)
		{
			return true;
		}
		
		if (m_iCurPlayId < 0 || m_iCurPlayId >= m_AnimSet.m_sAnimList.Count)
		{
			return false;
		}

		return  m_Animation.IsPlaying(m_AnimSet.m_sAnimList[m_iCurPlayId]);
	}
	
	/// <summary>
	/// Both play helpers also fire the sound "sfx_" plus the clip name when one exists.
	/// PlayAnimation is used for the first start and CrossFadeAnimation for switches.
	/// </summary>
	void PlayAnimation(string _animId, bool _bLoop)
	{
		if (m_Animation != null)
		{
			m_Animation.Play(_animId);
			m_Animation.wrapMode = _bLoop ? WrapMode.Loop : WrapMode.Once;
			
			CRWAudioHelper.Instance.PlayIfExists("sfx_" + _animId);
		}
	}
	
	void CrossFadeAnimation(string _animId, bool _bLoop)
	{
		if (m_Animation != null)
		{
			m_Animation.CrossFade(_animId);
			m_Animation.wrapMode = _bLoop ? WrapMode.Loop : WrapMode.Once;
			
			CRWAudioHelper.Instance.PlayIfExists("sfx_" + _animId);

		}
	}
	
	
	void UpdateAnimationHandling()
	{
		if (m_AnimSet == null || m_AnimSet.m_sAnimList.Count == 0)
		{
			return;
		}
		
		if (m_Animation == null)
		{
			m_Animation = gameObject.GetComponentInChildren<Animation>();
		}
		
		// With no clip running, the first clip is started. ONCE starts only while repeats remain,
		// so after the last play the set stays idle.
		if (m_iCurPlayId < 0)
		{
			switch (m_AnimSet.m_ePlayMode)
			{
				case CAnimSetDefinition.ANIM_PLAY_MODE.PRIMARY_LOOP:
					{
						PlayAnimation(m_AnimSet.m_sAnimList[0], true);
						
						m_iRandomTimeLeft = UnityEngine.Random.Range(m_AnimSet.m_InsertRandomBase, m_AnimSet.m_InsertRandomBase + m_AnimSet.m_InsertRandomOffset);
						m_iCurPlayId = 0;
					}
					break;
					
				case CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP:
					{
						PlayAnimation(m_AnimSet.m_sAnimList[0], true);
						
						m_iRandomTimeLeft = 0;
						m_iCurPlayId = 0;
					}
					break;
					
				case CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE:
					{
						PlayAnimation(m_AnimSet.m_sAnimList[0], true);
						
						m_iRandomTimeLeft = 0;
						m_iCurPlayId = 0;
					}
					break;
					
				case CAnimSetDefinition.ANIM_PLAY_MODE.ONCE:
					{
						if (m_iOnceRepeat > 0)
						{
							PlayAnimation(m_AnimSet.m_sAnimList[0], false);
							
							m_iRandomTimeLeft = 0;
							m_iCurPlayId = 0;
							
							m_iOnceRepeat--;
						}
					}
					break;
			}
		}
		else
		{
			if (m_Animation != null)
			{
				if ( !m_Animation.IsPlaying(m_AnimSet.m_sAnimList[m_iCurPlayId]) )
				{
					// When the clip has stopped, the index is reset so the next frame restarts it.
					// Example with m_iOnceRepeat 2 and no previous set: the first start leaves 1,
					// the restart leaves 0, and when that play ends the callback fires once.
					if (m_AnimSet.m_ePlayMode != CAnimSetDefinition.ANIM_PLAY_MODE.ONCE || (m_AnimSet.m_ePlayMode == CAnimSetDefinition.ANIM_PLAY_MODE.ONCE && m_iOnceRepeat >= 0))
					{
						m_iCurPlayId = -1;
						
						if (m_AnimSet.m_ePlayMode == CAnimSetDefinition.ANIM_PLAY_MODE.ONCE && m_iOnceRepeat <= 0 && m_AnimSet.m_OnceFinishedCallback != null && m_AnimSet.m_OnceFinishedCallback.Valid)
						{
							m_AnimSet.m_OnceFinishedCallback.Invoke(m_AnimSet);
						}
					}
				}
				else
				{
					// SINGLE needs no action here, because its clip loops through the Loop wrap
					// mode.
					if (m_AnimSet.m_ePlayMode != CAnimSetDefinition.ANIM_PLAY_MODE.SINGLE)
					{
						AnimationState state = m_Animation[m_AnimSet.m_sAnimList[m_iCurPlayId]];
						if (state != null)
						{
							switch (m_AnimSet.m_ePlayMode)
							{
								case CAnimSetDefinition.ANIM_PLAY_MODE.PRIMARY_LOOP:
									{
										if (m_iCurPlayId == 0)
										{
											// Only the base clip (index 0) counts down. When the
											// timer runs out, a random clip from index 1 to
											// Count-1 is cross-faded in, and the timer is set
											// again.
											m_iRandomTimeLeft -= Time.deltaTime;
											
											if (m_iRandomTimeLeft <= 0)
											{
												m_iRandomTimeLeft = UnityEngine.Random.Range(m_AnimSet.m_InsertRandomBase, m_AnimSet.m_InsertRandomBase + m_AnimSet.m_InsertRandomOffset);
												
												int _toPlayIdx = UnityEngine.Random.Range(1, m_AnimSet.m_sAnimList.Count);

												CrossFadeAnimation(m_AnimSet.m_sAnimList[_toPlayIdx], true );

												m_iCurPlayId = _toPlayIdx ;
											}
										}
										else
										{
											// An inserted clip hands back to index 0 once it is
											// within half a second of its end, so the cross-fade
											// overlaps the tail.
											if (state.time >= state.length - 0.50f)
											{
												int _toPlayIdx = 0;
												
												CrossFadeAnimation(m_AnimSet.m_sAnimList[_toPlayIdx], true );
												
												m_iCurPlayId = _toPlayIdx ;
											}
										}
									}
									break;
									case CAnimSetDefinition.ANIM_PLAY_MODE.RANDOM_LOOP:
									{
										if (state.time >= state.length - 0.50f)
										{
											
											// Near the end of a clip a random index from 0 to
											// Count-1 is drawn. Drawing the current index changes
											// nothing, and the clip keeps looping.
											int _toPlayIdx = UnityEngine.Random.Range(0, m_AnimSet.m_sAnimList.Count);

											if (_toPlayIdx != m_iCurPlayId)
											{
												CrossFadeAnimation(m_AnimSet.m_sAnimList[_toPlayIdx], true );
												
												m_iCurPlayId = _toPlayIdx ;
											}
										}
									}
									break;
							}	
						}
						else
						{
							// If no state exists for the clip name, the index falls back to the
							// first clip.
							m_iCurPlayId = 0;
						}
					}
				}
			}
		}
	}
}

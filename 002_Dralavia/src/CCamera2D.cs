/*
 * Drives one orthographic main camera over a rectangular arena, keeping a target position and a
 * target ortho size that Update moves the real camera toward. Activate or SetCameraBounds set the
 * arena, SetManualOrthoSize sets the ortho limits, and position limits come from the camera's
 * applied ortho size, the screen aspect ratio and the arena; every target position is clamped to
 * these limits. Each frame Update reads zoom and scroll input while the camera is activated and
 * input is not blocked. It then applies a pending ortho size and re-clamps, snaps the transform to
 * the target, and advances any eased move begun with MovePositionTo. A Horizontal camera puts the
 * 2D y on world z at a fixed height, and a Vertical one uses world x and y.
 */
using System;
using UnityEngine;

[System.Reflection.ObfuscationAttribute(Exclude = true)]
public class CCamera2D : MonoBehaviour
{
	// ********************** protected  ***

	private static CCamera2D m_instance;
	/// <summary>
	/// Shared by this class and every subclass, because it is one static field. Both Instance
	/// getters fill it, and ortho size reads, position limits and zoom all go through it rather
	/// than through this component's own camera.
	/// </summary>
	protected static Camera m_instanceUnityCamera = null;
	

	private Camera m_Camera = null;
	private CDralaviaGenericDelegate<Action> m_OnScroll = null;
	private CDralaviaGenericDelegate<Action> m_OnScrollMove = null;
	private CDralaviaGenericDelegate<Action> m_OnZoom = null;

	/// <summary>
	/// World z used when a Vertical camera's 2D position is written to the transform.
	/// </summary>
	protected static float m_fPositionDim3_Z = 0f;
	/// <summary>
	/// World height used by a Horizontal camera, whose 2D y goes to world z.
	/// </summary>
	protected static float m_fPositionDim3_Y;
	
	protected CameraType m_CameraType;

	protected bool m_bActivated = false;
	protected Vector2 m_vArenaPos = Vector2.zero;
	protected Vector2 m_vArenaSize = Vector2.zero;
	
	protected Vector2 m_vPositionTargetValue = Vector2.zero;
	protected Vector2 m_vPositionLeftBottom = Vector2.zero;
	protected Vector2 m_vPositionRightTop = Vector2.zero;

	protected bool m_bActivatedScrolling = true;
	protected bool m_bActivatedZoom = true;
	
	/// <summary>
	/// Indexed block flags that Update reads as one bool. While that bool is true, zoom and scroll
	/// input are skipped, but ortho and position adjustment and eased moves still run.
	/// </summary>
	CBoolOrField m_bInputBlocked = new CBoolOrField(4);

	/// <summary>
	/// Slots of SetInputBlocked that block the camera for a reason of the game.
	/// </summary>
	public static class BlockedBy
	{
		public const int eBuildingQuest = 2;
	}

	protected bool m_bClampCamera = true;
	private Vector2 m_vPositionMoveStartValue = Vector2.zero;
	private Vector2 m_vPositionMoveEndValue = Vector2.zero;
	/// <summary>
	/// Progress of an eased move, from 0 to 1. Positive infinity marks that no move is running,
	/// which is what IsCurPositionMoving tests.
	/// </summary>
	private float m_fPositonMoveElapsedFactor;
	private float m_fMovePositionSpeed;

	protected float m_fOrthoSizeTargetValue = 0f;
	protected float m_fOrthoSizeMin = 0f;
	protected float m_fOrthoSizeMax = 0f;

	protected bool m_bFlippedCamera = false;
	protected bool m_bScrollingFreezeXActive = false;
	protected bool m_bScrollingFreezeYActive = false;

	protected float m_fMinOrthoSizeManual;
	protected float m_fMaxOrthoSizeManual;

	/// <summary>
	/// Scroll rays are cast onto this plane. The default has normal +y through the origin, so drags
	/// are measured in world x and z.
	/// </summary>
	Plane m_ScrollingPlane = new Plane(new Vector3(0f,1.0f,0f),  Vector3.zero);
	
	public bool InputBlocked
	{
		get
		{
			return m_bInputBlocked;
		}
	}
	
	
	public Camera Camera
	{
		get
		{
			// Looked up once and cached; it stays null if the object has no Camera.
			if (m_Camera == null)
				m_Camera = GetComponent<Camera>();
			
			return m_Camera;
		}
	}
	
	public void SetInputBlocked(int _Idx, bool _Blocked)
	{
		m_bInputBlocked[_Idx] = _Blocked;
	}
	
	
	public bool SetInputBlocked(int _Idx)
	{
		return m_bInputBlocked[_Idx];
	}
	public Plane ScrollingPlane
	{
		set
		{
			m_ScrollingPlane = value;
		}
		get
		{
			return m_ScrollingPlane;
		}
	}
	
	// ********************** static  ***

	public static CCamera2D Instance
	{
		get
		{
			if(m_instance == null)
			{
				// Creates or reuses the main camera and attaches this component to its object.
				// Awake runs during AddComponent, before the instance is stored.
				InitCamera (out m_instanceUnityCamera);
				m_instance = m_instanceUnityCamera.gameObject.AddComponent<CCamera2D>();
			}
			
			return m_instance;
		}
   }

	protected static void InitCamera (out Camera _camera)
	{
		InitCamera (out _camera, 64f, new Vector3(0f, 0f, m_fPositionDim3_Z));
	}

	protected static void InitCamera (out Camera _camera, float _initOrthoSize, Vector3 _initPosition)
	{
		if (CCamera.MainCamera == null)
			CCamera.MainCamera = CUnityUtils.CreateOrthoMainCamera ("CCMainCamera", 64f, -5f);
		
		_camera = CCamera.MainCamera;
		_camera.SetEnabledDralavia(true); // alle UI Elemente unterhalb des ContainerCameras sichtbar
		_camera.orthographic = true;
		_camera.orthographicSize = _initOrthoSize;

		CDralaviaDebug.Log("create camera 2d");
	}
	
	public float OrthoSizeMin { get { return m_fOrthoSizeMin; } }
	public float OrthoSizeMax { get { return m_fOrthoSizeMax; } }
	
	public bool Activated
	{
		get { return m_bActivated; }
		set { m_bActivated = value; }
	}
	
	public bool ClampCamera
	{
		get { return m_bClampCamera; }
		set
		{
			// Turning clamping back on recomputes the limits and pulls the current target inside
			// them at once. Any other change only stores the flag.
			if(m_bClampCamera == false && value == true)
			{
				m_bClampCamera = value;
				CalcCameraPositionLimits();
				AdjustPositionTargetValue(PositionTargetValue); // "forced recalc camera position" is inlined
			}
			else
				m_bClampCamera = value;
		}
	}

	public float OrthoSize
	{ get{ return m_instanceUnityCamera.orthographicSize; } }

	public float OrthoSizeTargetValue
	{
		get {return m_fOrthoSizeTargetValue; }
		// Clamps to the current limits but, unlike SetCameraOrthoSize, does not recompute position
		// limits or re-clamp the target here.
		set {m_fOrthoSizeTargetValue = CUtils.Clamp(value, m_fOrthoSizeMin, m_fOrthoSizeMax);}
	}
	
	public float OrthoSizeTargetValueRel
	{
		// Maps the target to 0..1 between the limits and needs max greater than min. For example,
		// min 10, max 50 and target 20 give 0.25.
		get { return (OrthoSizeTargetValue - m_fOrthoSizeMin) / (m_fOrthoSizeMax - m_fOrthoSizeMin); }
		set
		{
			// Inverse mapping: 0.25 with limits 10 and 50 gives 20, and results past either end
			// are clamped to the limits.
			float _newVal = m_fOrthoSizeMin + value * (m_fOrthoSizeMax - m_fOrthoSizeMin);
			m_fOrthoSizeTargetValue = CUtils.Clamp(_newVal, m_fOrthoSizeMin, m_fOrthoSizeMax);
		}
	}

	public Vector2 Position
	{
		get
		{ 
			// A Horizontal camera reports world x and z, matching what AdjustCameraPosition
			// writes.
			if(m_CameraType == CameraType.Horizontal)
			{
				Vector3 _Pos = transform.localPosition;
				return new Vector2 (_Pos.x, transform.localPosition.z); 
			}
			else
				return transform.localPosition; 
		}
	}

	public Vector2 PositionTargetValue
	{
		get {return m_vPositionTargetValue; }
		set { m_vPositionTargetValue = value; }
	}

	public Vector2 PositionMoveTargetValue
	{
		get{ return m_vPositionMoveEndValue; }
	}

	public bool IsCurPositionMoving
	{
		get { return !float.IsPositiveInfinity (m_fPositonMoveElapsedFactor); }
	}

	public Vector2 CurPositionMoveValue
	{
		get
		{
			if(IsCurPositionMoving)
				return Vector2.Lerp (m_vPositionMoveStartValue, m_vPositionMoveEndValue, Mathf.SmoothStep(0f, 1f, m_fPositonMoveElapsedFactor));
			else
				return PositionTargetValue;
		}
	}

	public void MovePositionTo(Vector2 vPos)
	{
		MovePositionTo (vPos, 2f);
	}

	public void MovePositionTo(Vector2 vPos, float fSpeed)
	{
		m_fMovePositionSpeed = fSpeed;
		// Speeds of zero or below fall back to 1. Update adds deltaTime times speed to the factor
		// each frame, so speed 2 finishes in 0.5 seconds.
		if(m_fMovePositionSpeed <= 0f)
			m_fMovePositionSpeed = 1f;

		// Starts from where the camera is heading, not from the transform.
		m_vPositionMoveStartValue = m_vPositionTargetValue;
		m_vPositionMoveEndValue = vPos;
		m_fPositonMoveElapsedFactor = 0f;
	}

	public void StopMoving()
	{
		m_vPositionMoveStartValue = Vector2.zero;
		m_vPositionMoveEndValue = Vector2.zero;
		// Infinity ends the move, so CurPositionMoveValue returns to PositionTargetValue.
		m_fPositonMoveElapsedFactor = float.PositiveInfinity;
	}
	
	public bool FlippedCamera
	{
		get { return m_bFlippedCamera; }
		set { m_bFlippedCamera = value; }
	}

	public bool ScrollingFreezeXActive
	{
		get { return m_bScrollingFreezeXActive; }
		set { m_bScrollingFreezeXActive = value; }
	}

	public bool ScrollingFreezeYActive
	{
		get { return m_bScrollingFreezeYActive; }
		set { m_bScrollingFreezeYActive = value; }
	}

	public Vector2 ArenaSize { get { return m_vArenaSize; } }
	public Vector2 ArenaPos { get { return m_vArenaPos; } }

	public bool ActivatedScrolling { get { return m_bActivatedScrolling; } set { m_bActivatedScrolling = value; } }
	public bool ActivatedZoom { get { return m_bActivatedZoom; } set { m_bActivatedZoom = value; } }

	public CDralaviaGenericDelegate<Action> OnScroll
	{
		get { return m_OnScroll; }
		set { m_OnScroll = value; }
	}
	
	public CDralaviaGenericDelegate<Action> OnScrollMove
	{
		get { return m_OnScrollMove; }
		set { m_OnScrollMove = value; }
	}
	
	public CDralaviaGenericDelegate<Action> OnZoom
	{
		get { return m_OnZoom; }
		set { m_OnZoom = value; }
	}


	// ********************** protected  ***

	protected virtual void Awake()
	{
		// Register camera for this container
		Camera _thisCamera = GetComponent<Camera>();
		
		if(_thisCamera != null)
		{
			// The component's own camera is disabled and handed to CameraCombinerHandler, and
			// OnDisable deregisters it.
			_thisCamera.enabled = false;
			CameraCombinerHandler.RegisterCamera(_thisCamera);
		}

		m_vPositionTargetValue = new Vector2(0f, 0f);
		m_vPositionMoveStartValue = Vector2.zero;
		m_vPositionMoveEndValue = Vector2.zero;
		// No move is running at start.
		m_fPositonMoveElapsedFactor = float.PositiveInfinity;
		m_fMovePositionSpeed = 2f;
	}
	
	
	
	public void OnDisable()
	{
		CameraCombinerHandler.DeregisterCamera(GetComponent<Camera>());
	}




	public virtual void Update()
	{
		// Update Camera Input
		if(m_bActivated && !m_bInputBlocked)
		{
			// Zoom
			if(ActivatedZoom)
				Zoom();
			
			// Scrolling
			if(ActivatedScrolling)
				Scrolling();
		}
		
		// Update position adjustments
		if(!IsOrthoSizeAdjusted())
		{
			// The applied ortho size differs from the target. It is applied first, then position
			// limits are recomputed from the new size and the target is re-clamped, because the
			// limits depend on the size actually applied.
			UpdateAdjustOrthoSize();
			CalcCameraPositionLimits();
			AdjustPositionTargetValue(PositionTargetValue);
		}

		if(IsPositionAdjusted() == false)
		{
			// The transform is set straight to the target, so any gap over 0.05 closes in one
			// frame.
			UpdateAdjustPosition();
		}

		if(m_bActivated && IsCurPositionMoving)
		{
			// Moves advance only while activated. The factor is capped at 1 so the last step lands
			// exactly on the end point, and StopMoving then resets it.
			m_fPositonMoveElapsedFactor += Time.deltaTime * m_fMovePositionSpeed;
			if(m_fPositonMoveElapsedFactor >= 1f)
				m_fPositonMoveElapsedFactor = 1f;
			
			// Each step goes through SetCameraPosition, so the eased path is clamped to the
			// limits.
			SetCameraPosition (CurPositionMoveValue, true);
			if(m_fPositonMoveElapsedFactor >= 1f)
				StopMoving();
		}
	}



	protected virtual void UpdateAdjustOrthoSize()
	{
		if (m_instanceUnityCamera == null)
			return;

		SetSaveOrthoSize (m_fOrthoSizeTargetValue);
	}



	protected virtual void UpdateAdjustPosition()
	{
		AdjustCameraPosition (PositionTargetValue);
	}

	protected virtual void AdjustCameraPosition(Vector2 _instantPosition)
	{
		Vector3 _pos = new Vector3 (_instantPosition.x, _instantPosition.y, m_fPositionDim3_Z);
		// For Horizontal, the 2D y becomes world z and the height is fixed at m_fPositionDim3_Y.
		if(m_CameraType == CameraType.Horizontal)
		{
			_pos.y = m_fPositionDim3_Y;
			_pos.z = _instantPosition.y;
		}

		transform.localPosition = _pos;
	}




	// checking unity orthosize if in unity_assert range
	// saveguard against unity crashes
	protected virtual void SetSaveOrthoSize (float _orthoSize)
	{
		// Rejects NaN, infinities and sizes outside 1..10000, logging them and leaving the camera
		// unchanged. A rejected target keeps IsOrthoSizeAdjusted false, so Update retries it and
		// logs again every frame.
		if( (float.IsNaN(_orthoSize))
		  || (float.IsInfinity(_orthoSize))
		  || (float.IsNegativeInfinity(_orthoSize))
		  || (float.IsPositiveInfinity(_orthoSize))
		  || (_orthoSize == float.NaN)
		  || (_orthoSize == float.NegativeInfinity)
		  || (_orthoSize == float.PositiveInfinity)
		  || (_orthoSize <  float.MinValue)
		  || (_orthoSize> float.MaxValue)
		  || (_orthoSize < 1f)
		  || (_orthoSize > 10000f)
		)
		{
			CDralaviaDebug.LogError("invalid orthosize");

			CDralaviaDebug.LogError("orthoSize: " + _orthoSize);

			return;
		}

		m_instanceUnityCamera.orthographicSize = _orthoSize;
	}



	protected virtual void OnPreCull()
	{
		if(m_bFlippedCamera == true)
		{
			Camera cam = GetComponent<Camera>();
			// Matrices are reset first so the mirror is applied once per frame rather than
			// compounding. Scaling projection x by -1 mirrors the image left to right.
			cam.ResetWorldToCameraMatrix();
			cam.ResetProjectionMatrix();
			cam.projectionMatrix = cam.projectionMatrix * Matrix4x4.Scale(new Vector3(-1, 1, 1));
		}
	}


	
	// ********************** public  ***

	public virtual void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, CameraType _cameraType, float _initOrthoSize, int _CullingMask)
	{
		// Never flipped; the given camera type is kept.
		Activate (_leftBottomBorderPos, _rightTopRightPos, 			// activate:
		          _initOrthoSize, false, _CullingMask, _cameraType);
	}

	public virtual void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, CameraType _cameraType, float _initOrthoSize)
	{
		int _cullingmask = 17;
		
		Activate (_leftBottomBorderPos, _rightTopRightPos, 			// activate:
		          _initOrthoSize, false, _cullingmask, _cameraType);
	}
	
	public void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos,
	                     float _initOrthoSize, bool _cameraFlipped, int _cullingmask)
	{
		// Defaults to a Vertical camera.
		Activate (_leftBottomBorderPos, _rightTopRightPos, 			// activate:
		          _initOrthoSize, _cameraFlipped, _cullingmask, CameraType.Vertical);
	}

	public void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos,
	                     float _initOrthoSize, bool _cameraFlipped, int _cullingmask, CameraType _cameraType)
	{
		// Order matters. The ortho limits come from the arena first, then the initial size is
		// clamped and applied at once, and then the arena centre is clamped with limits computed
		// from that new size.
		Activated = true;
		m_CameraType = _cameraType;

		// set culling mask
		m_instanceUnityCamera.cullingMask = _cullingmask;

		// set arena pos and size
		m_vArenaPos = (_leftBottomBorderPos + _rightTopRightPos) * 0.5f; // pos + half size
		
		// The span is taken as an absolute value, so the corners may come in either order. For
		// example, (-10,-5) and (30,15) give centre (10,5) and size (40,20).
		if(_rightTopRightPos.x > _leftBottomBorderPos.x)
			m_vArenaSize.x = _rightTopRightPos.x - _leftBottomBorderPos.x;
		else
			m_vArenaSize.x = _leftBottomBorderPos.x - _rightTopRightPos.x;

		if(_rightTopRightPos.y > _leftBottomBorderPos.y)
			m_vArenaSize.y = _rightTopRightPos.y - _leftBottomBorderPos.y;
		else
			m_vArenaSize.y = _leftBottomBorderPos.y - _rightTopRightPos.y;

		// get - max zoom size
		CalcOrthoSizeLimits();

		// set current orthosize (uses limits)
		SetCameraOrthoSize (_initOrthoSize, true);
		
		// set current position to the arena center and restrict the max position by the orthosize
		SetCameraPosition (m_vArenaPos, true); // AdjustPosition is inlined
		
		// set fliped camera
		m_bFlippedCamera = _cameraFlipped;
		
		CDralaviaDebug.Log("Activate Camera; ArenaPos: "+m_vArenaPos +" ArenaSize: "+m_vArenaSize);
	}
	
	public void SetCameraBounds(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos)
	{
		// set arena pos and size
		m_vArenaPos = (_leftBottomBorderPos + _rightTopRightPos) * 0.5f; // pos + half size
		
		// Same arena step as in Activate, but neither the target position nor the ortho size is
		// re-clamped here.
		if(_rightTopRightPos.x > _leftBottomBorderPos.x)
			m_vArenaSize.x = _rightTopRightPos.x - _leftBottomBorderPos.x;
		else
			m_vArenaSize.x = _leftBottomBorderPos.x - _rightTopRightPos.x;
		
		if(_rightTopRightPos.y > _leftBottomBorderPos.y)
			m_vArenaSize.y = _rightTopRightPos.y - _leftBottomBorderPos.y;
		else
			m_vArenaSize.y = _leftBottomBorderPos.y - _rightTopRightPos.y;
		
		// get - max zoom size
		CalcOrthoSizeLimits();
	}

	public virtual Vector2 SetCameraPosition(Vector2 _position)
	{	return SetCameraPosition(_position, false); }

	public virtual Vector2 SetCameraPosition(Vector2 _position, bool _instant)
	{
		// An unchanged target returns at once without recomputing limits or moving the transform,
		// even when _instant is set.
		if(_position == PositionTargetValue)
			return PositionTargetValue;

		CalcCameraPositionLimits();
		AdjustPositionTargetValue (_position);

		// Without _instant, the transform is moved by Update's position adjustment.
		if(_instant)
			AdjustCameraPosition (PositionTargetValue);

		return PositionTargetValue;
	}

	protected void AdjustPositionTargetValue(Vector2 _position)
	{ AdjustPositionTargetValue(_position, false); }

	protected void AdjustPositionTargetValue(Vector2 _position, bool _force)
	{
		// _force or disabled clamping stores the position as given.
		if(!_force && ClampCamera)
		{
			m_vPositionTargetValue.x = CUtils.Clamp(_position.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
			m_vPositionTargetValue.y = CUtils.Clamp(_position.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);
		}
		else
			m_vPositionTargetValue = _position;
	}

	protected virtual void ClampTargetCameraPosition()
	{
		AdjustPositionTargetValue (PositionTargetValue);
	}

	protected virtual Vector2 ClampTargetCameraPosition(Vector2 _newPosition)
	{
		if(ClampCamera)
		{
			_newPosition.x = CUtils.Clamp(_newPosition.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
			_newPosition.y = CUtils.Clamp(_newPosition.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);
		}
		
		return _newPosition;
	}

	public virtual bool IsPositionAdjusted()
	{
		// Differences up to 0.05 world units count as reached.
		if(Vector2.Distance(Position, PositionTargetValue) > 0.05f)
			return false;
		
		return true;
	}

	public virtual float SetCameraOrthoSize(float _orthoSize)
	{
		return SetCameraOrthoSize(_orthoSize, false);
	}

	public virtual float SetCameraOrthoSize(float _orthoSize, bool _instant)
	{
		// An unchanged target returns without recomputing limits or applying the size.
		if(_orthoSize == m_fOrthoSizeTargetValue)
			return m_fOrthoSizeTargetValue;

		// value inbetter limits
		m_fOrthoSizeTargetValue = CUtils.Clamp(_orthoSize, m_fOrthoSizeMin, m_fOrthoSizeMax);
		
		// update new limits
		CalcCameraPositionLimits();
		
		// calc min position of target pos
		ClampTargetCameraPosition ();
		
		// direct set cameraOrthosize
		if(_instant)
		{
			// The limits above came from the size applied before this call. Update recomputes them
			// once the new size is applied, and without _instant the size is applied there.
			SetSaveOrthoSize(m_fOrthoSizeTargetValue);
		}

		return m_fOrthoSizeTargetValue;
	}
	
	public virtual bool IsOrthoSizeAdjusted()
	{
		if (m_instanceUnityCamera == null)
			return false;

		// An exact comparison works because SetSaveOrthoSize stores the value unchanged.
		if(m_instanceUnityCamera.orthographicSize != OrthoSizeTargetValue)
			return false;

		return true;
	}

	public void SetManualOrthoSize(float _manualMinOrthoSize, float _manualMaxOrthoSize)
	{
		// Arguments of zero or below keep the previous manual value, so one limit can be changed
		// alone: (0, 80) changes only the maximum.
		if(_manualMaxOrthoSize > 0f)
			m_fMaxOrthoSizeManual = _manualMaxOrthoSize;

		if(_manualMinOrthoSize > 0f)
			m_fMinOrthoSizeManual = _manualMinOrthoSize;

		// correction: min size equals max size if it set beyond max size
		if(m_fMinOrthoSizeManual > m_fMaxOrthoSizeManual)
		{
			// A minimum above the maximum is lowered to it, which fixes the zoom.
			m_fMinOrthoSizeManual = m_fMaxOrthoSizeManual; 

			CDralaviaDebug.LogWarning("manual ortho size: min size = max size");
		}

		// Before activation the values are only stored, and Activate applies them through
		// CalcOrthoSizeLimits.
		if(Activated == true)
			CalcOrthoSizeLimits();
	}
	
	// calc limits: min and max ortho size in unity metric
	// -> ortho size limits in unity metric with min and max zoom size
	protected virtual void CalcOrthoSizeLimits()
	{
		CalcOrthoSizeLimits (m_vArenaSize, out m_fOrthoSizeMin, out m_fOrthoSizeMax);
	}
	
	// calc limits: min and max ortho size in unity metric; does not change camera limits
	protected void CalcOrthoSizeLimits (Vector2 _ArenaSize, out float _minOrthoSize, out float _maxOrthoSize)
	{
		// Copies the manual values into both the fields and the out parameters.
		m_fOrthoSizeMin = m_fMinOrthoSizeManual;
		_minOrthoSize = m_fOrthoSizeMin;
		
		m_fOrthoSizeMax = m_fMaxOrthoSizeManual;
		_maxOrthoSize = m_fOrthoSizeMax;
	}
	
	// calc max available camera position
	public virtual void CalcCameraPositionLimits(float _orthoSize, out Vector2 _minPos, out Vector2 _maxPos)
	{
		// (CROSS CHECK) left-bottom: BoardSize - OrthoSize (vertical distance)
		// rightTop: OrthoSize - BB.Min
		
		// calculate horizontal border
		_maxPos.x = m_vArenaSize.x * 0.5f - _orthoSize * CGameGlobals.screenAspectRatio;
		_minPos.x = - _maxPos.x;
		
		// calculate vertical border
		_maxPos.y = m_vArenaSize.y * 0.5f - _orthoSize;
		_minPos.y = - _maxPos.y;
		
		_maxPos = _maxPos + m_vArenaPos;
		_minPos = _minPos + m_vArenaPos;
	}
	
	// calc max available camera position; set new limits
	protected void CalcCameraPositionLimits()
	{
		if (m_instanceUnityCamera == null)
		{
			CDralaviaDebug.LogError("Unity camera is null");
			return;
		}

		// Uses the applied ortho size, not the target.
		CalcCameraPositionLimits (m_instanceUnityCamera.orthographicSize, out m_vPositionLeftBottom, out m_vPositionRightTop);
	}

	protected virtual void Zoom()
	{
		if (CInputManager.Instance == null)
			return;
		
		if( CInputManager.Instance.ActivatedZoom )
		{
			// A positive CurrentZoom lowers the ortho size, which zooms in. For example, 0.5 gives
			// an offset of 1.6, so size 20 targets 18.4; that target is clamped and then applied
			// by Update.
			float _zoomOffset = CInputManager.Instance.CurrentZoom * 3.2f;

			SetCameraOrthoSize( m_instanceUnityCamera.orthographicSize - _zoomOffset );
			
			if (m_OnZoom != null)
				m_OnZoom.Invoke();
		}
	}
	

	protected void Scrolling()
	{
		if (CInputManager.Instance == null)
			return;

		if( CInputManager.Instance.ActivatedScrolling )
		{
			Vector2 _scrollDelta = CInputManager.Instance.CurrentScrollDeltaPosition;
			// Rays run through the previous pointer viewport point and that point plus the delta.
			Ray _ray = m_instanceUnityCamera.ViewportPointToRay(CInputManager.Instance.PreMousePosition);
			Ray _ray2 = m_instanceUnityCamera.ViewportPointToRay(CInputManager.Instance.PreMousePosition+_scrollDelta);
			float _fDistance = 0f;
			m_ScrollingPlane.Raycast(_ray, out _fDistance);
			Vector3 _vPos = _ray.GetPoint(_fDistance);
			m_ScrollingPlane.Raycast(_ray2, out _fDistance);
			Vector3 _vPos2 = _ray2.GetPoint(_fDistance);
			
			// The world x and z of the difference become the 2D delta, matching the Horizontal
			// mapping.
			Vector3 _vDiff = _vPos2-_vPos;
			
			_scrollDelta.x = _vDiff.x;
			_scrollDelta.y = _vDiff.z;
			
			if (m_bScrollingFreezeXActive)
				_scrollDelta.x = 0;
			
			if (m_bScrollingFreezeYActive)
				_scrollDelta.y = 0;

			// A zero delta still goes through, so OnScroll fires every frame while scrolling is
			// active, and SetCameraPosition then returns early for the unchanged target.
			if(_scrollDelta.magnitude > 0f)
				CalcScrollingCameraPosition (_scrollDelta);
			else // camera snap positions
				CalcScrollingCameraPosition (Vector2.zero);
			
		}
	}
	
	protected virtual void CalcScrollingCameraPosition(Vector2 _positionDiff)
	{
		// inlined: AdjustCameraPosition
		Vector2 _newPosition = PositionTargetValue;
		// The drag delta is subtracted from the target, and a flipped camera adds it because its
		// image is mirrored.
		if (!FlippedCamera)
			_newPosition -= _positionDiff;
		else
			_newPosition += _positionDiff;

		// scrolling event
		if (m_OnScroll != null)
			if (m_OnScroll.Valid)
				m_OnScroll.Invoke();

		// scrolling move event
		if (_positionDiff.SqrMagnitude() >= 2f)
		{
			// A delta with squared length of at least 2, such as (1,1), cancels any MovePositionTo
			// animation and raises OnScrollMove.
			StopMoving();
			if (m_OnScrollMove != null)
				if (m_OnScrollMove.Valid)
					m_OnScrollMove.Invoke();
		}

		// Applied instantly, so the transform follows the drag in the same frame.
		SetCameraPosition (_newPosition, true);
	}
}

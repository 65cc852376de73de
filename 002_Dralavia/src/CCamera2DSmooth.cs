/*
 * Gives the 2D camera eased motion. Position and orthographic size move a fraction of the way to
 * their target values each frame. After a drag ends, the camera keeps coasting with a decaying
 * speed. Near the arena border it is pushed back inside a tolerance band. Activate stores the
 * smoothing factors and tolerance, calls the base activation, then precomputes the largest ortho
 * size that fits the arena shrunk by the tolerance. CalcScrollingCameraPosition records the drag
 * delta that Update later reuses for coasting. While fix scrolling is active, the camera's y
 * follows the line between two points, both in Update and in ClampTargetCameraPosition.
 */
using System;
using UnityEngine;

public class CCamera2DSmooth : CCamera2D
{
	/// <summary>
	/// Created on first access to Instance and returned from then on.
	/// </summary>
	static private CCamera2DSmooth m_instance;

    protected float m_fPositionCurrentTotalDistance;

    /// <summary>
    /// Width of the band inside the position limits where the camera is pushed back inward. It is
    /// also taken off each side of the arena when the ortho size limit is computed. Zero turns off
    /// the border push in Update.
    /// </summary>
    protected float m_fPositionBorderTolerance;

    /// <summary>
    /// Largest ortho size for the arena shrunk by the tolerance, computed once in Activate. Update
    /// pulls the size back down toward it whenever the size exceeds it.
    /// </summary>
    protected float m_fOrthoSizeMaxMinusTolerance;

    protected Boolean m_bFixScrollActive;

    /// <summary>
    /// The two endpoints set in ActivateFixScrolling bound the y range of the fix scroll line; the
    /// Current copies, set equal to them at activation, define the line that is evaluated.
    /// </summary>
    protected Vector2 m_vFixScrollLeftPosition;

    protected Vector2 m_vFixScrollRightPosition;

    protected Vector2 m_vFixScrollDirection;

    protected Vector2 m_vFixScrollCurrentLeftPosition;

    protected Vector2 m_vFixScrollCurrentRightPosition;

    protected Vector2 m_vFixScrollCurrentDirection;

	private bool m_bSmoothScrollingEnabled;
	private bool m_bSmoothScrollingActive;

	/// <summary>
	/// The last drag delta. Once the drag is released, Update applies it as a per-frame step that
	/// decays over time.
	/// </summary>
	protected Vector2 m_vScrollSpeed;

	protected float m_fOrthoSizeSmoothFactor = 1.0f;
	protected float m_fPositionSmoothFactor = 1.0f;
	protected float m_fPositionBorderToleranceSmoothFactor = 1.0f;
	protected float m_fOrthoSizeBorderToleranceSmoothFactor = 1.0f;

	/// <summary>
	/// Decay rate of the coasting speed per second. Higher values stop the coast sooner.
	/// </summary>
	private float m_fScrollStiffness = 1.0f;

	static public CCamera2DSmooth Instance
	{
		get
		{
			if( m_instance == null)
			{
				// Creates the Unity camera through InitCamera and attaches this component to that
				// camera's game object.
				InitCamera(out m_instanceUnityCamera);
				m_instance = m_instanceUnityCamera.gameObject.AddComponent<CCamera2DSmooth>();
			}
			return m_instance;
		}
	}

	public Boolean SmoothScrollingEnabled
	{
		set
		{
			m_bSmoothScrollingEnabled = value;
		}
		get
		{
			return m_bSmoothScrollingEnabled;
		}
	}

	public float ScrollStiffness
	{
		set
		{
			m_fScrollStiffness = value;
		}
		get
		{
			return m_fScrollStiffness;
		}
	}

	public Boolean SmoothScrollingActive
	{
		get
		{
			return m_bSmoothScrollingActive;
		}
	}

	/// <summary>
	/// Activates the smooth camera.
	/// </summary>
	/// <param name="_leftBottomBorderPos">positions in unity coords</param>
	/// <param name="_rightTopRightPos">positions in unity coords</param>
	public override void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, CameraType _cameraType, float _initOrthoSize)
    {
        // Fixed culling mask value passed to the full overload along with the other defaults:
        // tolerance 10, all smoothing factors 1, not flipped.
        Int32 cullingMask = 17;
        Activate(_leftBottomBorderPos, _rightTopRightPos, 10.0f, 1.0f, 1.0f, 1.0f, _initOrthoSize, false, cullingMask, _cameraType);
    }

    public virtual void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, float _borderTolerance, float _borderToleranceSmoothFactor, float _orthoSizeSmoothFactor, float _positionSmoothFactor, float _initOrthoSize, Boolean _cameraFlipped, Int32 _cullingmask)
    {
        // This overload passes all arguments on and forces CameraType.Vertical.
        Activate(_leftBottomBorderPos, _rightTopRightPos, _borderTolerance, _borderToleranceSmoothFactor, _orthoSizeSmoothFactor, _positionSmoothFactor, _initOrthoSize, _cameraFlipped, _cullingmask, CameraType.Vertical);
    }

    public virtual void Activate(Vector2 _leftBottomBorderPos, Vector2 _rightTopRightPos, float _borderTolerance, float _borderToleranceSmoothFactor, float _orthoSizeSmoothFactor, float _positionSmoothFactor, float _initOrthoSize, Boolean _cameraFlipped, Int32 _cullingmask, CameraType _cameraType)
    {
        m_fPositionBorderTolerance = _borderTolerance;
        m_fPositionBorderToleranceSmoothFactor = _borderToleranceSmoothFactor;
		m_fOrthoSizeSmoothFactor = _orthoSizeSmoothFactor;
		m_fPositionSmoothFactor = _positionSmoothFactor;
        this.Activate(_leftBottomBorderPos, _rightTopRightPos, _initOrthoSize, _cameraFlipped, _cullingmask, _cameraType);
		// Every activation through this overload leaves Y scrolling frozen.
		ScrollingFreezeYActive = true;

        // calc OrthoSizeMaxMinusTolerance at activation for later use, because it is a time consuming task
        Vector2 borderPosMinusTolerance = new Vector2(m_vArenaSize.x - (2.0f * m_fPositionBorderTolerance), m_vArenaSize.y - (2.0f * m_fPositionBorderTolerance));

        Single dummy_minOrtho;
        // Only the maximum is kept; the minimum is discarded.
        CalcOrthoSizeLimits(borderPosMinusTolerance, out dummy_minOrtho, out m_fOrthoSizeMaxMinusTolerance);
    }

    public virtual void ActivateFixScrolling(Vector2 _fixScrollLeftPos, Vector2 _fixScrollRightPos)
    {
        m_bFixScrollActive = true;
        
        m_vFixScrollLeftPosition = _fixScrollLeftPos;
        m_vFixScrollRightPosition = _fixScrollRightPos;
        // Example: left (0,0) and right (10,5) give a direction of about (0.894, 0.447).
        m_vFixScrollDirection = (_fixScrollRightPos - _fixScrollLeftPos).normalized;

        m_vFixScrollCurrentDirection = m_vFixScrollDirection;
        m_vFixScrollCurrentLeftPosition = m_vFixScrollLeftPosition;
        m_vFixScrollCurrentRightPosition = m_vFixScrollRightPosition;
    }

    public virtual void DeactivateFixScrolling()
    {
        m_bFixScrollActive = false;
    }

    public virtual Boolean GetFixScrollPositionRatioFactor(out float _ratioFactor)
    {
        // Returns false with a factor of 1 when both endpoints share the same y. Otherwise the
        // factor is a fixed 4:3 ratio divided by the line's x/y slope. Example: left (0,0) and
        // right (8,4) give slope 2 and factor 0.667.
        _ratioFactor = 1.0f;

        float xDiff = m_vFixScrollRightPosition.x - m_vFixScrollLeftPosition.x;
        float yDiff = m_vFixScrollRightPosition.y - m_vFixScrollLeftPosition.y;
        if(yDiff == 0)
        {
            return false;
        }
        else
        {
            float fixScrollPosSlope = xDiff / yDiff;
            float cameraAspectRatio = 4.0f / 3.0f;

            _ratioFactor = cameraAspectRatio / fixScrollPosSlope;

            return true;
        }
    }

	public void StopSmoothMoving()
	{
		// Snaps the target to the current position so UpdateAdjustPosition has nothing left to
		// approach, and clears the coasting speed.
		PositionTargetValue = Position;
		this.m_vScrollSpeed = new Vector2();
		m_bSmoothScrollingActive = false;
		
		StopMoving();
	}

    public override void Update()
    {
        base.Update();

        // While input is blocked, both coasting and the border correction are skipped for this
        // frame.
        if (InputBlocked)
        {
            return;
        }
		
		// Coasting runs only when no drag is in progress. It steps from the target value rather
		// than the current position, and a flipped camera moves the opposite way.
		if(!CInputManager.Instance.ActivatedScrolling && m_bSmoothScrollingEnabled)
		{
			m_bSmoothScrollingActive = true;
			Vector2 newPosition = PositionTargetValue;
			if(!FlippedCamera)
			{
				newPosition -= m_vScrollSpeed;
			}
			else
			{
				newPosition += m_vScrollSpeed;	
			}
			// Multiplies the speed by (1 - stiffness * deltaTime). Example: stiffness 1 at
			// deltaTime 0.016 cuts the speed by 1.6 percent per frame. Below a magnitude of 0.1
			// the speed is zeroed and coasting ends.
			m_vScrollSpeed -= m_vScrollSpeed * (m_fScrollStiffness) * Time.deltaTime;
			if(m_vScrollSpeed.magnitude < 0.1)
			{
				this.m_vScrollSpeed = new Vector2();
				m_bSmoothScrollingActive = false;
			}
			SetCameraPosition(newPosition);
		}

        if (Activated && ((m_fPositionBorderTolerance > 0.0f) || (m_bFixScrollActive)))
        {
            // calc camera position limitations
            CalcCameraPositionLimits();
            // Inner edges of the tolerance band. Example: a left limit of 0 with tolerance 10
            // gives an inner left edge of 10.
            float leftBorderPosMinusTolerance = m_vPositionLeftBottom.x + m_fPositionBorderTolerance;
            float rightBorderPosMinusTolerance = m_vPositionRightTop.x - m_fPositionBorderTolerance;
            float bottomBorderPosMinusTolerance = m_vPositionLeftBottom.y + m_fPositionBorderTolerance;
            float topBorderPosMinusTolerance = m_vPositionRightTop.y - m_fPositionBorderTolerance;

            // calc adjust position
            Vector2 adjustPosition = Position;

            float adjustOrthoSize = m_instanceUnityCamera.orthographicSize;

            if ((m_fPositionBorderTolerance > 0.0f) && ((m_bClampCamera)))
            {
                if (IsPositionAdjusted())
                {
					// The x and y axes are corrected independently. Inside the band, the position
					// moves inward by tolerance * ease * deltaTime, where the ease factor comes
					// from the position's distance past the inner edge.
					float deltaTime = CUtils.DeltaTime * m_fPositionBorderToleranceSmoothFactor;
                    if (adjustPosition.x <= leftBorderPosMinusTolerance)
                    {
                        float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.SinTime, adjustPosition.x, leftBorderPosMinusTolerance, m_fPositionBorderTolerance);
                        adjustPosition.x = adjustPosition.x + m_fPositionBorderTolerance * easeFactor * deltaTime;
                    }
                    else if (adjustPosition.x >= rightBorderPosMinusTolerance)
                    {
                        float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.SinTime, adjustPosition.x, rightBorderPosMinusTolerance, m_fPositionBorderTolerance);
                        adjustPosition.x = adjustPosition.x - m_fPositionBorderTolerance * easeFactor * deltaTime;
                    }

                    if (adjustPosition.y <= bottomBorderPosMinusTolerance)
                    {
                        float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.SinTime, adjustPosition.y, bottomBorderPosMinusTolerance, m_fPositionBorderTolerance);
                        adjustPosition.y = adjustPosition.y + m_fPositionBorderTolerance * easeFactor * deltaTime;
                    }
                    else if (adjustPosition.y >= topBorderPosMinusTolerance)
                    {
                        float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.SinTime, adjustPosition.y, topBorderPosMinusTolerance, m_fPositionBorderTolerance);
                        adjustPosition.y = adjustPosition.y - m_fPositionBorderTolerance * easeFactor * deltaTime;
                    }
                }

                // An ortho size above the precomputed limit shrinks by its excess, eased and
                // scaled by 10 * deltaTime.
                if (adjustOrthoSize > m_fOrthoSizeMaxMinusTolerance)
                {
                    float deltaTime = CUtils.DeltaTime * 10.0f * m_fOrthoSizeBorderToleranceSmoothFactor;
                    float orthoSizeDiff = adjustOrthoSize - m_fOrthoSizeMaxMinusTolerance;
                    float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.SinTime, adjustOrthoSize, m_fOrthoSizeMaxMinusTolerance, m_fOrthoSizeMax - m_fOrthoSizeMaxMinusTolerance, 0.3f);
                    adjustOrthoSize -= orthoSizeDiff * easeFactor * deltaTime;
                }
            }

            // adjust y position to camera scroll function
            if (m_bFixScrollActive)
            {
                // Fix scrolling overrides y with the line's value at the current x, kept within
                // the inner band.
                float newPosY = GetFixScrollingVectorFunctionYValue(adjustPosition.x);
                float clampedPosY = CUtils.Clamp(newPosY, bottomBorderPosMinusTolerance, topBorderPosMinusTolerance);
                
                adjustPosition.y = clampedPosY;
            }

            // adjust camera position if needed
            if (Position != adjustPosition)
            {
                AdjustCameraPosition(adjustPosition);
                AdjustPositionTargetValue(adjustPosition);
            }
            if (m_instanceUnityCamera.orthographicSize != adjustOrthoSize)
            {
                SetSaveOrthoSize(adjustOrthoSize);
                // Updating the target as well keeps UpdateAdjustOrthoSize from easing the size
                // back out again.
                m_fOrthoSizeTargetValue = adjustOrthoSize;
            }
        }
    }

    protected override void UpdateAdjustOrthoSize()
    {
        if (m_instanceUnityCamera == null)
        {
            return;
        }

        // Calc new Value
        float deltaTime = 60.0f * CUtils.DeltaTime * m_fOrthoSizeSmoothFactor;
        float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.SinTime, m_instanceUnityCamera.orthographicSize, OrthoSizeTargetValue, 100.0f, 0.2f);
        float valueDiff = OrthoSizeTargetValue - m_instanceUnityCamera.orthographicSize;
        float newValue = m_instanceUnityCamera.orthographicSize + valueDiff * easeFactor * deltaTime;

        // Clamp CamValue between lastValue and OrthoSizeTargetValue to assure smooth changing between last and next value
        if (    ((m_instanceUnityCamera.orthographicSize < OrthoSizeTargetValue) && (newValue > OrthoSizeTargetValue))
           ||   ((m_instanceUnityCamera.orthographicSize > OrthoSizeTargetValue) && (newValue < OrthoSizeTargetValue))
           ) 
        {
            newValue = OrthoSizeTargetValue;
        }

        // adjust new Value
        newValue = CUtils.Clamp(newValue, m_fOrthoSizeMin, m_fOrthoSizeMax);

        // save final new value
        SetSaveOrthoSize(newValue);
    }

    protected override void UpdateAdjustPosition()
    {
        // Calc new Value
        float deltaTime = 30.0f * CUtils.DeltaTime * m_fPositionSmoothFactor;
        Vector2 valueDiff = PositionTargetValue - Position;
        float easeFactor = CUtils.GetEaseFactor(CUtils.EaseType.SinTime, 0.0f, valueDiff.magnitude, 500.0f, 0.2f);
        Vector2 newValue = Position + valueDiff * easeFactor * deltaTime;

        // Clamp newValue between lastValue and PositionTargetValue to assure smooth changing between last and next value
        if (    ((Position.x < PositionTargetValue.x) && (newValue.x > PositionTargetValue.x))
           ||   ((Position.x > PositionTargetValue.x) && (newValue.x < PositionTargetValue.x)))
        {
            newValue.x = PositionTargetValue.x;
        }
        if (((Position.y < PositionTargetValue.y) && (newValue.y > PositionTargetValue.y))
           || ((Position.y > PositionTargetValue.y) && (newValue.y < PositionTargetValue.y)))
        {
            newValue.y = PositionTargetValue.y;
        }
        // Clamping here keeps the eased step inside the position limits and, while fix scrolling
        // is active, on the line.
        newValue = ClampTargetCameraPosition(newValue);

        // adjust new Value
        AdjustCameraPosition(newValue);
    }
    protected override Vector2 ClampTargetCameraPosition(Vector2 _newPosition)
    {
        // Without camera clamping the position is returned unchanged. With fix scrolling, y comes
        // from the line, is kept within the tolerance band, and is then clamped to the full
        // limits.
        if (ClampCamera)
        {
            _newPosition.x = CUtils.Clamp(_newPosition.x, m_vPositionLeftBottom.x, m_vPositionRightTop.x);
            if (m_bFixScrollActive)
            {
                _newPosition.y = GetFixScrollingVectorFunctionYValue(_newPosition.x);
                float bottomBorderPosMinusTolerance = m_vPositionLeftBottom.y + m_fPositionBorderTolerance;
                float topBorderPosMinusTolerance = m_vPositionRightTop.y - m_fPositionBorderTolerance;
                _newPosition.y = CUtils.Clamp(_newPosition.y, bottomBorderPosMinusTolerance, topBorderPosMinusTolerance);
            }
            _newPosition.y = CUtils.Clamp(_newPosition.y, m_vPositionLeftBottom.y, m_vPositionRightTop.y);
        }

        return _newPosition;
    }
	
	public float GetFixScrollingVectorFunctionYValue(float _cameraXPos)
	{
		// calc function y value at the camera x 
        float directionRelativeXDiff = (_cameraXPos - m_vFixScrollCurrentLeftPosition.x) / m_vFixScrollCurrentDirection.x;
        float funcValue = m_vFixScrollCurrentLeftPosition.y + directionRelativeXDiff * m_vFixScrollCurrentDirection.y;

        // Keeps y between the endpoints' y values, so the line does not extend beyond its ends.
        float fixScrollUpperValue = (m_vFixScrollLeftPosition.y > m_vFixScrollRightPosition.y) ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y;
        float fixScrollLowerValue = (m_vFixScrollLeftPosition.y < m_vFixScrollRightPosition.y) ? m_vFixScrollLeftPosition.y : m_vFixScrollRightPosition.y;
        if (funcValue > fixScrollUpperValue)
        {
            funcValue = fixScrollUpperValue;
        }
        else if (funcValue < fixScrollLowerValue)
        {
            funcValue = fixScrollLowerValue;
        }

        // Orthographic size is half the view height, so adding it lifts the camera center until
        // the line sits at the bottom edge of the view. Example: y 2 with size 5 gives 7.
        funcValue += m_instanceUnityCamera.orthographicSize;
	
		return funcValue;
	}

    protected override void CalcScrollingCameraPosition(Vector2 _positionDiff)
    {
        // Acts only while Fire1 is held. The drag delta is zeroed when there are no touches, when
        // there are two or more, or when the first touch is over a UI object. The delta that
        // reaches the base call is also stored as the coasting speed.
        if (Input.GetButton("Fire1"))
        {
            int count = CInputManager.Instance.GetTouchCount();
            if (count == 0)
            {
                _positionDiff = Vector2.zero;
            }
            else if (count >= 2)
            {
                _positionDiff = Vector2.zero;
            }
            else if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(CInputManager.Instance.GetTouch(0).fingerId))
            {
                _positionDiff = Vector2.zero;
            }

            base.CalcScrollingCameraPosition(_positionDiff);
			m_vScrollSpeed = _positionDiff;
        }
    }
}

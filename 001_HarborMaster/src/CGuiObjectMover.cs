/*
 * Slides a RectTransform between two reference transforms. A factor runs from 0 at m_TransformIn
 * to 1 at m_TransformOut. Each frame it moves by speed times frame time in the current direction
 * and is clamped. Awake snaps to the chosen starting end, MoveToIn and MoveToOut set the direction
 * and can snap, and Toggle reverses it.
 */
using UnityEngine;

public class CGuiObjectMover : MonoBehaviour
{
	public bool m_CamInScreenSpace;
	public RectTransform	m_TransformIn;
	public RectTransform	m_TransformOut;
	public bool				m_Horizontal		= true;
	public float			m_fSpeed			= 1.0f;
	public bool				m_InitialOut		= true;

	private float			m_fFactor;
	private float			m_fMoveDir			= 1.0f;

	public void Awake()
	{
		if ( m_InitialOut )
			MoveToOut( true );
		else
			MoveToIn( true );
	}


	public void Toggle()
	{
		m_fMoveDir *= -1.0f;
	}


	public void MoveToIn( bool _bImmediately )
	{
		if ( _bImmediately )
		{
			m_fFactor	= 0.0f;
			DoTransform();
		}

		m_fMoveDir = -1.0f;
	}


	public void MoveToOut( bool _bImmediately )
	{
		if ( _bImmediately )
		{
			m_fFactor	= 1.0f;
			DoTransform();
		}

		m_fMoveDir = +1.0f;
	}


	public void Update()
	{
		// Example: speed 2 at 60 fps adds about 0.033 per frame, so a full pass takes half a
		// second; at an end the clamp holds the object there until the direction changes.
		m_fFactor += m_fMoveDir * m_fSpeed * Time.deltaTime;
		m_fFactor = Mathf.Clamp( m_fFactor, 0.0f, 1.0f );

		DoTransform();
	}


	private void DoTransform()
	{
		if ( m_TransformIn == null || m_TransformOut == null )
			return;

		RectTransform myTransform = GetComponent<RectTransform>();

		Vector3 vCurrPosition = myTransform.position;

		Vector3 vTargetOffsetPosition = m_TransformOut.position - m_TransformIn.position;
		
		// In this mode all axes are interpolated; otherwise only x or only y follows the reference
		// points, and the other coordinates keep their current values.
		if(m_CamInScreenSpace)
		{
			myTransform.position = m_TransformIn.position + vTargetOffsetPosition * m_fFactor;
		}
		else if ( m_Horizontal )
		{
			myTransform.position = new Vector3( m_TransformIn.position.x + m_fFactor * vTargetOffsetPosition.x, vCurrPosition.y, vCurrPosition.z );
		}
		else
		{
			myTransform.position = new Vector3( vCurrPosition.x, m_TransformIn.position.y + m_fFactor * vTargetOffsetPosition.y, vCurrPosition.z );
		}
	}
}

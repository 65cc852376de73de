/*
 * Singleton variant of the smooth 2D camera that attaches itself to the shared main camera,
 * targets the origin and sets the horizontal-mode height to zero. It also stores a rotation and
 * converts input scroll deltas into world units.
 */
using UnityEngine;

public class CCamera2DIsometric : CCamera2DSmooth
{
	// ********************** protected  ***

	private static CCamera2DIsometric m_instance;

	protected Vector3 m_vRotation;

	// ********************** static  ***

	public static CCamera2DIsometric Instance
	{
		get
		{
			if(m_instance == null)
			{
				InitCamera (out m_instanceUnityCamera);
				m_instance = m_instanceUnityCamera.gameObject.AddComponent<CCamera2DIsometric>();
				m_instance.SetCameraPosition (Vector2.zero);
				m_fPositionDim3_Y = 0f;
			}
			
			return m_instance;
		}
	}
	
   
	// ********************** public  ***

	public Vector3 Rotation { get { return m_vRotation; } set { m_vRotation = value; } }

	
	// ********************** protected  ***

	protected override void Awake ()
	{
		base.Awake();
	}

	protected override void CalcScrollingCameraPosition(Vector2 _positionDiff)
	{
		base.CalcScrollingCameraPosition (_positionDiff);
	}

	/// delta checking not implemented; attentioon if visible, delta != 0 and motion activated/using
	public Vector2 GetCurrentScrollDeltaWorldPosition()
	{
		if (CInputManager.Instance == null)
			return Vector2.zero;

		// worldposition: delta mouse x = 1 / second screen (ca. screen_width) = 64 * aspect
		Vector3 _res = CInputManager.Instance.CurrentScrollDeltaPosition * (CCamera2D.Instance.OrthoSize / 64f);

		return (Vector2)_res;
	}
}

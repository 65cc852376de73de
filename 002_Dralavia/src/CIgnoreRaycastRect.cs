/*
 * Canvas raycast filter that accepts a point only while enabled and when the point lies inside
 * m_Rect or the rect test is overridden. m_Rect is computed from a RectTransform at Awake and
 * whenever that property is set, or set directly through Rect, which asserts that no RectTransform
 * is assigned.
 */
using UnityEngine;

public class CIgnoreRaycastRect : MonoBehaviour, ICanvasRaycastFilter
{
	[SerializeField]
	private bool m_RaycastEnabled;

	[SerializeField]
	private bool m_OverrideRectTest;
	
	[SerializeField]
	private RectTransform m_RectTransform;
	
	private Rect m_Rect;
	
	public bool RaycastEnabled
	{
		get{ return m_RaycastEnabled;}
		
		set{ m_RaycastEnabled = value;}
	}	
	
	public bool OverrideRectTest
	{
		get{ return m_OverrideRectTest;}
		
		set{ m_OverrideRectTest = value;}
	}
		
	public RectTransform RectTransform
	{
		get{return m_RectTransform;}
		set
		{
			m_RectTransform = value;
			Recalc();
		}
	}
	
	public Rect Rect
	{
		get{return m_Rect;}
		set
		{
			m_Rect = value;
			CDralaviaDebug.Assert(m_RectTransform == null, "m_RectTransform need to be null if you want to set rect manually!");
		}
	}
	
	void Awake()
	{
		Recalc();
	}
	
	public void Recalc()
	{
		if(m_RectTransform != null)
		{
			m_Rect = ConstructHelper(m_RectTransform);
			CDralaviaDebug.LogError("SetRect: "+m_Rect);
		}
	}
	
	private static Rect ConstructHelper(RectTransform _Element)
	{
		Rect vNewRect = _Element.rect;
		Canvas vParentCanvas = _Element.GetComponentInParent<Canvas>();
		// The local rect is scaled by the parent canvas scale factor, then offset by the world
		// position: a rect at (-50,-25) of size 100x50 with factor 2 and position (400,300)
		// becomes (300,250) with size 200x100.
		vNewRect.position *= vParentCanvas.scaleFactor;
		vNewRect.width *= vParentCanvas.scaleFactor;
		vNewRect.height *= vParentCanvas.scaleFactor;
		vNewRect.position += (Vector2)_Element.position;		
		return vNewRect;
	}
	
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {	
		// The override skips only the rect test; a disabled filter still rejects every point.
		return (m_Rect.Contains(screenPoint) || m_OverrideRectTest) && m_RaycastEnabled;
    }
}

/*
 * Canvas raycast filter that returns the serialized flag: every point passes when enabled and none
 * when disabled.
 */
using UnityEngine;

public class CIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
	[SerializeField]
	private bool m_RaycastEnabled;
	
	public bool RaycastEnabled
	{
		get{ return m_RaycastEnabled;}
		
		set{ m_RaycastEnabled = value;}
	}
	
    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {	
		return m_RaycastEnabled;
    }
}

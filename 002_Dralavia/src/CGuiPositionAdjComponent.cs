/*
 * Keeps a GUI element's original position and returns it translated by the shared GUI manager, or
 * unchanged when no manager instance exists.
 */
using UnityEngine;
using System.Reflection;

[Obfuscation(Exclude = true)]
[AddComponentMenu("DRALAVIAGui/GuiPositionAdjustment")]
public class CGuiPositionAdjComponent : MonoBehaviour
{
	private Vector3 m_vOrigPos;
	public bool m_bAdjustVertically = true;
	public bool m_bAdjustHorizontally = true;

	public CGuiPositionAdjComponent()
	{
	}

	public Vector3 Init(Vector3 _vOrigPos)
	{
		m_vOrigPos = _vOrigPos;
		// Until Init runs, the stored position is Vector3.zero.
		return GetAdjustedPosition();
	}

	public Vector3 GetAdjustedPosition()
	{
		if (CGuiManager.Instance != null)
		{
			return CGuiManager.Instance.GetTranslatedPosition(m_vOrigPos, this);
		}
		return m_vOrigPos;
	}
}

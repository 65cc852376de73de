/*
 * Moves the object between m_vStartPos and m_vEndPos on a cosine ease, where fade positions 0, 0.5
 * and 1 map to the start, midpoint and end.
 */
using UnityEngine;

public class CFadeInComponentPosition : CFadeInComponentBase
{
	public Vector3 m_vStartPos;
	public Vector3 m_vEndPos;

	CGuiPositionAdjComponent m_PosAdj;

	public override void OnStart()
	{
		m_PosAdj = GetComponent<CGuiPositionAdjComponent>();
	}

	public override void FadeDirect(float _fPos)
	{
		float fScale = Mathf.PI / 2.0f + _fPos * Mathf.PI;
		fScale = Mathf.Sin(fScale) * -0.5f + 0.5f;

		if (m_PosAdj == null)
		{
			transform.localPosition = Vector3.Lerp(m_vStartPos, m_vEndPos, fScale);
		}
		else
		{
			// With a position-adjust component the eased point goes through CGuiManager's
			// translation; for a child it is first turned into a world point by the parent, and
			// the result is assigned as world position.
			Vector3 vNewPos = Vector3.Lerp(m_vStartPos, m_vEndPos, fScale);

			if (transform.parent == null)
			{
				transform.localPosition = CGuiManager.Instance.GetTranslatedPosition(vNewPos, m_PosAdj);
			}
			else
			{
				Vector3 vPosInLocalSpace = transform.parent.TransformPoint(vNewPos);

				vPosInLocalSpace = CGuiManager.Instance.GetTranslatedPosition(vPosInLocalSpace, m_PosAdj);
				
				transform.position = vPosInLocalSpace;
			}
		}
	}
}

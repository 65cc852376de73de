/*
 * Fades every child renderer's material in or out by writing an eased alpha to its _ColorFactor
 * and _Color properties.
 */
using UnityEngine;
using System.Collections.Generic;

public class CFadeInComponentAlpha : CFadeInComponentBase
{
	List<Material> m_Materials = new List<Material>();

	public override void OnStart()
	{
		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		foreach (Renderer renderer in renderers )
		{
			Material m = renderer.material;
			if( m != null )
			{
				m_Materials.Add(renderer.material);
			}
		}
	}

	public override void FadeDirect(float _fPos)
	{
		// Cosine ease: positions 0, 0.5 and 1 give alpha 0, 0.5 and 1.
		float fScale = Mathf.PI / 2.0f + _fPos * Mathf.PI;
		fScale = Mathf.Sin(fScale) * -0.5f + 0.5f;

		Color factor = Color.white;
		factor.a = fScale;

		for (int i = 0; i < m_Materials.Count; ++i)
		{
			m_Materials[i].SetColor("_ColorFactor", factor);
			m_Materials[i].SetColor("_Color", factor);
		}
	}
}

/*
 * Holds the exhibition link the overview menu works on, plus one cached 3D preview of the link's
 * current horse. GetOrCreateVisualHorse returns the cached preview while the horse is unchanged,
 * and otherwise destroys it and instantiates a new one; the overview menu's OnEnd calls
 * DestroyVisualHorse to release it.
 */
using HorseFarm.Exhibitions;
using UnityEngine;

public class CExhibitionSetupData
{
	private CExhibitionLink m_ExhibitionLink;
	private CVisualCharacter m_visualHorse;

	public CExhibitionSetupData(CExhibitionLink _link)
	{
		m_ExhibitionLink = _link;
	}

	public CExhibitionLink ExhibitionLink
	{
		get { return m_ExhibitionLink; }
	}

	public CExhibition Exhibition
	{
		get { return m_ExhibitionLink.Exhibition; }
	}

	public CVisualCharacter GetOrCreateVisualHorse()
	{
		CEntityHorse horse = ExhibitionLink.Horse;
		if (horse == null)
			return null;

		if (horse != null && m_visualHorse != null && m_visualHorse.Entity == horse)
			return m_visualHorse;

		// Entity not found. Make sure its gone before replacing it.
		DestroyVisualHorse();
		CVisualCharacter characterDefVisual = horse.Visual as CVisualCharacter;
		m_visualHorse = characterDefVisual.InstantiateDisabled();
		m_visualHorse.Entity = horse;

		return m_visualHorse;
	}

	public void DestroyVisualHorse()
	{
		if (m_visualHorse != null)
		{
			// DestroyImmediate removes the object at once, so a replacement can be created within
			// the same call.
			UnityEngine.Object.DestroyImmediate(m_visualHorse.gameObject);
			m_visualHorse = null;
		}
	}

	public void ClearAndDestroy()
	{
		DestroyVisualHorse();
	}
}

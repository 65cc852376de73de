/*
 * Copies the stored sorting layer name and order onto the Renderer of the ParticleSystem on the
 * same GameObject, once when Unity calls Start and again whenever either property is set.
 */
using UnityEngine;

public class CParticleRendererLayer : MonoBehaviour {

	[SerializeField]
	private int m_SortingLayerOrder = 0;
	
	[SerializeField]
	private string m_SortingLayerName = "Default";
	
	public string SortingLayerName
	{ 
		get { return m_SortingLayerName; }
		set 
		{ 
			m_SortingLayerName = value; 
			// Calling Start applies the new value at once rather than at the next load.
			Start(); 
		}
		
	}

	public int SortingLayerOrder
	{
		get { return m_SortingLayerOrder; }
		set
		{
			m_SortingLayerOrder = value;
			Start();
		}
	}

	
	public void Start()
	{
		ParticleSystem myParticleSystem = GetComponent<ParticleSystem>();
		if( myParticleSystem != null )
		{
			myParticleSystem.GetComponent<Renderer>().sortingLayerName = m_SortingLayerName;
			myParticleSystem.GetComponent<Renderer>().sortingOrder = m_SortingLayerOrder;
		}
		else
		{
			CDralaviaDebug.LogError("Did not found ParticleSystem component!");
		}
	}
}

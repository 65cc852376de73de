/*
 * Read-only pairing of a resource item's data with the CResourceProducer it belongs to, both fixed
 * at construction.
 */
using Dralavia.VSL;

namespace HarborMaster
{
	public class CProducedResource
	{
		CResourceItemData m_ResourceData;
		CResourceProducer m_Producer;


		public CProducedResource(CResourceItemData resource, CResourceProducer producer)
		{
			m_ResourceData = resource;
			m_Producer = producer;
		}
		
		public CResourceItemData ResourceData
		{
			get{return m_ResourceData;}
		}
		public CResourceProducer Producer
		{
			get{return m_Producer;}
		}
	}
}

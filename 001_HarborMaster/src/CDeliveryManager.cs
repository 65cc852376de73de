/*
 * Singleton manager, set while it is registered, that redeems deliveries into the garage at most
 * once per mongo id until Clear is called. A redemption deserializes the delivery content into a
 * garage entity and adds it with a delivery KPI. A repeated id is logged and marked as discard. In
 * both cases the clone is synced to the game service.
 */
using System.Collections.Generic;

using Dralavia.Xml;

using UnityEngine;

using HarborMaster;


public class CDeliveryManager : CDralaviaManagerBase
{
	private static CDeliveryManager s_Instance;
	private Dictionary<string, CSerializedDelivery> m_redeemedDeliveries = new Dictionary<string, CSerializedDelivery>();

	public static CDeliveryManager Instance 
	{ 
		get
		{
			return s_Instance; 
		}
	}

	protected override void OnAddManager()
	{
		base.OnAddManager();
		s_Instance = this;
	}
	
	protected override void OnRemoveManager()
	{
		base.OnRemoveManager();
		s_Instance = null;
	}

	public void Clear()
	{
		m_redeemedDeliveries.Clear();
	}
	
	public void RedeemDelivery( CSerializedDelivery _delivery )
	{
		CSerializedDelivery redeemResultDelivery = (CSerializedDelivery)_delivery.Clone();

		if( m_redeemedDeliveries.ContainsKey( _delivery.mongoId ) == false )
		{
			CDralaviaDebug.Log( "Redeeming Delivery [" + _delivery.mongoId + "]" );
			
			
			CGarageEntity garageEntity = new CGarageEntity();
			garageEntity.DeSerialize( _delivery.GetContent() );
			
			HarborMaster.KPI.CGarageEntityKPI kpi = new HarborMaster.KPI.CGarageEntityKPI(HarborMaster.KPI.EKPIType.GARAGE_ENTRY_ADDED, HarborMaster.KPI.EKPIReason.REASON_DELIVERY, -1);
			kpi.deliveryMongoId = _delivery.mongoId;
			
			CGarageManager.Instance.AddEntity( garageEntity, kpi );

			// The id is recorded only after AddEntity returns, so an exception there leaves the
			// delivery redeemable again.
			m_redeemedDeliveries[ _delivery.mongoId ] = _delivery;
		}
		else
		{
			CDralaviaDebug.LogError( "This delivery has already been redeemed: [" + _delivery.mongoId + "]" );
			redeemResultDelivery.discard = true;
		}
		
		CGameServiceManager.Instance.SyncData( ESerializedEntityCategory.DELIVERY, redeemResultDelivery );
	}
}

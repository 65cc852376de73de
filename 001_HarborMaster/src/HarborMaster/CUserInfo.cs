/*
 * Runtime user profile filled from CSerializedUserInfo by DeSerialize, which copies its string
 * fields and its payment items.
 */
namespace HarborMaster
{
public class CUserInfo
{
	public bool IsAnonymous
	{
		// A user counts as anonymous whenever PortalId is null, including before any DeSerialize.
		get{ return m_portalId==null; }
	}

	public string UserId
	{
		get { return m_userId; }
		set { m_userId = value; }
	}
	
	public string PortalId
	{
		get { return m_portalId; }
		set { m_portalId = value; }
	}
	
	public string Name
	{
		get { return m_name; }
		set { m_name = value; }
	}
	
	public string ImageUrl
	{
		get { return m_imageUrl; }
		set { m_imageUrl = value; }
	}
	public CPaymentItemsInfo PaymentItems
	{
		// Null until DeSerialize runs, and there is no setter.
		get { return m_PaymentItems; }
	}
	
	public CUserInfo()
	{
		
	}
	
	public void DeSerialize(CSerializedUserInfo _serialData)
	{
		m_userId=_serialData.userId;
		m_portalId=_serialData.portalId;
		m_name=_serialData.username;
		m_imageUrl=_serialData.imageUrl;
		m_PaymentItems=_serialData.paymentItems;
	}

	private string m_userId;
	
	private string m_imageUrl;
	private string m_portalId;
	private string m_name;
	
	private CPaymentItemsInfo m_PaymentItems;
}
}

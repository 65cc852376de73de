/*
 * Base shop item description read from XML attributes: class id, shop category, premium flag,
 * name, id, uid and loca ids. CDescriptionContainer holds either a description or just its id, and
 * fetches the description from the registry on first access.
 */
using System;

using Dralavia.Xml;

using UnityEngine;

public class CDescription : IShopItemDescription
{
	// Id
	public int m_Id;
	// Name
	public string m_Name;
	// shop category ( stations, fishing, tourist, ... )
	public string m_ShopCategory;
	// LocaId
	public int m_LocaId;
	// ClassId
	public int m_ClassId;

	public int m_DescriptionLocaId;
	// unique id
	public int m_Uid = -1;

	public bool IsPremium;

	public CDescription() {}

	public int GetId()
	{
		return m_Id;
	}
	public int GetShopId()
	{
		return m_Id;
	}

	public virtual CUnlockedFeatureInfo GetNewFeatureAtLevel( int _level )
	{
		return null;
	}

	public virtual CUnlockedFeatureInfo GetNewFeatureAtFriendLevel( int _level )
	{
		return null;
	}

	public string GetShopCategory()
	{
		return m_ShopCategory;
	}

	public virtual void FromXmlNode( XmlNode _Node )
	{
		XmlAttributeCollection attribs = _Node.Attributes;

		try
		{
			// A missing classid defaults to "virtual", which skips the registration check; any
			// other name must map to a registered type.
			string className = "virtual";
			XmlNode Node = attribs.GetNamedItem( "classid" );
			if (Node != null)
			{
				className = Node.InnerText;
			}
	
			// convert className to unique classId
			m_ClassId = CEntityFactory.GetTypeId( className );

			if( className.ToLower() != "virtual" && !CEntityFactory.Instance.IsTypeRegistered( m_ClassId ) )
			{
				throw new GameConfigException( "classid '" + Node.InnerText + "' is not a registered type!" );
			}

			Node = attribs.GetNamedItem( "shopCategory" );
			if (Node != null)
			{
				m_ShopCategory = Node.InnerText;
			}

			Node = attribs.GetNamedItem( "premium" );
			if (Node != null)
			{
				// bool.Parse accepts only true or false text in any case; other values throw and
				// are rewrapped below.
				IsPremium = bool.Parse(Node.InnerText);
			}

			Node = attribs.GetNamedItem( "name" );
			if (Node != null)
			{
				m_Name = Node.InnerText;
			}
	
			Node = attribs.GetNamedItem( "id" );
			if (Node != null)
			{
				m_Id = Convert.ToInt32( Node.InnerText );
			}

			 Node = attribs.GetNamedItem( "uid" );
			if (Node != null)
			{
				// m_Uid stays -1 when no uid attribute is given.
				m_Uid = Convert.ToInt32( Node.InnerText );
			}

			Node = attribs.GetNamedItem( "locaid" );
			if (Node != null)
			{
				m_LocaId = Convert.ToInt32( Node.InnerText );
			}

			Node = attribs.GetNamedItem( "locaDescriptionid" );
			if ( Node != null )
			{
				m_DescriptionLocaId = Convert.ToInt32( Node.InnerText );
			}
		}
		catch( Exception ex )
		{
			// Any parse failure, including an unregistered class, becomes a FormatException
			// carrying the original message and the node's XML.
			throw new System.FormatException( "XML Error parsing CDescription: " + ex.Message + "\nThe broken XML is: " + _Node.ToXmlString() );
		}
	}
}

public class CDescriptionContainer
{
	private int m_Id;
	private CDescription m_Description;

	public CDescriptionContainer( int _id )
	{
		m_Id = _id;
	}

	public CDescriptionContainer( CDescription _Description)
	{
		m_Description = _Description;
		m_Id = m_Description.GetId();
	}

	public int Id { get { return m_Id; } }
	public CDescription Description 
	{ 
		get 
		{ 
			// Lazy lookup: the registry is queried on first access and the result is cached; a
			// null result is looked up again on the next access.
			if( m_Description == null )
			{
				m_Description = CDescriptionRegistry.Instance.GetDescription( m_Id );
			}
			return m_Description;
		} 
	}
}

/*
 * Maps factory names to node, contact and link types, filled once by the static constructor and
 * used to create instances by name. The scan walks every assembly loaded at that moment and sorts
 * each type deriving from CNode, CNodeContact or CNodeLink (or the base class itself) into one of
 * three lists, keeping only types that carry the matching factory attribute. Lookups are linear
 * searches that return the first matching entry, and the Create methods pass the found type to
 * Activator.CreateInstance.
 */
using System;
using System.Collections.Generic;
using System.Reflection;


public static class CNodeFactory
{
	/// <summary>
	/// Filled only by the static constructor; assemblies loaded after CNodeFactory is first used
	/// are never scanned.
	/// </summary>
	private static List<CNodeFactoryInfo> m_NodeInfos = null;
	private static List<CNodeFactoryInfo> m_ContactInfos = null;
	private static List<CNodeFactoryInfo> m_LinkInfos = null;

	public static List<CNodeFactoryInfo> NodeInfos
	{
		get { return m_NodeInfos; }
	}

	static CNodeFactory()
	{
		m_NodeInfos = new List<CNodeFactoryInfo>( );
		m_ContactInfos = new List<CNodeFactoryInfo>( );
		m_LinkInfos = new List<CNodeFactoryInfo>( );
		CreateGenerationInfos();
	}

	private static void CreateGenerationInfos()
	{
		Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies( );
		foreach( Assembly asm in asms )
		{
			// GetTypes throws if any type in an assembly cannot be loaded; the types that did
			// load are still scanned.
			Type[ ] types;
			try
			{
				types = asm.GetTypes( );
			}
			catch( ReflectionTypeLoadException e )
			{
				types = e.Types;
			}
			foreach( Type type in types )
			{
				// e.Types holds null for each type that failed to load, so those entries are
				// skipped.
				if( type == null )
					continue;
				// The checks run in this order, so a type lands in at most one list.
				if( type.IsSubclassOf( typeof( CNode ) ) || type == typeof( CNode ) )
				{
                   CreateNodeGenerationInfo(type );
				}
				else if( type.IsSubclassOf( typeof( CNodeContact ) ) || type == typeof( CNodeContact ) )
				{
					CreateContactGenerationInfo( type );			
				}
				else if( type.IsSubclassOf( typeof( CNodeLink ) ) || type == typeof( CNodeLink ) )
				{
					CreateLinkGenerationInfo( type );
				}
			}
		}
	}

	private static void CreateNodeGenerationInfo(Type type)
	{
		// get the attribute, return if type isn't a factory food
		object[ ] atts = type.GetCustomAttributes( typeof( NodeFactoryAttribute ), true );
		// With inherit true, an attribute on a base class is also found for a subclass when the
		// attribute allows inheritance; asking for NodeFactoryAttribute also returns derived
		// attributes such as ContactFactoryAttribute.
		if( atts != null && atts.Length > 0 )
		{
			NodeFactoryAttribute factoryAttr = atts[ 0 ] as NodeFactoryAttribute;
			CNodeFactoryInfo info = new CNodeFactoryInfo( factoryAttr.FactoryName, type );
			foreach( CNodeFactoryInfo tempInfo in m_NodeInfos )
			{
				// Node names must be unique: the type registered first keeps the name, and the
				// later one is logged and dropped.
				if( tempInfo.FactoryName == info.FactoryName )
				{
					CDralaviaDebug.LogError("A Node Factory with Factory name " + tempInfo.FactoryName + " was already registered!\nAlready existing type:"+tempInfo.Type.FullName+" tried to add: "+info.Type.FullName);
					return;
				}
			}
			m_NodeInfos.Add( info );
		}
	}

	private static void CreateContactGenerationInfo(Type type)
	{
		// get the attribute, return if type isn't a factory food
		object[ ] atts = type.GetCustomAttributes( typeof( ContactFactoryAttribute ), true );
		if( atts != null && atts.Length > 0 )
		{
			ContactFactoryAttribute factoryAttr = atts[ 0 ] as ContactFactoryAttribute;
			CNodeFactoryInfo info = new CNodeFactoryInfo( factoryAttr.FactoryName, type );
			// Contacts and links get no duplicate check; with a repeated name, lookups return
			// whichever was registered first.
			m_ContactInfos.Add( info );
		}
	}

	private static void CreateLinkGenerationInfo(Type type)
	{
		// get the attribute, return if type isn't a factory food
		object[ ] atts = type.GetCustomAttributes( typeof( LinkFactoryAttribute ), true );
		if( atts != null && atts.Length > 0 )
		{
			LinkFactoryAttribute factoryAttr = atts[ 0 ] as LinkFactoryAttribute;
			CNodeFactoryInfo info = new CNodeFactoryInfo( factoryAttr.FactoryName, type );
			m_LinkInfos.Add( info );
		}
	}

    #region Node Methods
	public static Type GetTypeForFactoryNameNode(string factoryName)
	{
		foreach( CNodeFactoryInfo info in m_NodeInfos )
		{
			if( info.FactoryName == factoryName)
				return info.Type;
		}
		return null;
	}

	public static string GetFactoryNameForTypeNode(Type type)
	{
		foreach( CNodeFactoryInfo info in m_NodeInfos )
		{
			if( info.Type == type )
				return info.FactoryName;
		}
		return null;
	}
	
	/// <summary>
	/// An unregistered name yields a null type and Activator.CreateInstance throws
	/// ArgumentNullException; a registered type that is not a T gives null. CreateNodeFromXML
	/// relies on that throw to fall back to reflection.
	/// </summary>
	public static T CreateNode<T>( string factoryName ) where T : CNode
	{
		Type type = GetTypeForFactoryNameNode( factoryName );
		return Activator.CreateInstance(type) as T;
	}
    /// <summary>
    /// Bypasses the registry; any type with a public parameterless constructor works.
    /// </summary>
    public static T CreateNode<T>(Type type) where T : CNode
    {
        return Activator.CreateInstance(type) as T;
    }
    #endregion

    #region Contact Methods
    public static Type GetTypeForFactoryNameContact(string factoryName)
	{
		foreach( CNodeFactoryInfo info in m_ContactInfos )
		{
			if( info.FactoryName == factoryName)
				return info.Type;
		}
		return null;
	}

	public static string GetFactoryNameForTypeContact(Type type)
	{
		foreach( CNodeFactoryInfo info in m_ContactInfos )
		{
			if( info.Type == type )
				return info.FactoryName;
		}
		return null;
	}
	
	public static T CreateContact<T>( string factoryName ) where T : CNodeContact
	{
		Type type = GetTypeForFactoryNameContact( factoryName );
		return Activator.CreateInstance(type) as T;
	}
    public static T CreateContact<T>(Type type) where T : CNodeContact
    {
        return Activator.CreateInstance(type) as T;
    }
    #endregion

    #region Link Methods
	public static Type GetTypeForFactoryNameLink(string factoryName)
	{
		foreach( CNodeFactoryInfo info in m_LinkInfos )
		{
			if( info.FactoryName == factoryName)
				return info.Type;
		}
		return null;
	}

	public static string GetFactoryNameForTypeLink(Type type)
	{
		foreach( CNodeFactoryInfo info in m_LinkInfos )
		{
			if( info.Type == type )
				return info.FactoryName;
		}
		return null;
	}
	
	public static T CreateLink<T>( string factoryName ) where T : CNodeLink
	{
		Type type = GetTypeForFactoryNameLink( factoryName );
		return Activator.CreateInstance(type) as T;
	}
    public static T CreateLink<T>(Type type) where T : CNodeLink
    {
        return Activator.CreateInstance(type) as T;
    }
    #endregion
}

/// <summary>
/// Pairs a factory name with the type it creates; both are settable, so changing an entry after the
/// scan changes later lookups.
/// </summary>
public class CNodeFactoryInfo
{
	private Type m_Type;
	
	private string m_FactoryName;
	
	public CNodeFactoryInfo( string factoryName, Type type )
	{
		m_FactoryName = factoryName;
		m_Type = type;
	}

	public Type Type
	{
		get { return m_Type; }
		set { m_Type = value; }
	}
	
	public string FactoryName
	{
		get { return m_FactoryName; }
		set { m_FactoryName = value; }
	}
}

/*
 * A plain data record pairing a type id with a dirty flag and a uid that starts at -1.
 */
using UnityEngine;

[System.Reflection.Obfuscation(Exclude=true,ApplyToMembers=true)]
public class CFactoryItem : Dralavia.IUIDObject
{
	public int typeId;
	
	public bool dirty = false;
	
	private int m_uid = -1;
	public int uid {
		get {
			return m_uid;
		}
		set {
			m_uid = value;
		}
	}
	
}

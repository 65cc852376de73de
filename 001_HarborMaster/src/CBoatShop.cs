/*
 * Defines slots that entities own, mostly slots holding another entity by uid or a product code,
 * plus the code that creates, stores, saves and sells them. CSlotFactory scans loaded assemblies
 * for concrete CSlotFactoryItem classes and maps each slot-type id to its class; CSlotManager
 * builds one slot per description entry through that factory, groups them by type, and drives
 * post-init, serialization and the buy flow. Each slot keeps its state in one int code: -2 is
 * unbought, -1 is bought and empty, and 0 or more is in use. Setting a slot dirty also marks its
 * manager and parent entity dirty. A purchase opens a dialog and finishes in a callback that
 * rechecks the slot, charges resources and marks it bought.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using HarborMaster;
using HarborMaster.KPI;

/////////////////////////////
/// SelectionFilter 
class CShopSelectionFilter : IEntitySelectionFilter {
	public CEntity m_objFilter;
	public CShopSelectionFilter() { }

	/// <summary>
	/// Allows a selection only when it is the very same object reference held in m_objFilter;
	/// release is not consulted. With m_objFilter left null, only a null selection passes.
	/// </summary>
	public bool EntityAllowed( CEntity selected, bool release ) {
		if (selected == m_objFilter)
			return true;
		return false;
	}

	public string GetSelectionFilterDebugInfo() {
		// Prints the filtered entity's uid, or None when no filter entity is set.
		return "CShopSelectionFilter:" + (m_objFilter == null ? "None" : m_objFilter.uid.ToString());
	}
}

class CShopPersonalSelectionFilter : IEntitySelectionFilter {
	public CEntity m_objFilter;
	public CShopPersonalSelectionFilter() { }

	/// <summary>
	/// Same exact-reference test as CShopSelectionFilter; only the debug prefix differs.
	/// </summary>
	public bool EntityAllowed(CEntity selected, bool release) {
		if (selected == m_objFilter)
			return true;
		return false;
	}

	public string GetSelectionFilterDebugInfo() {
		return "CShopPersonalSelectionFilter:" + (m_objFilter == null ? "None" : m_objFilter.uid.ToString());
	}
}

//------------------------------------------------------------------------------

/// <summary>
/// Additional shop Street data
/// </summary>
public class CShopStreetDef {
	/// <summary>
	/// Street description
	/// </summary>
	public CEntityDescriptionStreet strDesc;

	/// <summary>
	/// ID of the street in the street list.
	/// </summary>
	public int m_iTileId = -1;

	/// <summary>
	/// ID of the street group in the street list.
	/// if there is no group, m_iTileId has the same value
	/// </summary>
	public int m_iStreetGrpId = -1;

	/// <summary>
	/// Holds the game object of the street
	/// </summary>
	public GameObject m_gameObject = null;

	public CShopStreetDef() { }
}

/// <summary>
/// Each concrete slot class is found by CSlotFactory's assembly scan and keyed by the id its
/// GetSlotType returns, so two classes returning the same id make registration throw.
/// </summary>
public class CSlotActionHorse : CSlotEntityBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.ACTIONHORSE;
	}
}

public class CSlotActionHorseSleep : CSlotEntityBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.ACTIONHORSESLEEP;
	}
}

public class CSlotActionHuman : CSlotEntityBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.ACTIONHUMAN;
	}
}

public class CSlotBase : CSlotFactoryItem
{
	/// <summary>
	/// Must be assigned before dirty is set to true, since the dirty setter forwards to it;
	/// SlotsFromDescription assigns it right after creating the slot.
	/// </summary>
	public CSlotManager SlotManager;
	/// <summary>
	/// Fired after every Data write, including writes that leave the value unchanged, and only
	/// while the delegate reports Valid.
	/// </summary>
	public CDralaviaGenericDelegate<Action> DataChanged = null;
	protected CEntitySlotDescriptionData m_data; // typed data lol
	/// <summary>
	/// Slot state code: -2 means not bought, -1 means bought but empty, 0 and above means in use
	/// and holds the subclass's value (for entity slots an entity uid). Starting at -2 makes a
	/// fresh slot unbought.
	/// </summary>
	private int m_iData = -2; // service data

	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.BASE;
	}

	public void InitFromData(CEntitySlotDescriptionData data)
	{
		// m_data must stay non-null from here on; UID, VisitId, Level, Cost and Reward all read
		// it.
		m_data = data;
		// if we don't need to buy it, so set it to bought.
		if (m_data.inTable == null || m_data.inTable.GetNumRows() == 0) {
			// A description with no cost rows moves Data from -2 to -1, so the slot starts bought
			// and empty.
			Bought = true;
		}
	}

	/// <summary>
	/// Only the setter is overridden; the getter stays the base flag. Setting true marks the
	/// manager and, through it, the parent entity dirty; setting false clears only this slot's
	/// flag.
	/// </summary>
	public override bool dirty
	{
		set
		{
			if (value)
				SlotManager.Dirty = true;
			base.dirty = value;
		}
	}

	/// <summary>
	/// Unique ID for slot: Persistent slot identifier
	/// </summary>
	public int UID
	{
		get { return m_data.uid; }
	}

	/// <summary>
	/// Visitor ID for slot: This opens the visit for that slot
	/// </summary>
	public int VisitId
	{
		get { return m_data.visitId; }
	}

	/// <summary>
	/// Generic data container for slot: Each subclass will handle this in its own way
	/// </summary>
	public int Data
	{
		get { return m_iData; }
		protected set
		{
			// Because of the clamp, writing -7 stores -2 and the slot then reads as unbought.
			m_iData = Math.Max(-2, value); //clamp to >= -2 so we never send smaller ints to phython
			if ((DataChanged != null) && DataChanged.Valid)
				DataChanged.Invoke.Invoke();
		}
	}

	/// <summary>
	/// Is slot bought?
	/// </summary>
	public bool Bought
	{
		get { return m_iData != -2; }
		// Setting true on any negative code yields -1, so a slot already in use keeps its value;
		// setting false only acts on a used slot, turning it into -2. Other combinations leave
		// Data untouched.
		set { if (m_iData < 0 && value != false) Data = -1; else if (m_iData >= 0 && value == false) Data = -2; }
	}

	public bool IsBuyable
	{
		// Example: an unbought level 5 slot with the player at level 4 is not buyable here, but
		// still is under IsBuyableWithoutLevelLimit.
		get { return !Bought && !(Level > CPlayerManager.Instance.Level); }
	}

	public bool IsBuyableWithoutLevelLimit
	{
		get { return !Bought; }
	}

	public int Level
	{
		get { return m_data.level; }
	}

	public CResourceTable Cost
	{
		// Returns the description's table through Clone(), or a new empty table when no cost table
		// is defined.
		get { return m_data.inTable != null ? m_data.inTable.Clone() : new CResourceTable(); }
	}

	public CResourceTable Reward
	{
		get { return m_data.outTable != null ? m_data.outTable.Clone() : new CResourceTable(); }
	}

	/// <summary>
	/// Convenience accessor:  Returns true if this slot's value is in the range [0..n), false otherwise
	/// </summary>
	public virtual bool IsUsed
	{
		get
		{
			// Both -1 and -2 count as unused; subclasses may override this test.
			return m_iData >= 0;
		}
	}

	/// <summary>
	/// Called by CSlotManager.PostInit once every slot of the manager exists.
	/// </summary>
	public virtual void PostInit(CEntity _entity)
	{
		// do nothing without a subclass
	}

	/// <summary>
	/// Leaves the slot bought but empty and fires DataChanged.
	/// </summary>
	public void EmptySlot()
	{
		Data = -1;
	}

	/// <summary>
	/// Write the slot data into the slotDataStorage
	/// Storage lifetimes are maintained outside of this class so please don't track cells in it e.g. CSerializableCell 
	/// </summary>
	/// <param name="slotDataStorage"></param>
	public virtual void OnSerialize(CSerializableUserData slotDataStorage)
	{
		// Keyed by the UID as text, so slot UIDs sharing one storage must differ or a later slot
		// overwrites an earlier one.
		slotDataStorage.SetUserData(UID.ToString(), Data);
	}

	/// <summary>
	/// Read the slot data from the slotDataStorage
	/// </summary>
	/// <param name="slotDataStorage"></param>
	public virtual void OnDeSerialize(CSerializableUserData slotDataStorage)
	{
		// A missing key leaves the current value, for example the -1 that InitFromData set on a
		// free slot; loaded values pass through the Data clamp.
		if (slotDataStorage.HasUserData(UID.ToString()))
			Data = slotDataStorage.GetUserDataInt(UID.ToString());
	}

	public virtual string ToStringDetailed()
	{
		// Example: UID 12 holding an empty bought slot prints "12:-1".
		return UID + ":" + Data;
	}

	/// <summary>
	/// Orders bought slots first (IsBuyableWithoutLevelLimit 0 sorts before 1), then used before
	/// unused, then ascending level, then ascending UID. Example: bought used level 1, then bought
	/// empty level 1, then unbought level 2.
	/// </summary>
	public static int DefaultSortSlot( CSlotBase _a, CSlotBase _b )
	{
		int bBuyableWithoutLevelLimitA = _a.IsBuyableWithoutLevelLimit ? 1 : 0;
		int bBuyableWithoutLevelLimitB = _b.IsBuyableWithoutLevelLimit ? 1 : 0;
		int iSortResult = bBuyableWithoutLevelLimitA - bBuyableWithoutLevelLimitB;
		if (iSortResult != 0)
			return iSortResult;

		int isUsedA = _a.IsUsed ? 1 : 0;
		int isUsedB = _b.IsUsed ? 1 : 0;
		iSortResult = isUsedB - isUsedA;
		if (iSortResult != 0)
			return iSortResult;

		int iLevelA = _a.Level;
		int iLevelB = _b.Level;

		iSortResult = iLevelA - iLevelB;
		if ( iSortResult != 0)
			return iSortResult;

		return _a.UID - _b.UID;
		
	}

	// To get free for used pen might be the better alternative
	public static int FreeForUsedSortSlot( CSlotBase _a, CSlotBase _b ) {
		int bBuyableWithoutLevelLimitA = _a.IsBuyableWithoutLevelLimit ? 1 : 0;
		int bBuyableWithoutLevelLimitB = _b.IsBuyableWithoutLevelLimit ? 1 : 0;
		int iSortResult = bBuyableWithoutLevelLimitA - bBuyableWithoutLevelLimitB;
		if (iSortResult != 0)
			return iSortResult;

		int isUsedA = _a.IsUsed ? 1 : 0;
		int isUsedB = _b.IsUsed ? 1 : 0;
		iSortResult = isUsedA - isUsedB;
		if (iSortResult != 0)
			return iSortResult;

		int iLevelA = _a.Level;
		int iLevelB = _b.Level;

		iSortResult = iLevelA - iLevelB;
		if (iSortResult != 0)
			return iSortResult;

		return _a.UID - _b.UID;

	}

}

/// <summary>
/// Base class for all Entity-based slots
/// </summary>
public abstract class CSlotEntityBase : CSlotBase
{
	/// <summary>
	/// Get currently centered entity
	/// It is not allowed to change the entity after construction!
	/// </summary>
	public int EntityUID
	{
		// Only an entity uid while IsUsed is true; otherwise this is -1 or -2.
		get { return Data; }
	}

	/// <summary>
	/// Resolves the stored uid through the entity manager, giving null for unused slots and for
	/// uids that no longer resolve.
	/// </summary>
	public CEntity Entity {
		get {
			if (IsUsed) {
				return CEntityManager.Instance.GetEntityByUIDOrNull( Data );
			}
			return null;
		}
		set
		{
			// Null clears the slot to -1 and keeps it bought; an entity stores its uid. Only this
			// setter marks the slot dirty; plain Data writes do not.
			if (value == null)
				Data = -1;
			else
				Data = value.uid;
			dirty = true;
		}
	}

	public override void PostInit(CEntity _entity)
	{
		base.PostInit(_entity);
		var myentity = Entity;
		// A used slot whose uid no longer resolves is reset to -1, after which IsUsed is false and
		// the slot counts as free.
		if (myentity == null && IsUsed)
		{
			CDralaviaDebug.LogWarning("Entity with uid: " + this.EntityUID + " was removed");
			Data = -1; //remove the entity to not crash ;)
		}
	}
}

/// <summary>
/// Entity-based slot for situating visitor products like Horses, Humans, etc.
/// </summary>
public class CSlotExhibition : CSlotEntityBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.EXHIBITION;
	}
}

public class CSlotFactory
{
	/// <summary>
	/// Stays null until Init runs, so Instance returns null before that.
	/// </summary>
	private static CSlotFactory m_Instance = null;

	/// <summary>
	/// Two maps kept in step by Register: slot id to class, and class to slot id.
	/// </summary>
	private Dictionary<CRTypes.ESlotType, Type> m_RegisteredClasses = null;
	private Dictionary<Type, CRTypes.ESlotType> m_RegisteredClassesReverse = null;

	public CSlotFactory()
	{
		m_RegisteredClasses = new Dictionary<CRTypes.ESlotType, Type>( 8 );
		m_RegisteredClassesReverse = new Dictionary<Type, CRTypes.ESlotType>( 8 );
		// Registration happens inside the constructor, so only assemblies already loaded when Init
		// first runs are scanned.
		IterateExecutingAssembly();
	}

	public static void Init()
	{
		if (m_Instance == null)
		{
			m_Instance = new CSlotFactory();
		}
	}

	/// <summary>
	/// Singleton handle
	/// </summary>
	public static CSlotFactory Instance
	{
		get
		{
			return m_Instance;
		}
	}

	private void IterateExecutingAssembly()
	{
		Assembly[] currentAssemblies = AppDomain.CurrentDomain.GetAssemblies();
		foreach (Assembly assembly in currentAssemblies)
		{
			Type[] types;
			try
			{
				// When some types fail to load, GetTypes throws ReflectionTypeLoadException, whose
				// Types array holds the loadable types with null entries for the failed ones; the
				// loop below skips those nulls.
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type type in types)
			{
				if (type == null || type.IsAbstract) // skip unloadable and abstract/base classes
					continue;
				// IsSubclassOf excludes CSlotFactoryItem itself, and any concrete subclass is
				// registered, not only CSlotBase-derived ones.
				if (type.IsSubclassOf(typeof(CSlotFactoryItem)))
				{
					Register(type);
				}
			}
		}
	}

	/// <summary>
	/// Resolves a register Type to the type id
	/// </summary>
	public CRTypes.ESlotType GetTypeId(Type t)
	{
		// Unregistered types resolve to INVALID.
		if (m_RegisteredClassesReverse.ContainsKey(t))
			return m_RegisteredClassesReverse[t];
		return CRTypes.ESlotType.INVALID;
	}

	/// <summary>
	/// Resolves a type id to a registered data type
	/// </summary>
	public Type GetTypeId(CRTypes.ESlotType t)
	{
		if (m_RegisteredClasses.ContainsKey(t))
			return m_RegisteredClasses[t];
		return null;
	}

	/// <summary>
	/// Template version of GetTypeId()
	/// </summary>
	public CRTypes.ESlotType GetTypeId<T>() where T : CSlotBase
	{
		// An abstract T such as CSlotEntityBase is never registered and yields INVALID.
		return GetTypeId(typeof(T));
	}

	private static CRTypes.ESlotType CalcTypeId(Type _Type)
	{
		if (_Type.IsAbstract)
		{
			return CRTypes.ESlotType.INVALID;
		}
		// Builds a throwaway instance only to ask its slot id, so every slot class needs a public
		// parameterless constructor.
		CSlotFactoryItem item = (CSlotFactoryItem)Activator.CreateInstance(_Type);
		return ((item != null) ? item.GetSlotType() : CRTypes.ESlotType.INVALID);
	}

	/// <summary>
	/// Matches the upper-cased name against enum names, so "horse" resolves to HORSE; no match
	/// gives INVALID.
	/// </summary>
	private static CRTypes.ESlotType CalcTypeId(string _TypeName)
	{
		// find suiteable enum entry:
		foreach (CRTypes.ESlotType v in Enum.GetValues(typeof(CRTypes.ESlotType)))
		{
			if (v.ToString().Equals(_TypeName.ToUpper()))
				return v;
		}
		// no valid entry
		return CRTypes.ESlotType.INVALID;
	}

	public void Register(Type _Type)
	{
		CRTypes.ESlotType _ItemId = CalcTypeId(_Type);
		// Ids below zero are rejected, and a second class claiming an id already taken throws
		// instead of replacing the first.
		if (_ItemId < 0)
		{
			throw new GameConfigException("Cant fetch Type in ESlotType");
		}
		if (m_RegisteredClasses.ContainsKey(_ItemId))
		{
			throw new GameConfigException("SlotFactory already contains a entry for id: " + _ItemId);
		}
		m_RegisteredClasses[_ItemId] = _Type;
		m_RegisteredClassesReverse[_Type] = _ItemId;
	}

	public bool IsTypeRegistered(CRTypes.ESlotType _TypeId)
	{
		return (m_RegisteredClasses.ContainsKey(_TypeId));
	}

	public Type GetRegisteredType(CRTypes.ESlotType _TypeId)
	{
		if (IsTypeRegistered(_TypeId))
		{
			return m_RegisteredClasses[_TypeId];
		}
		return null;
	}

	public string DebugPrintType(CRTypes.ESlotType _TypeId)
	{
		Type _ItemType = GetRegisteredType(_TypeId);
		if (_ItemType != null)
		{
			return (_ItemType.ToString() + " (" + _TypeId + ")");
		}
		return ("unknown type (" + _TypeId + ")");
	}


	public CSlotFactoryItem CreateFactoryItem(CRTypes.ESlotType _slotType)
	{
		Type t = null;
		// Each call returns a new instance with typeId set to the numeric slot id; an unknown id
		// throws instead of returning null.
		if (m_RegisteredClasses.TryGetValue( _slotType, out t ))
		{
			CSlotFactoryItem newItem = (CSlotFactoryItem)Activator.CreateInstance(t);
			newItem.typeId = (int)_slotType;
			return newItem;
		}

		throw new GameConfigException("Could not create Entity of type: " + _slotType + " no such type known!");
	}
}

[Obfuscation(Exclude = true)]
public abstract class CSlotFactoryItem
{
	public int typeId;
	public abstract CRTypes.ESlotType GetSlotType();

	private bool m_bDirty = false;

	/// <summary>
	/// Dirty flag indicating that this object should be updated on the server.
	/// </summary>
	public virtual bool dirty
	{
		get { return m_bDirty; }
		set { m_bDirty = value; }
	}
}

public class CSlotHorse : CSlotEntityBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.HORSE;
	}
}

public class CSlotHuman : CSlotEntityBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.HUMAN;
	}
}

public class CSlotManager
{
	private CSlotBase m_TryBuySlot = null;
	private CEntity m_ParentEntity;
	/// <summary>
	/// Pending purchase state shared by TryBuySlot, TryBuySlotByType and the dialog callback; a new
	/// request overwrites it, so one purchase is tracked at a time.
	/// </summary>
	private Action<bool> m_CallbackBuySlotFinished = null;
	private int m_TryBuySlotId = -1;
	public CDralaviaGenericDelegate<Action> DelegateOnSlotBought = null;

	private bool m_bDirty = false;

	/// <summary>
	/// Custom constructor
	/// </summary>
	/// <param name="_parentEntity">Reference to parent CEntity</param>
	public CSlotManager(CEntity _parentEntity)
	{
		m_ParentEntity = _parentEntity;
	}

	/// <summary>
	/// Return read-only parent reference
	/// </summary>
	public CEntity ParentEntity
	{
		get { return m_ParentEntity; }
	}

	/// <summary>
	/// Write access to dirty flag
	/// </summary>
	internal bool Dirty
	{
		// Write-only; true also marks the parent entity dirty, while false does not clear it.
		set
		{
			if ( value )
				m_ParentEntity.dirty = true;
			m_bDirty = value;
		}
	}

	/// <summary>
	/// Slots grouped by slot type, each list in description order; a type is a key only if the
	/// description defined at least one slot of it.
	/// </summary>
	protected Dictionary<CRTypes.ESlotType, List<CSlotBase>> m_Slots = new Dictionary<CRTypes.ESlotType, List<CSlotBase>>();

	public void SlotsFromDescription( CEntityDescriptionContainer _Description )
	{
		CEntityDescription description = _Description.Description;
		if (description.SlotDescription == null)
			return;
		// i holds the slot count and n the index; null entries are skipped. Calling this twice
		// appends the slots again instead of replacing them.
		for (int i = description.SlotDescription.NumSlots,  n = 0; n < i; n++)
		{
			CEntitySlotDescriptionData data = description.SlotDescription.GetSlotDesc(n);
			if (data != null)
			{
				// SlotManager is assigned before InitFromData so any later dirty write on the slot
				// can reach this manager.
				CSlotBase newSlot = (CSlotBase)CSlotFactory.Instance.CreateFactoryItem(data.type);
				newSlot.SlotManager = this;
				newSlot.InitFromData(data);
				if ( m_Slots.ContainsKey(data.type) == false )
				{
					m_Slots[data.type] = new List<CSlotBase>();
				}
				m_Slots[data.type].Add(newSlot);
			}

		}
	}

	public void PostInit(CEntity _entity)
	{
		// Walks slot types in enum order, the same order used by serialization and GetSlotById.
		foreach (CRTypes.ESlotType type in Enum.GetValues(typeof(CRTypes.ESlotType)))
		{
			if (m_Slots.ContainsKey(type))
			{
				foreach (CSlotBase slot in m_Slots[type])
				{
					slot.PostInit(_entity);
				}
			}
		}
	}

	/// <summary>
	/// Serializes all slots
	/// </summary>
	/// <param name="slotDataStorage"></param>
	public void OnSerialize( CSerializableUserData slotDataStorage)
	{
		foreach (CRTypes.ESlotType type in Enum.GetValues(typeof(CRTypes.ESlotType)))
		{
			if (m_Slots.ContainsKey(type))
			{
				foreach (CSlotBase slot in m_Slots[type])
				{
					slot.OnSerialize(slotDataStorage);
					// Clearing to false does not propagate to the manager or the parent entity.
					slot.dirty = false; //no serialize = not in server -> so no write access needed
				}
			}
		}
	}

	/// <summary>
	/// Deserializes all slots
	/// </summary>
	/// <param name="slotDataStorage"></param>
	public void OnDeSerialize(CSerializableUserData slotDataStorage)
	{
		foreach (CRTypes.ESlotType type in Enum.GetValues(typeof(CRTypes.ESlotType)))
		{
			if (m_Slots.ContainsKey(type))
			{
				foreach (CSlotBase slot in m_Slots[type])
				{
					// Keys absent from storage leave the matching slots as they are.
					slot.OnDeSerialize(slotDataStorage);
				}
			}
		}
	}


	/// <summary>
	/// Check if slot manager has any Slots defined
	/// </summary>
	public bool HasSlots
	{
		// Counts slot types that have slots, not the slots themselves.
		get { return m_Slots.Count > 0; }
	}

	public int GetNumDefinedSlots(CRTypes.ESlotType t)
	{
		if (m_Slots == null)
			return 0;
		if (!m_Slots.ContainsKey(t))
			return 0;
		if (m_Slots[t] == null)
			return 0;
		return m_Slots[t].Count;
	}

	/// <summary>
	/// No checks here: an unknown type throws KeyNotFoundException and a bad index throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public CSlotBase GetDefinedSlot(CRTypes.ESlotType t, int idx)
	{
		return m_Slots[t][idx];
	}

	public int GetNumUsedSlots(CRTypes.ESlotType t)
	{
		if (m_Slots == null)
			return 0;
		if (!m_Slots.ContainsKey(t))
			return 0;
		int iNumUsed = 0;
		foreach (CSlotBase s in m_Slots[t])
		{
			if (s.IsUsed)
				++iNumUsed;
		}
		return iNumUsed;
	}

	public int GetNumFreeSlots(CRTypes.ESlotType t)
	{
		if (m_Slots == null)
			return 0;
		if (!m_Slots.ContainsKey(t))
			return 0;
		int iNumUsed = 0;
		foreach (CSlotBase s in m_Slots[t])
		{
			// Free means bought and empty, which for the base IsUsed is Data -1; unbought slots
			// are not counted. Example: codes -2, -1 and 7 give one free slot.
			if (s.IsUsed == false && s.Bought == true )
				++iNumUsed;
		}
		return iNumUsed;
	}

	/// <summary>
	/// Get reference to first unused element
	/// </summary>
	/// <param name="t">Slot type (see ESlotType)</param>
	/// <returns>First unused element</returns>
	public CSlotBase GetFreeSlotOrNull(CRTypes.ESlotType t)
	{
		// Returns the first match in description order.
		if (m_Slots == null)
			return null;
		if (!m_Slots.ContainsKey(t))
			return null;

		List<CSlotBase> kList = m_Slots[t];
		foreach (CSlotBase slot in kList)
		{
			if (!slot.IsUsed && slot.Bought)
			{
				return slot;
			}
		}
		return null;
	}

	public CSlotBase GetFreeSlot(CRTypes.ESlotType t)
	{
		CSlotBase slot = GetFreeSlotOrNull(t);
		if (slot == null)
			throw new GameConfigException("Slot of type " + t + " not registered!");
		return slot;
	}


	public CSlotBase GetSlotUsing(CRTypes.ESlotType t, int value)
	{
		if (m_Slots == null)
			return null;
		if (!m_Slots.ContainsKey(t))
			return null;

		List<CSlotBase> kList = m_Slots[t];
		foreach (CSlotBase slot in kList)
		{
			// Compares the raw Data code, so -1 finds the first empty bought slot and -2 the first
			// unbought one.
			if (slot.Data == value)
			{
				return slot;
			}
		}
		return null;
	}

	public CSlotBase GetSlotUsingVisitId( CRTypes.ESlotType t, int value)
	{
		if (m_Slots == null)
			return null;
		if (!m_Slots.ContainsKey(t))
			return null;

		List<CSlotBase> kList = m_Slots[t];
		foreach (CSlotBase slot in kList)
		{
			if (slot.VisitId == value)
			{
				return slot;
			}
		}
		return null;
	}


	//get Slot by Id from all slots

	public CSlotBase GetSlotById(int id)
	{
		// Searches all types in enum order and returns the first UID match.
		foreach (CRTypes.ESlotType type in Enum.GetValues(typeof(CRTypes.ESlotType)))
		{
			if (m_Slots.ContainsKey(type))
			{
				foreach (CSlotBase slot in m_Slots[type])
				{
					if (slot.UID == id)
					{
						return slot;
					}
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Get all buyable slots of a type
	/// </summary>
	/// <param name="t">Slot type (see ESlotType)</param>
	/// <returns>Reference to list</returns>
	public List<CSlotBase> GetSlotsBuyable(CRTypes.ESlotType t)
	{
		List<CSlotBase> kList = new List<CSlotBase>();
		if (m_Slots == null)
			return kList;
		if (!m_Slots.ContainsKey(t))
			return kList;

		foreach ( CSlotBase slot in m_Slots[t] )
		{
			// PRODUCT slots ignore the player's level; other types also need Level not above the
			// player's.
			bool isBuyable = (t == CRTypes.ESlotType.PRODUCT) ? slot.IsBuyableWithoutLevelLimit : slot.IsBuyable;
			if (isBuyable)
				kList.Add(slot);
		}
		return kList;
	}

	public CIngameError CheckHasBuyableSlot(CRTypes.ESlotType t)
	{
		CIngameError error = new CIngameError(EIngameError.FAILED);
		if (m_Slots == null)
			return error;
		if (!m_Slots.ContainsKey(t))
			return error;

		bool foundSlotBuyable = false;
		bool foundSlotBuyableWithoutLevelLimit = false;
		foreach (CSlotBase slot in m_Slots[t])
		{
			if (slot.IsBuyable)
				foundSlotBuyable = true;
			if (slot.IsBuyableWithoutLevelLimit)
				foundSlotBuyableWithoutLevelLimit = true;
		}

		// Priority: any slot buyable now, or any unbought PRODUCT slot, gives NOERROR; unbought
		// slots all above the player's level give NOT_BUYABLE_SLOT_LVL; no unbought slot gives
		// NO_BUYABLE_SLOT; a type with no slots gives FAILED. Example: one unbought level 6 HORSE
		// slot at player level 4 gives NOT_BUYABLE_SLOT_LVL.
		if (foundSlotBuyable || (foundSlotBuyableWithoutLevelLimit && t == CRTypes.ESlotType.PRODUCT))
			error = new CIngameError(EIngameError.NOERROR);
		else if (foundSlotBuyableWithoutLevelLimit)
			error = new CIngameError(EIngameError.NOT_BUYABLE_SLOT_LVL);
		else
			error = new CIngameError(EIngameError.NO_BUYABLE_SLOT);

		return error;
	}


	public void ForeachSlot(Action<CSlotBase> _Action)
	{
		if (m_Slots == null)
			return;
		// Unlike PostInit, serialization and GetSlotById, this follows the dictionary's own key
		// order.
		foreach ( CRTypes.ESlotType type in m_Slots.Keys )
		{
			foreach (CSlotBase slot in m_Slots[type])
			{
				_Action( slot );
			}
		}
	}

	public void ForeachSlot(CRTypes.ESlotType _type, Action<CSlotBase> _Action)
	{
		if (m_Slots == null)
			return;
		if (!m_Slots.ContainsKey(_type))
			return;
		foreach (CSlotBase slot in m_Slots[_type])
		{
			_Action(slot);
		}
	}


	/// <summary>
	/// Returns a new list, so adding to or removing from it leaves the manager's lists unchanged;
	/// the slot objects are shared.
	/// </summary>
	public List<CSlotBase> GetSlots(CRTypes.ESlotType t)
	{
		List<CSlotBase> newList = new List<CSlotBase>();
		if (m_Slots == null)
			return newList;
		if (!m_Slots.ContainsKey(t))
			return newList;
		foreach (CSlotBase s in m_Slots[t])
		{
			newList.Add(s);
		}
		return newList;
	}


	/// <summary>
	/// Trys to buy a slot, a ok or cancel dialog gets shown, if shown trys to buy slot and executes callback
	/// </summary>
	/// <param name="id"></param>
	/// <param name="callback"></param>
	public void TryBuySlot(int id, Action<bool> callback)
	{
		// Stored first because the dialog reports back later through DoChainResultCallback, which
		// looks the slot up again by m_TryBuySlotId.
		m_CallbackBuySlotFinished = callback;
		m_TryBuySlotId = id;
		CSlotBase slot = GetSlotById(id);
		m_TryBuySlot = null;
		if( slot != null )
		{
			bool isProductSlot = (slot.GetSlotType() == CRTypes.ESlotType.PRODUCT);
			bool isBuyable = isProductSlot ? slot.IsBuyableWithoutLevelLimit : slot.IsBuyable;
			if ( isBuyable )
			{
				if( isProductSlot )
				{
					// PRODUCT slots take the level-ignoring check and callback; other types go
					// through BuyChainResultCallback.
					CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALTERNATIVE, 803116, slot.Level, slot.Cost, null, BuyChainResultCallbackIgnoreLevel, true);
				}
				else
				{
					CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALLWAYS_ASK, 803112, slot.Level, slot.Cost, null, BuyChainResultCallback);
				}
				return;						
			}
		}
		// Reached for an unknown id or a slot that is not buyable; the callback then gets false at
		// once and no dialog opens.
		if (callback != null)
		{
			callback.Invoke(false);
		}
	}

	/// <summary>
	/// Trys to buy a slot, a ok or cancel dialog gets shown, if shown trys to buy slot and executes callback
	/// </summary>
	/// <param name="_type">Type of slot to be bought</param>
	/// <param name="callback">On finish callback</param>
	public void TryBuySlotByType(CRTypes.ESlotType _type, Action<bool> callback) {
		m_CallbackBuySlotFinished = callback;
		var slots = GetSlotsBuyable(_type);
		if ( slots.Count > 0) {
			// Takes the first buyable slot in description order, not a sorted one.
			m_TryBuySlotId = slots[0].UID;

			if (_type == CRTypes.ESlotType.PRODUCT) {
				CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALTERNATIVE, 803116, slots[0].Level, slots[0].Cost, null, BuyChainResultCallbackIgnoreLevel, true);
			} else {
				CDialogHelper.HandleBuyChain(CDialogHelper.eBUYCHAIN_PREASK_METHOD.ALLWAYS_ASK, 803112, slots[0].Level, slots[0].Cost, null, BuyChainResultCallback);
			}
			return;
		}
		if (callback != null) {
			callback.Invoke(false);
		}
	}

	/// <summary>
	///  Generic callback for try buy slot
	/// </summary>
	/// <param name="result">Result from buy dialog</param>
	private void BuyChainResultCallback(CDialogResult result) {
		DoChainResultCallback(result, false);
	}

	private void BuyChainResultCallbackIgnoreLevel(CDialogResult result) {
		DoChainResultCallback(result, true);
	}

	/// <summary>
	/// Runs when the buy dialog finishes, confirmed or not. The slot is looked up again and its
	/// buyability rechecked, since state may have changed while the dialog was open.
	/// </summary>
	private void DoChainResultCallback(CDialogResult result, bool bIgnoreLevel) {
		bool bOk = false;
		if (result.m_bOk)
		{
			CSlotBase slot = GetSlotById(m_TryBuySlotId);
			m_TryBuySlot = null;
			if (slot != null)
			{
				bool isBuyable = bIgnoreLevel ? slot.IsBuyableWithoutLevelLimit : slot.IsBuyable;
				if (isBuyable)
				{
					CDralaviaDebug.Log("SLOT BUY SUCCESS");
					// Charges the cost table carried in the dialog params, not a fresh slot.Cost.
					CPlayerManager.Instance.ConsumeResources((result.m_DialogParams as CBuyDialogParams).m_CostTable, new CResourceKPI(EKPIReason.REASON_UPGRADE, m_ParentEntity.uid, m_ParentEntity.typeId));
					// Data goes from -2 to -1, firing the slot's DataChanged before the entity
					// manager is notified.
					slot.Bought = true;
					m_ParentEntity.dirty = true;
					bOk = true;
					CEntityManager.Instance.NotifyEntitySlotBought(m_ParentEntity, slot.UID, slot.GetSlotType());
				}
			}
		}

		if (bOk)
		{
			CPlayerManager.Instance.SetHarborValuesDirty();
			if ((DelegateOnSlotBought != null) && DelegateOnSlotBought.Valid)
			{
				DelegateOnSlotBought.Invoke.Invoke();
			}
		}

		// The finish callback runs last, and also receives false on cancel or a failed recheck.
		if (m_CallbackBuySlotFinished != null)
		{
			m_CallbackBuySlotFinished.Invoke(bOk);
		}
	}

	public virtual string ToStringDetailed()
	{
		// Example for one type with two slots: " [HORSE(2): 5:-1 6:12]"; a type key with an empty
		// list gives " []".
		string ss = string.Empty;
		foreach (CRTypes.ESlotType type in Enum.GetValues(typeof(CRTypes.ESlotType)))
		{
			if (m_Slots.ContainsKey(type))
			{
				ss += " [";
				if (m_Slots[type].Count > 0)
				{
					ss += type + "(" + m_Slots[type].Count + "): ";
					for (int i=0; i<m_Slots[type].Count; i++)
					{
						ss += m_Slots[type][i].ToStringDetailed();
						if( i != (m_Slots[type].Count-1) )
							ss += " ";
					}
				}
				ss += "]";
			}
		}
		return ss;
	}
}

public class CSlotProduct : CSlotBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.PRODUCT;
	}

	public CRTypes.EResourceType Product
	{
		get
		{
			// Only Data 10, 11 or 12 is returned as a resource value; any other code, including -2
			// for an unbought slot, reads as -1. Example: Data 11 gives (EResourceType)11, Data 3
			// gives -1.
			int data = Data;
			switch (data)
			{
				case 10:
				case 11:
				case 12:
					break;
				default:
					data = -1; // -1 == NONE
					break;
			}
			return (CRTypes.EResourceType)data;
		}

		set
		{
			// Products and NONE are written straight to Data; other resources are logged and the
			// old value stays.
			if (CRTypes.IsProduct(value) || value == CRTypes.EResourceType.NONE)
			{
				Data = (int)value;
			}
			else
			{
				CDralaviaDebug.LogWarning("Ignoring set of Product in Slot cause given Ressource is not a Product: " + value);
			}
		}
	}
}

public class CSlotProductProducer : CSlotBase
{
	public override CRTypes.ESlotType GetSlotType()
	{
		return CRTypes.ESlotType.PRODUCTPRODUCER;
	}
}

public class CSlotStatePanelAccomodationHorseBusy : CSlotStatePanelBase 
{
	/// <summary>
	/// Refreshed on every update as well, since the current producer can change.
	/// </summary>
	private CBuildingActionProducer m_buildingActionProducer;

	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();

		// The casts expect the slot to hold an entity slot whose entity is a horse.
		CSlotEntityBase slotData = (CSlotEntityBase)ParentGuiSlot.SlotData;
		CEntityHorse horse = (CEntityHorse)slotData.Entity;
		
		Image slotImage = this.FindElement<Image>("img_Slot", true);
		slotImage.sprite = horse.GetAndCacheRenderShot();

		Text buildingname = this.FindElement<Text>("txt_BLDNAME", true);
		buildingname.text = horse.GetName();

		m_buildingActionProducer = ((CGuiCharacterSlotBase)ParentGuiSlot).GetCurrentBuildingWishProducer();
		CDralaviaDebug.Assert(m_buildingActionProducer != null, "m_buildingActionProducer should not be null");
		RectTransform timeObject = FindTransform("icon_TIME", true);
		// m_timeText also serves as an init marker: OnUpdate only refreshes once OnInitGuiElements
		// has found it.
		m_timeText = CUnityUtils.FindScript<Text>(timeObject.gameObject, "Text", true);
		m_timeText.text = m_buildingActionProducer != null ? m_buildingActionProducer.GetTimeRemain().GetTimeString() : "no producer";

		Button skipButton = this.FindElement<Button>("BtnRCskip", true);
		skipButton.onClick.AddListener(OnSkipButtonClicked);
	}

	private Text m_timeText;


	public override void OnUpdate()
	{
		base.OnUpdate();
		if( m_timeText!= null)
		{
			// Fetches the producer anew each update and shows "no producer" when there is none.
			m_buildingActionProducer = ((CGuiCharacterSlotBase)ParentGuiSlot).GetCurrentBuildingWishProducer();			
			if( m_buildingActionProducer!=null)
			{
				m_timeText.text = m_buildingActionProducer.GetTimeRemain().GetTimeString();
			}
			else
			{
				m_timeText.text = "no producer";
			}
		}			
	}

	private void OnSkipButtonClicked()
	{
		CSlotEntityBase slotData = (CSlotEntityBase)ParentGuiSlot.SlotData;
		CEntityHorse horse = (CEntityHorse)slotData.Entity;
		// Skips or finishes the horse's current action.
		horse.HandleOverjumpWishOrFinishCurrentAction();
	}
}

public class CSlotStatePanelAccomodationHorseClaimable : CSlotStatePanelBase 
{
	private CanSellHorseResultInfo m_canSellResultInfo;
	
	protected override void OnInitGuiElements()
	{
		base.OnInitGuiElements();

		// Casts to CSlotHorse specifically, while the busy panel accepts any entity slot.
		CSlotHorse slotData = (CSlotHorse)ParentGuiSlot.SlotData;
		CEntityHorse horse = (CEntityHorse)slotData.Entity;
		
		Image slotImage = this.FindElement<Image>("img_Slot", true);
		slotImage.sprite = horse.GetAndCacheRenderShot();

		Text buildingname = this.FindElement<Text>("txt_BLDNAME", true);
		buildingname.text = horse.GetName();

		Button m_claimButton = this.FindElement<Button>("btn_claim", true);
		m_claimButton.onClick.AddListener(OnClaimButtonClicked);
	   
	}
	private void OnClaimButtonClicked()
	{
		CSlotEntityBase slotData = (CSlotEntityBase)ParentGuiSlot.SlotData;
		CEntityHorse horse = (CEntityHorse)slotData.Entity;
		// Same call as the busy panel's skip button.
		horse.HandleOverjumpWishOrFinishCurrentAction();
	}
}

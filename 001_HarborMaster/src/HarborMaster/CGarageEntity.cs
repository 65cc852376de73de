/*
 * Represents one garage entry: its type, description, timestamp and JSON-parseable payload, plus a
 * dirty flag for unsent changes and a removal mark. Serialize and DeSerialize convert it to and
 * from CSerializedGarageEntity, and Clone copies the payload through a JSON round trip.
 */
using Dralavia;
using SimpleJSON;
using UnityEngine;

namespace HarborMaster
{
	public class CGarageEntity : IUIDObject
	{
		/// <summary>
		/// Stays at -1 until a uid is assigned or deserialized.
		/// </summary>
		private int m_uid = -1;
		private EGarageEntryType m_entryType = EGarageEntryType.UNDEFINED;
		private SDateTime m_timestamp = SDateTime.Invalid;
		private CDescriptionContainer m_descriptionContainer;
		private IJsonParseable m_serializedData;

		private bool m_bMarkedForRemoval = false;
		private bool m_bDirty = false;

		public CGarageEntity()
		{
		}

		/// <summary>
		/// A new entry starts dirty, with uid -1 and an invalid timestamp.
		/// </summary>
		public CGarageEntity(EGarageEntryType _entryType, int _entityId, IJsonParseable _serialData)
		{
			m_entryType = _entryType;
			m_descriptionContainer = new CDescriptionContainer(_entityId);
			m_serializedData = _serialData;
			Dirty = true;
		}

		/// <summary>
		/// Copies the payload into a fresh instance of the type's serializable class through ToJSON
		/// and FromJSON. The description container is shared, and the uid, dirty and removal flags
		/// keep their defaults.
		/// </summary>
		public CGarageEntity Clone()
		{
			var clone = new CGarageEntity();
			clone.m_serializedData = GarageEntryTypeAttribute.CreateSerializableInstance(m_entryType);
			clone.m_serializedData.FromJSON(m_serializedData.ToJSON(), false);
			clone.m_timestamp = m_timestamp;
			clone.m_descriptionContainer = m_descriptionContainer;
			clone.m_entryType = m_entryType;

			return clone;
		}

		public int uid
		{
			get
			{
				return m_uid;
			}

			set
			{
				m_uid = value;
			}
		}

		public SDateTime Timestamp
		{
			get
			{
				return m_timestamp;
			}
			set
			{
				m_timestamp = value;
			}
		}

		public EGarageEntryType EntryType
		{
			get
			{
				return m_entryType;
			}
		}

		public IJsonParseable SerializedData
		{
			get
			{
				return m_serializedData;
			}
		}

		public CDescription Description
		{
			get
			{
				return m_descriptionContainer.Description;
			}
		}

		public int DescriptionId
		{
			get
			{
				return m_descriptionContainer.Id;
			}
		}

		public bool Dirty
		{
			get
			{
				return m_bDirty;
			}
			set
			{
				m_bDirty = value;
			}
		}

		public bool IsMarkedForRemoval
		{
			get
			{
				return m_bMarkedForRemoval;
			}
		}

		/// <summary>
		/// Also sets Dirty, so the removal is picked up like any other change.
		/// </summary>
		internal void MarkForRemovalFromGarage()
		{
			m_bMarkedForRemoval = true;
			Dirty = true;
		}




		/// <summary>
		/// A removed entry serializes only its uid and destroyed flag. The payload object is passed
		/// by reference, not copied.
		/// </summary>
		public CSerializedGarageEntity Serialize()
		{
			var serialData = new CSerializedGarageEntity();
			serialData.uid = m_uid;
			serialData.destroyed = m_bMarkedForRemoval;
			if (m_bMarkedForRemoval == false)
			{
				serialData.entryType = m_entryType;
				serialData.descId = m_descriptionContainer.Id;
				serialData.timestamp = m_timestamp.Seconds;
				serialData.entryData = m_serializedData;
			}
			return serialData;
		}

		/// <summary>
		/// Loads the stored state and clears Dirty, because the entry now matches its serialized
		/// form. It asserts that the record is not destroyed.
		/// </summary>
		public void DeSerialize(CSerializedGarageEntity _serialData)
		{
			CDralaviaDebug.Assert(!_serialData.destroyed, "Don't try to deserialized an already destroyed entity!");
			m_uid = _serialData.uid;
			m_entryType = _serialData.entryType;
			m_timestamp = new SDateTime(_serialData.timestamp);
			m_descriptionContainer = new CDescriptionContainer(_serialData.descId);
			m_serializedData = _serialData.entryData;
			m_bDirty = false;
		}
	}
}

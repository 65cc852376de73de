/*
 * Hands out integer UIDs from the half-open range [rangeBegin, rangeEnd) and keeps a dictionary
 * from UID to registered object. Registration gives the next free UID to objects whose uid is -1
 * and accepts any other preset uid as is, rejecting duplicates. m_nextUID acts as a cursor: it
 * moves past the highest uid registered so far and wraps to rangeBegin at the end of the range.
 * FindNextFreeUID probes forward from that cursor. Freeing only removes the dictionary entry.
 */
using System;
using System.Collections.Generic;

namespace Dralavia
{
	// =============================================================================
	public class CUIDAllocator <T> where T : class, IUIDObject
	{
		// =============================================================================
		public CUIDAllocator() {}

		/// <summary>
		/// The last UID handed out is _rangeEnd - 1. Example: (10, 13) yields 10, 11 and 12, then
		/// wraps back to 10.
		/// </summary>
		public CUIDAllocator( int _rangeBegin, int _rangeEnd ) {
			m_rangeBegin = _rangeBegin;
			m_rangeEnd = _rangeEnd;
			m_nextUID = m_rangeBegin;
		}

		// =============================================================================
		public int NumRegisteredObjects { get { return m_objectsByUID.Keys.Count; } }

		/// <summary>
		/// A live view of the current dictionary; after Clear it still points at the old, replaced
		/// dictionary.
		/// </summary>
		public Dictionary <int, T>.ValueCollection RegisteredObjects { get { return m_objectsByUID.Values; } }

		// =============================================================================
		public void Clear() {
			m_nextUID = m_rangeBegin;
			// The dictionary is replaced rather than emptied, and the objects keep whatever uid
			// they were given.
			m_objectsByUID = new Dictionary <int, T>();
		}

		// -------------------------------------------------------------------------
		public T GetObjectByUIDOrNull( int _uid ) {
			T result = null;
			m_objectsByUID.TryGetValue( _uid, out result );
			return result;
		}

		// -------------------------------------------------------------------------
		public T GetObjectByUID( int _uid ) {
			// Throws KeyNotFoundException for an unregistered uid; GetObjectByUIDOrNull is the
			// lookup that tolerates a miss.
			return m_objectsByUID[ _uid ];
		}

		// -------------------------------------------------------------------------
		public void AllocateAndRegisterUID( T _object ) {
			// -1 marks an object without a uid; any other value is registered unchanged, even one
			// outside the range.
			if ( _object.uid == -1 ) {
				_object.uid = FindNextFreeUID();
			}

			if ( m_objectsByUID.ContainsKey( _object.uid ) ) {
				throw new InvalidOperationException( "An object with uid " + _object.uid + " is already registered!" );
			}

			m_objectsByUID[ _object.uid ] = _object;

			// The cursor only moves forward past a newly registered uid. Example: cursor 3, preset
			// uid 7 registered, so the cursor becomes 8. At uid rangeEnd - 1 it wraps to
			// rangeBegin.
			if ( _object.uid >= m_nextUID ) {
				if ( _object.uid < m_rangeEnd - 1 ) {
					m_nextUID = _object.uid + 1;
				}
				else {
					m_nextUID = m_rangeBegin;
				}
			}
		}

		// -------------------------------------------------------------------------
		public void FreeUID( T _object ) {
			// Misuse is logged, not thrown, so callers continue.
			if ( _object.uid == -1 ) {
				CDralaviaDebug.LogError( "FreeUID(): No uid was allocated to the given object!" );
				return;
			}
			if ( !m_objectsByUID.ContainsKey( _object.uid ) ) {
				CDralaviaDebug.LogError( "FreeUID(): An object with uid " + _object.uid + " was never registered!" );
				return;
			}

			// The object's uid field stays set, so registering it again reuses that uid instead of
			// allocating one.
			m_objectsByUID.Remove( _object.uid );
		}

		// =========================================================================
		private int FindNextFreeUID() {
			int tryUid = m_nextUID;
			int firstTryUid = tryUid;
			// Linear probe with wraparound; returning to the start means every uid is taken.
			// Example: range [0,3), uids 0, 1 and 2 used, cursor 1: it tries 1, 2, 0, reaches 1
			// again and throws.
			while ( m_objectsByUID.ContainsKey( tryUid ) ) {
				if ( tryUid < m_rangeEnd - 1 ) {
					++tryUid;
				}
				else {
					tryUid = m_rangeBegin;
				}

				if ( tryUid == firstTryUid ) {
					throw new InvalidOperationException( "No free uid available!" );
				}
			}

			return tryUid;
		}

		/// <summary>
		/// Registering or freeing from inside _action changes the dictionary mid-enumeration, which
		/// makes the foreach throw.
		/// </summary>
		public void Foreach( Action<T> _action ) {
			foreach( T current in m_objectsByUID.Values ) {
				_action( current );
			}
		}

		// =========================================================================
		// members
		private Dictionary <int, T> m_objectsByUID = new Dictionary<int, T>();
		private int m_rangeBegin = 0;
		private int m_rangeEnd = Int32.MaxValue;
		private int m_nextUID = 0;
	}
}

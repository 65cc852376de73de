/*
 * Pairs a character event type with the character it concerns; both properties stay settable after
 * construction.
 */
using UnityEngine;

namespace HorseFarm
{
	public class CCharacterEventData
    {

		public CCharacterEventData(ECharacterEvent _Event, CEntityCharacter _Char)
        {
			EventType = _Event;
			Character = _Char;
		}

        public ECharacterEvent EventType { set; get; }
		public CEntityCharacter Character { set; get; }
		
	}

}

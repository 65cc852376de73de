/*
 * Describes the outcome of a game action as an EIngameError value, with an optional wish id,
 * station, slot type and character. Priority and text id are not stored per instance. They are
 * read by reflection from a CIngameBaseError attribute on the enum member, and -1 is returned when
 * the member has none. The Override methods let one error replace another, either unconditionally
 * or only when its priority is strictly higher or lower. They keep the current wish id when the
 * incoming one is negative.
 */
using System;
using System.Reflection;

/// <summary>
/// Placed on EIngameError members so that the Priority and TextId getters of CIngameError can read
/// a priority and a text id for each error value.
/// </summary>
public class CIngameBaseError : Attribute
{
	int m_iPrio = -1;
	int m_iTextId = -1;

	public CIngameBaseError (int _prio, int _textId)
	{
		m_iPrio = _prio;
		m_iTextId = _textId;
	}

	public int Priority
	{
		get { return m_iPrio; }
	}

	public int TextId
	{
		get { return m_iTextId; }
	}
}


public class CIngameError
{
	CEntityCharacter m_Char;
	CEntityStationaryWithSlots m_Station;
	EIngameError m_eError = EIngameError.SUCCESS;
	int m_iWishId = -1;
	CRTypes.ESlotType m_eSlotType = CRTypes.ESlotType.INVALID;

	/// <summary>
	/// Being private, this constructor keeps outside code from creating an error without an error
	/// value.
	/// </summary>
	CIngameError()
	{
	}

	public CIngameError(EIngameError _error)
	{
		InitError(_error, -1, null, CRTypes.ESlotType.INVALID, null);
	}

	public CIngameError(EIngameError _error, int _wishId)
	{
		InitError(_error, _wishId, null, CRTypes.ESlotType.INVALID, null);
	}

	public CIngameError(EIngameError _error, int _wishId, CEntityStationaryWithSlots _station, CRTypes.ESlotType _eSlotType, CEntityCharacter _char)
	{
		InitError(_error, _wishId, _station, _eSlotType, _char);
	}

	/// <summary>
	/// Each access builds a new instance, so a caller may change its WishId or override it without
	/// affecting any other holder.
	/// </summary>
	public static CIngameError NOERROR
	{
		get { return new CIngameError(EIngameError.NOERROR); }
	}

	public override string ToString()
	{
		string result = ("Error: " + m_eError.ToString() + "\nwishId: " + m_iWishId.ToString() 
		    + "\nSlotType: " + m_eSlotType.ToString());
		if (m_Station != null)
		{
			result += "\nStation: " + m_Station.ToStringDetailed();
		}
		else
		{
			result += "\nStation: null";
		}

		if (m_Char != null)
		{
			result += "\nChar: " + m_Char.ToStringDetailed();
		}
		else
		{
			result += "\nChar: null";
		}
		
		return result;
	}

	void InitError(EIngameError _error, int _wishId, CEntityStationaryWithSlots _station, CRTypes.ESlotType _eSlotType, CEntityCharacter _char)
	{
		m_eError = _error;
		m_iWishId = _wishId;
		m_Station = _station;
		m_eSlotType = _eSlotType;
		m_Char = _char;
	}

	/// <summary>
	/// Copies every field from the other error with no priority check. A negative wish id there
	/// keeps this one's own: with this wish 7 and the other's -1, the result keeps 7.
	/// </summary>
	public void OverrideError(CIngameError _otherError)
	{
		if (_otherError.m_iWishId < 0)
		{
			InitError(_otherError.m_eError, m_iWishId, _otherError.m_Station, _otherError.m_eSlotType, _otherError.m_Char);
		}
		else
		{
			InitError(_otherError.m_eError, _otherError.m_iWishId, _otherError.m_Station, _otherError.m_eSlotType, _otherError.m_Char);
		}
	}

	public void OverrideByHigherPriority(CIngameError _otherError)
	{
		// Strictly greater, so an equal priority keeps the current error. A member without the
		// attribute counts as -1, so an annotated priority of 0 or more outranks it.
		if (_otherError.Priority > Priority)
		{
			if (_otherError.m_iWishId < 0)
			{
				InitError(_otherError.m_eError, m_iWishId, _otherError.m_Station, _otherError.m_eSlotType, _otherError.m_Char);
			}
			else
			{
				InitError(_otherError.m_eError, _otherError.m_iWishId, _otherError.m_Station, _otherError.m_eSlotType, _otherError.m_Char);
			}
		}
	}

	public void OverrideByLowerPriority(CIngameError _otherError)
	{
		// The mirror of OverrideByHigherPriority: the other error wins only with a strictly lower
		// priority, and the same wish-id rule applies.
		if (_otherError.Priority < Priority)
		{
			if (_otherError.m_iWishId < 0)
			{
				InitError(_otherError.m_eError, m_iWishId, _otherError.m_Station, _otherError.m_eSlotType, _otherError.m_Char);
			}
			else
			{
				InitError(_otherError.m_eError, _otherError.m_iWishId, _otherError.m_Station, _otherError.m_eSlotType, _otherError.m_Char);
			}
		}
	}

	public EIngameError Error
	{
		get { return m_eError; }
	}

	public int Priority
	{
		get 
		{ 
			// Reflects over the enum member's own declaration each time it is read, and uses only
			// the first CIngameBaseError found.
			FieldInfo fieldInfo = m_eError.GetType().GetField(m_eError.ToString());
            CIngameBaseError[] attributes = (CIngameBaseError[])fieldInfo.GetCustomAttributes(typeof(CIngameBaseError), false);
            if (attributes != null && attributes.Length > 0)
            {
                return (attributes[0]).Priority;
            }

            return -1;
		}
	}

	public int TextId
	{
		get 
		{ 
			FieldInfo fieldInfo = m_eError.GetType().GetField(m_eError.ToString());
            CIngameBaseError[] attributes = (CIngameBaseError[])fieldInfo.GetCustomAttributes(typeof(CIngameBaseError), false);
            if (attributes != null && attributes.Length > 0)
            {
                return (attributes[0]).TextId;
            }

            return -1;
		}
	}

	public int WishId
	{
		get { return m_iWishId; }
		set { m_iWishId = value; }
	}

	public CEntityStationaryWithSlots Stationary
	{
		get { return m_Station; }
	}

	public CEntityCharacter Character
	{
		get { return m_Char; }
	}

	public CRTypes.ESlotType SlotType
	{
		get { return m_eSlotType; }
	}

	public bool IsError(EIngameError _error)
	{
		return m_eError == _error;
	}

	public bool IsSuccessed
	{
		// Both SUCCESS and NOERROR count as success; every other value is a failure.
		get
		{
			if (m_eError == EIngameError.SUCCESS || m_eError == EIngameError.NOERROR)
			{
				return true;
			}

			return false;
		}
	}
}

/*
 * Holds a three-valued outcome through three shared instances. The private constructor maps 0 to
 * success, 1 to failed and any other value to error. Callers test a result through the Is
 * properties.
 */
using UnityEngine;

public class CTriState
{
	int value = -1;

	private CTriState(int _val)
	{
		if (_val < 0 || _val > 1)
		{
			value = -1;
		}
		else
		{
			value = _val;
		}
	}
	private static CTriState s_Error = new CTriState (-1);
	private static CTriState s_Success = new CTriState (0);
	private static CTriState s_Failed = new CTriState (1);
	public  static CTriState SUCCESS { get { return s_Success; 	} }
	public  static CTriState FAILED {  get { return s_Failed; 	} }
	public  static CTriState ERROR { get { return s_Error; 		} }

	public bool IsSuccessed 	{ get { return value == 0; 	} }
	public bool IsFailed 		{ get { return value == 1; 	} }
	public bool IsError 		{ get { return value <  0; 	} }
} 

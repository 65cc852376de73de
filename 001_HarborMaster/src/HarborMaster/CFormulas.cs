/*
 * Computes costs from curves stored in static data as weighted sets. Each element is an x value
 * and its weight is the y value. The input is placed between the two elements that bracket it, and
 * the cost is linearly interpolated (or extrapolated past the last element). A missing key and any
 * result below 1 both give a cost of 1.
 */
namespace HarborMaster
{
	using UnityEngine;
	using Dralavia.Utils;
	
	/**
	 * Standard formula algorithms used between logics 
	 */
	public static class CFormulas
	{

		/**
		 * Skip time RC-Cost Calculation
		 */
		public static int GetSkipTimeRCCost(int _seconds, string _globalsKey)
		{
			if (!CStaticDataManager.Instance.HasValue(_globalsKey))
			{
				CDralaviaDebug.LogError("GetSkipTimeRCCost: _globalsKey does not exist: " + _globalsKey);
				return 1;
			}

			CWeightedIntSet priceMap = CStaticDataManager.Instance.GetValue<CWeightedIntSet>(_globalsKey);

			int xa = 0;
			int xb = 0;
			// The loop stops at the first element at or above the input, which brackets the input
			// correctly only if the elements are ascending. With elements 60 and 3600 weighted 5
			// and 50 and an input of 1800 seconds, xa=60 and xb=3600, so t=1740/3540≈0.49 and
			// y≈27.12, which floors to 27.
			foreach (int x in priceMap.Elements)
			{
				xa = xb;
				xb = x;
				if (_seconds <= xb)
				{
					break;
				}
			}

			Vector2 a = new Vector2(xa, priceMap.GetElementWeight(xa));
			Vector2 b = new Vector2(xb, priceMap.GetElementWeight(xb));

			float t = (float)(_seconds - xa) / (float)(xb - xa);
			Vector2 c = MathUtils.LerpUnclamped(a, b, t);

			return Mathf.Max(Mathf.FloorToInt(c.y), 1);
		}


		public static int GetTrainingCost(float _fAttribPoints, int _playerLevel, string _globalsKey)
		{
			if (_playerLevel < 1)
			{
				_playerLevel = 1;
			}

			if (!CStaticDataManager.Instance.HasValue(_globalsKey))
			{
				CDralaviaDebug.LogError("GetTrainingCost: _globalsKey does not exist: " + _globalsKey);
				return 1;
			}

			CWeightedFloatSet priceMap = CStaticDataManager.Instance.GetValue<CWeightedFloatSet>(_globalsKey);

			float xa = 0;
			float xb = 0;
			foreach (float x in priceMap.Elements)
			{
				// Each element is truncated to an int before the player level is compared with it;
				// xa and xb keep the truncated values.
				int intX = (int)x;

				xa = xb;
				xb = intX;
				if (_playerLevel <= xb)
				{
					break;
				}
			}

			Vector2 a = new Vector2(xa, priceMap.GetElementWeight(xa));
			Vector2 b = new Vector2(xb, priceMap.GetElementWeight(xb));

			float t = ((float)_playerLevel - xa) / (xb - xa);
			Vector2 c = MathUtils.LerpUnclamped(a, b, t);

			// The interpolated multiplier is raised to at least 1 and then scaled by the attribute
			// points. For example, 2.5 points with y=3.4 gives floor(8.5)=8.
			int total = Mathf.FloorToInt(_fAttribPoints * Mathf.Max(c.y, 1));
			return (total <= 0) ? 1 : total;
		}


		public static int GetBuyInstantRCValueFromTable(CResourceTable _table)
		{
			if (_table == null) return 0;

			CResourceTable.CTableRow tableEntryVC = _table.GetRowByType(CRTypes.EResourceType.VC);
			
			//RC for VC
			if (tableEntryVC != null)
			{
				// A positive alternativeRC on the VC row overrides the curve; otherwise the VC
				// amount is converted through the VC2RCConversion curve. A null table or a missing
				// VC row gives 0.
				if (tableEntryVC.alternativeRC > 0)
				{
					return tableEntryVC.alternativeRC;
				}
				else
				{
					return GetBuyInstantRCValue(tableEntryVC.amount);
				}
			}
			
			return 0;
		}


		private static int GetBuyInstantRCValue(int _vc)
		{
			int retVal = GetSkipTimeRCCost(_vc, "VC2RCConversion");
			retVal = Mathf.Clamp(retVal, 1, retVal);
			return retVal;
		}
	}
}

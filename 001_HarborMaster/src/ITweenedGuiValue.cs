/*
 * GUI value that tweens to absolute or relative targets, or jumps immediately. It can be queried
 * or stopped mid-tween, has an Update method, and reports completion through a delegate.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public interface ITweenedGuiValue {
	CDralaviaGenericDelegate<Action<ITweenedGuiValue>> DelegateTweeningComplete{get;set;}
		
	RectTransform GetRootElement();
	void AdjustValue(double _value, bool _bIsRelativeValue, bool _bImmediate = false);

	bool IsTweening();
	void StopTweening();
	
	void Update();
}

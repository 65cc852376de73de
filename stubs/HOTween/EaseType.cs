// Stands in for HOTween's EaseType and CallbackType enums; Ease.Evaluate gives each ease's curve.
using System;

namespace Holoville.HOTween
{
	public enum EaseType
	{
		Linear,
		EaseInExpo,
		EaseOutExpo,
		EaseOutQuad,
		EaseInOutCubic
	}

	public enum CallbackType
	{
		OnComplete
	}

	internal static class Ease
	{
		/// <summary>Maps the time fraction _t (0..1) to the value fraction; 0 gives 0 and 1 gives 1.</summary>
		internal static float Evaluate(EaseType _ease, float _t)
		{
			switch (_ease)
			{
				case EaseType.EaseInExpo:
					return _t <= 0f ? 0f : (float)Math.Pow(2, 10 * (_t - 1));
				case EaseType.EaseOutExpo:
					return _t >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * _t);
				case EaseType.EaseOutQuad:
					return 1f - (1f - _t) * (1f - _t);
				case EaseType.EaseInOutCubic:
					return _t < 0.5f ? 4f * _t * _t * _t : 1f - (float)Math.Pow(-2 * _t + 2, 3) / 2f;
				default:
					return _t;
			}
		}
	}
}

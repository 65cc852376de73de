// Stands in for HOTween's PlugFloat plugin: a float end value with its own ease, absolute or relative.
namespace Holoville.HOTween.Plugins.Core
{
	public class PlugFloat
	{
		internal readonly float m_EndValue;
		internal readonly EaseType m_Ease;
		internal readonly bool m_IsRelative;

		public PlugFloat(float _endValue, EaseType _easeType, bool _isRelative)
		{
			m_EndValue = _endValue;
			m_Ease = _easeType;
			m_IsRelative = _isRelative;
		}
	}
}

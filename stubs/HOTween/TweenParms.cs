// Stands in for HOTween's TweenParms: the properties to tween, their end values, the ease and the completion callback.
using System.Collections.Generic;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins.Core;

namespace Holoville.HOTween
{
	public class TweenParms
	{
		internal struct PropEntry
		{
			public string m_Name;
			public object m_EndValue;
			public bool m_IsRelative;
			// null: the tween's own ease.
			public EaseType? m_Ease;
		}

		internal readonly List<PropEntry> m_Props = new List<PropEntry>();
		// The ease used when none is set.
		internal EaseType m_Ease = EaseType.EaseOutQuad;
		internal float m_Delay;
		internal TweenDelegate.TweenCallback m_OnComplete;

		/// <summary>Tweens the field or property _propName to _endValue (a value, or a plugin such as PlugFloat).</summary>
		public TweenParms Prop(string _propName, object _endValue)
		{
			return Prop(_propName, _endValue, false);
		}

		internal TweenParms Prop(string _propName, object _endValue, bool _isRelative)
		{
			PropEntry entry = new PropEntry();
			entry.m_Name = _propName;
			entry.m_EndValue = _endValue;
			entry.m_IsRelative = _isRelative;
			PlugFloat plug = _endValue as PlugFloat;
			if (plug != null)
			{
				entry.m_EndValue = plug.m_EndValue;
				entry.m_IsRelative = plug.m_IsRelative;
				entry.m_Ease = plug.m_Ease;
			}
			m_Props.Add(entry);
			return this;
		}

		public TweenParms Ease(EaseType _easeType)
		{
			m_Ease = _easeType;
			return this;
		}

		public TweenParms OnComplete(TweenDelegate.TweenCallback _callback)
		{
			m_OnComplete = _callback;
			return this;
		}
	}
}

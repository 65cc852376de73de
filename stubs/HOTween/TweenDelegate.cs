// Stands in for HOTween's TweenDelegate: the callback type of a tween.
namespace Holoville.HOTween.Core
{
	public class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

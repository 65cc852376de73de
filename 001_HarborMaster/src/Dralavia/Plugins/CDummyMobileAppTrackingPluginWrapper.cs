/*
 * Implements IMobileAppTrackingPluginWrapper as a MonoBehaviour whose methods all do nothing, so
 * tracking calls made through it have no effect.
 */
namespace Dralavia.Plugins
{
	public class CDummyMobileAppTrackingPluginWrapper : UnityEngine.MonoBehaviour, IMobileAppTrackingPluginWrapper
	{
		public void Init(string _advertiserId, string _conversionKey)
		{
		}
		public void Track(string _userId, bool _userExist)
		{
		}
		public void TrackEvent(EMobileAppTrackingEvent _event, params object[] _args)
		{
		}
		public void ResumeFromBackground()
		{
		}
	}
}

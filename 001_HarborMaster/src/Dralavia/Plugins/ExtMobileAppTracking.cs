/*
 * Contract for a mobile app tracking plugin. It is set up with an advertiser id and conversion
 * key, tracks users and named events with free-form arguments, and has a hook for resuming from
 * background.
 */
using UnityEngine;

using HarborMaster.Generals;


namespace Dralavia.Plugins
{
    public enum EMobileAppTrackingEvent
    {
        LevelUp,
        Payment,
        TutorialDone
    }

    public interface IMobileAppTrackingPluginWrapper
    {
        void Init(string _advertiserId, string _conversionKey);

        void Track(string _userId, bool _userExist);

        void TrackEvent(EMobileAppTrackingEvent _event, params object[] _args);

        void ResumeFromBackground();
    }
}

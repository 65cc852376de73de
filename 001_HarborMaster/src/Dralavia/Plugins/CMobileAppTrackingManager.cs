/*
 * Forwards app tracking calls to a plugin wrapper component found on a prefab loaded from
 * Resources. The wrapper is created and initialised with the advertiser id and conversion key when
 * the manager is added, so Track and TrackEvent must only be called after that. When the app
 * returns from pause, the manager notifies the wrapper through ResumeFromBackground.
 */
using UnityEngine;
namespace Dralavia.Plugins
{
	public class CMobileAppTrackingManager : CDralaviaManagerBase
	{
		private const string AdvertiserId = "YOUR_ADVERTISER_ID";
		private const string ConversionKey = "YOUR_CONVERSION_KEY";
		private static CMobileAppTrackingManager s_Instance;
		private IMobileAppTrackingPluginWrapper m_pluginWrapper;
		/// <summary>
		/// Becomes true after the first Track call and is never reset in this class.
		/// </summary>
		public bool Initialized;
		public static CMobileAppTrackingManager Instance
		{
			get
			{
				return CMobileAppTrackingManager.s_Instance;
			}
		}
		protected override void OnAddManager()
		{
			base.OnAddManager();
			CMobileAppTrackingManager.s_Instance = this;
			this.m_pluginWrapper = this.CreatePluginWrapper();
			this.m_pluginWrapper.Init(AdvertiserId, ConversionKey);
		}
		protected override void OnRemoveManager()
		{
			base.OnRemoveManager();
			CMobileAppTrackingManager.s_Instance = null;
		}
		public void Track(string _userId, bool _userExist)
		{
			this.m_pluginWrapper.Track(_userId, _userExist);
			this.Initialized = true;
		}
		public void TrackEvent(EMobileAppTrackingEvent _event, params object[] _args)
		{
			this.m_pluginWrapper.TrackEvent(_event, _args);
		}
		protected override void OnApplicationPause(bool _PauseStatus)
		{
			base.OnApplicationPause(_PauseStatus);
			// A false pause status means the app is resuming, so only that case is passed on to
			// the wrapper.
			if (!_PauseStatus)
			{
				this.m_pluginWrapper.ResumeFromBackground();
			}
		}
		private IMobileAppTrackingPluginWrapper CreatePluginWrapper()
		{
			string text = "MobileAppTrackingPluginWrapper";
			GameObject gameObject = (GameObject)Resources.Load(text);
			CDralaviaDebug.Assert(gameObject != null, "Prefab " + text + " not found!");
			GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(gameObject);
			CDralaviaDebug.Assert(gameObject2 != null, "Prefab " + text + " could not be instantiated!");
			IMobileAppTrackingPluginWrapper mobileAppTrackingPluginWrapper = gameObject2.GetComponent(typeof(IMobileAppTrackingPluginWrapper)) as IMobileAppTrackingPluginWrapper;
			CDralaviaDebug.Assert(!(mobileAppTrackingPluginWrapper == null), "Cannot find IMobileAppTrackingPluginWrapper component on game object.");
			// The wrapper object is kept across scene loads, so it is not destroyed while the
			// manager still holds it.
			UnityEngine.Object.DontDestroyOnLoad(gameObject2);
			return mobileAppTrackingPluginWrapper;
		}
	}
}

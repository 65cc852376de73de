using UnityEngine;

public class CRWAudioHelper
{
    // vars

    static CRWAudioHelper   s_Instance;

    // singleton
    public static CRWAudioHelper Instance
    {
        get
        {
            if (s_Instance == null)
            {
                s_Instance = new CRWAudioHelper();
            }
            return s_Instance;
        }
    }

    public void PlayCityAtmo()
    {
        CAudioManager.Instance.Play("msc_map", PlayType.MUSIC);
        // The traffic loop goes through the MUSIC channel together with the map music, so both
        // play as background tracks.
        CAudioManager.Instance.Play("sfx_iso_atmo_traffic_1", PlayType.MUSIC); 
    }

    /// <summary>
    /// Plays a clip that may not exist without producing a warning.
    /// </summary>
    public void PlayIfExists(string _sfxId)
    {
        // Saves the caller's setting first so the muting only lasts for this one call.
        bool restoreLogState = CAudioManager.Instance.LogWarningsEnabled;

        // disable warning log when audio clip does not exist
        CAudioManager.Instance.LogWarningsEnabled = false;

        // play clip without problems even if it does not exist
        CAudioManager.Instance.Play(_sfxId);

        // restore the original state
        CAudioManager.Instance.LogWarningsEnabled = restoreLogState;
    }
}

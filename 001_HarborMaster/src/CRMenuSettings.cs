/*
 * Settings menu logic for the "MenuSettings" scene. OnStart looks up the music, sound and social
 * buttons and sets their selected state from the stored mute preferences. Each button release
 * toggles one audio category's mute together with the matching preference flag, or removes this
 * logic to close the menu.
 */
using UnityEngine;
using UnityEngine.UI;

class CRMenuSettings : CGuiLogicBase
{
    private Button m_BtnTemplate;
    private Button m_BtnSound;
    private Button m_BtnMusic;
    private Button m_BtnFacebook;

    private int[] m_ItemIds;

    public CRMenuSettings()
	{
		this.Scene = "MenuSettings";
	}

    public override void OnParams(CLogicParams _Params)
    {
        base.OnParams(_Params);
    }

	public override void OnStart()
    {
        base.OnStart();

        m_BtnMusic = this.FindElement("Msc") as Button;
        m_BtnSound = this.FindElement("Sfx") as Button;
        m_BtnFacebook = this.FindElement("Fcb") as Button;

        // The selected state is set from the muted flag, so a selected button means that category
        // is muted.
        m_BtnMusic.Selected(CPreferencesManager.Instance.MusicMuted);
        m_BtnSound.Selected(CPreferencesManager.Instance.SoundMuted);
	}

    public override void OnUpdate()
    {
        base.OnUpdate();
    }

	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        if (_EventIdentifier == "BtnMscOnOff")
        {
            // The mixer toggle and the preference flip are done together so the saved setting and
            // the actual mute stay in step.
            CAudioManager.Instance.ToggleCategoryMute(AudioCategory.MUSIC);
            CPreferencesManager.Instance.MusicMuted = !CPreferencesManager.Instance.MusicMuted;
        }
        else if (_EventIdentifier == "BtnSfxOnOff")
        {
            CAudioManager.Instance.ToggleCategoryMute(AudioCategory.SOUND);
            CPreferencesManager.Instance.SoundMuted = !CPreferencesManager.Instance.SoundMuted;
        }
        else if (_EventIdentifier == "BtnFcbOnOff")
        {

        }
        else if (_EventIdentifier == "BtnExit" || _EventIdentifier == "BtnBGClose")
        {
            CLogicManager.Instance.RemoveLogic(this);
        }
	}

	public override void OnEnd()
	{
		base.OnEnd();
	}
}

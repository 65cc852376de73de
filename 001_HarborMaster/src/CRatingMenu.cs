/*
 * Rating prompt. OnStart fills localized texts and clears all stars and the checkbox. Pressing
 * star N fills stars 1 to N and stores N. "BtnRate" opens the store URL for ratings above 3, or a
 * localized URL with the payment game id appended for lower ratings, then disables future prompts.
 * "BtnClose" saves the checkbox state as the disable flag.
 */
using UnityEngine;
using Dralavia;
using HarborMaster;
using UnityEngine.UI;

using Dralavia.Plugins.Alvario;

public class CRatingMenu: CGuiLogicBase
{
	private Text		m_txtTitle;
	private Text		m_txtInfo;
	private Text		m_txtRate;
	private GameObject	m_star_1;
	private GameObject	m_star_2;
	private GameObject	m_star_3;
	private GameObject	m_star_4;
	private GameObject	m_star_5;
	private GameObject	m_showAgainCheck;
	private Text		m_txtShowAgain;
	/// <summary>
	/// This is reset to 1 in OnStart even though no star is lit, so rating without picking a star
	/// takes the low-rating path.
	/// </summary>
	private int 		m_ratingCount;

	public CRatingMenu()
	{
		// Needs to create a scene called RatingMenu
		// And a UI called RatingMenu, containing a
		// UI element of type CRatingMenu called CRatingMenu
		Scene = "RatingMenu";
	}

	public override void OnStart()
	{
		base.OnStart();

		m_txtTitle = FindElement<Text>("TbHeadline", true);
		m_txtTitle.text = CDralaviaLocaManager.GetInstance().Get(803322);

		m_txtInfo = FindElement<Text>("TbInfo", true);
		m_txtInfo.text = CDralaviaLocaManager.GetInstance().Get(803323);

		m_txtRate = FindElement<Text>("TxtRate", true);
		m_txtRate.text = CDralaviaLocaManager.GetInstance().Get(80335);

		m_txtShowAgain = FindElement<Text>("TbShowAgain", true);
		m_txtShowAgain.text = CDralaviaLocaManager.GetInstance().Get(803324);

		m_star_1 = FindTransform("RatingStar_Full_1", true).gameObject;
		m_star_1.SetActive(false);
		m_star_2 = FindTransform("RatingStar_Full_2", true).gameObject;
		m_star_2.SetActive(false);
		m_star_3 = FindTransform("RatingStar_Full_3", true).gameObject;
		m_star_3.SetActive(false);
		m_star_4 = FindTransform("RatingStar_Full_4", true).gameObject;
		m_star_4.SetActive(false);
		m_star_5 = FindTransform("RatingStar_Full_5", true).gameObject;
		m_star_5.SetActive(false);

		m_showAgainCheck = FindTransform("Check", true).gameObject;
		m_showAgainCheck.SetActive(false);

		m_ratingCount = 1;
	}
	public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
	{
		base.OnUGuiButtonReleased(_Button, _EventIdentifier);

		if (_EventIdentifier == "BtnClose")
		{
			// A visible check mark means the prompt is not shown again. An unchecked box leaves
			// prompts enabled.
			CPreferencesManager.Instance.DisableRating = m_showAgainCheck.activeSelf;
			CloseSelf();
		}
		if (_EventIdentifier == "BtnRate")
		{
			// Ratings of 4 and 5 go to the store URL, and ratings of 1 to 3 go to the other URL.
			if (m_ratingCount > 3)
			{
				CExternalInterfaceManager.Instance.OpenUrl(CRGlobals.STORE_URL);
			}
			else
			{
				// payment code, not sensitive!
				string code = CSollafenManager.Instance.GetSollafenConfig().paymentGameId;
				CExternalInterfaceManager.Instance.OpenUrl(CDralaviaLocaManager.GetInstance().Get(80336) + code);
			}

			// Rating always disables future prompts, whatever the checkbox shows.
			CPreferencesManager.Instance.DisableRating = true;
			CloseSelf();
		}
		if (_EventIdentifier == "CheckBox")
		{
			// Toggling the check mark's visibility is the only state this checkbox keeps, and
			// BtnClose reads it.
			m_showAgainCheck.SetActive(!m_showAgainCheck.activeSelf);
		}
		// Each star handler lights stars 1 to N, turns off the rest, and stores N.
		if (_EventIdentifier == "RatingStar_1")
		{
			m_star_1.SetActive(true);
			m_star_2.SetActive(false);
			m_star_3.SetActive(false);
			m_star_4.SetActive(false);
			m_star_5.SetActive(false);
			m_ratingCount = 1;
		}
		if (_EventIdentifier == "RatingStar_2")
		{
			m_star_1.SetActive(true);
			m_star_2.SetActive(true);
			m_star_3.SetActive(false);
			m_star_4.SetActive(false);
			m_star_5.SetActive(false);
			m_ratingCount = 2;
		}
		if (_EventIdentifier == "RatingStar_3")
		{
			m_star_1.SetActive(true);
			m_star_2.SetActive(true);
			m_star_3.SetActive(true);
			m_star_4.SetActive(false);
			m_star_5.SetActive(false);
			m_ratingCount = 3;
		}
		if (_EventIdentifier == "RatingStar_4")
		{
			m_star_1.SetActive(true);
			m_star_2.SetActive(true);
			m_star_3.SetActive(true);
			m_star_4.SetActive(true);
			m_star_5.SetActive(false);
			m_ratingCount = 4;
		}
		if (_EventIdentifier == "RatingStar_5")
		{
			m_star_1.SetActive(true);
			m_star_2.SetActive(true);
			m_star_3.SetActive(true);
			m_star_4.SetActive(true);
			m_star_5.SetActive(true);
			m_ratingCount = 5;
		}
	}

	public void CloseSelf()
	{
		CLogicManager.Instance.RemoveLogic(this);
	}
}

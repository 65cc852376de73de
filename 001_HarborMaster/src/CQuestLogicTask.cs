/*
 * Holds references to the label, progress text, icon, check mark and progress bar of one quest
 * task row in the UI, and updates them. Init must run first, because it finds every part by child
 * name under the given root; most setters then quietly skip a part that was not found.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Quest task logic.
/// A task that belongs to a quest is described in the GUI by this component.
/// </summary>
public class CQuestLogicTask
{
	public RectTransform m_RootElement;
	public Text m_TaskText;
    public Text m_TaskProgressText;
    public Image m_TaskIcon;
    public RectTransform m_TaskCompletedArrow;
    public Image m_ProgressBarImage;

	/// <summary>
	/// Each lookup searches the root's object for a component on a child with the given name, so
	/// renaming a child in the prefab leaves that field unset and its setter does nothing.
	/// </summary>
	public void Init(RectTransform _root)
	{
		m_RootElement = _root;
		m_TaskText = CUnityUtils.FindScript<Text>(m_RootElement.gameObject, "tb_ressourceNAME");
        m_TaskProgressText = CUnityUtils.FindScript<Text> (m_RootElement.gameObject, "tb_productionTIME");
        m_TaskCompletedArrow = CUnityUtils.FindScript<RectTransform> (m_RootElement.gameObject, "img_Check");
        m_TaskIcon = CUnityUtils.FindScript<Image> (m_RootElement.gameObject, "iconRESSOURCE");
        m_ProgressBarImage = CUnityUtils.FindScript<Image> (m_RootElement.gameObject, "bar");
	}

    public void SetCompleted(bool completed)
    {
        if (m_TaskCompletedArrow)
        {
            m_TaskCompletedArrow.gameObject.SetActive(completed);
        }
    }

    public void SetText(string text)
    {
        if (m_TaskText != null)
        {
            m_TaskText.text = text;
        }
    }

    public void SetProgressText(string text)
    {
        if (m_TaskProgressText != null)
        {
            m_TaskProgressText.text = text;
        }
    }

    /// <summary>
    /// This is written straight to the image's fill amount, which Unity keeps between 0 and 1, so
    /// callers pass a fraction rather than a percent; for example, 0.25 fills a quarter of the bar.
    /// </summary>
    public void SetProgressPercentage(float _fPct)
    {
        if (m_ProgressBarImage)
        {
            m_ProgressBarImage.fillAmount = _fPct;
        }
    }

    public void EnableTask(bool enable)
    {
        if (m_RootElement)
        {
            m_RootElement.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// A null sprite hides the icon rather than clearing it, so the previous sprite stays assigned
    /// and reappears once a new sprite is set.
    /// </summary>
    public void SetImage(Sprite _sprite)
    {
        if (_sprite != null)
        {
            m_TaskIcon.sprite = _sprite;
            m_TaskIcon.GetComponent<Image>().enabled = true;
        }
        else
        {
            m_TaskIcon.GetComponent<Image>().enabled = false;
        }
    }
}

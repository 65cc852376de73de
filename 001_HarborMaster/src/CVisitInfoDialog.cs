/*
 * Dialog summarising visits to the player's island, driven by the CVisitInfoDialogParams passed to
 * OnParams. On start it credits every gained resource to the player. It then shows a count
 * message, a horizontal row of visiting friends and a reward icon list. While open it turns off
 * camera scrolling and zoom and locks selection input, and OnEnd turns them back on. Every exit
 * button just removes the dialog logic.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using HarborMaster;
using HarborMaster.KPI;

public class CVisitInfoDialog : CGuiLogicBase
{
    protected CVisitInfoDialogParams m_Params;

    private ScrollRect m_RewardScrollRect;
    private RectTransform m_RewardListContent;
    private ScrollRect m_FriendScrollRect;
    private RectTransform m_FriendListContent;
    private GameObject m_FriendElementTemplate;

    private List<CVisitInfoFriendElement> m_FriendElements = new List<CVisitInfoFriendElement>();

    public CVisitInfoDialog()
    {
        Scene = "VisitInfoDialog";
    }


    public override void OnParams(CLogicParams _Params)
    {
        // The cast yields null for params of another type. OnStart reads m_Params directly, so
        // OnParams must receive CVisitInfoDialogParams before the dialog starts.
        m_Params = _Params as CVisitInfoDialogParams;
        base.OnParams(_Params);
    }

    public override void OnStart()
    {
        base.OnStart();

        CCamera2DSmooth.Instance.ActivatedScrolling = false;
        CCamera2DSmooth.Instance.ActivatedZoom = false;
        CSelectionManager.Instance.LockInput();  // try to avoid disturbing interactions at beginning

        CSerializedVisitsSummaryData data = m_Params.visitsData;

        // Resources are granted here, when the dialog starts, with the visit KPI reason; the
        // reward list below only displays them.
        for (int i = 0; i < data.gainedResources.Count; i++)
        {
            CResourceItemData gainedResource = data.gainedResources[i];
            CPlayerManager.Instance.AdjustResourceAmount(gainedResource.type, gainedResource.amount, true, new CResourceKPI(EKPIReason.REASON_VISIT));
        }

        m_RewardScrollRect = FindElement<ScrollRect>("RewardScrollRect", true);
        m_RewardListContent = CUnityUtils.FindScript<RectTransform>(m_RewardScrollRect.gameObject, "RewardResList");
        CDralaviaDebug.Assert(m_RewardListContent != null, "m_RewardListContent != null");

        m_FriendScrollRect = FindElement<ScrollRect>("FriendsScrollRect", true);
        // Create the list.
        m_FriendListContent = CUnityUtils.FindScript<RectTransform>(m_FriendScrollRect.gameObject, "ScrollContent");
        CDralaviaDebug.Assert(m_FriendListContent != null, "m_FriendListContent != null");

        m_FriendElementTemplate = CUnityUtils.FindScript<RectTransform>(m_FriendScrollRect.gameObject, "FriendElement").gameObject;
        CDralaviaDebug.Assert(m_FriendElementTemplate != null, "m_FriendElementTemplate != null");
        // The template stays hidden and is only cloned, once for each visitor.
        m_FriendElementTemplate.SetActive(false);

        Text tbMessage = FindElement<Text>("TbMessage", true);
        // The count covers every visitor id, including ids the friend list below can't resolve and
        // therefore doesn't show.
        int numVisitors = m_Params.visitsData.visitorPlayerIds.Count;

        tbMessage.text = CDralaviaLocaManager.GetInstance().Get(10025, new object[] {numVisitors});

        CreateVisitorsList();

        CreateVisitRewardList();
    }

    public override void OnEnd()
    {
        base.OnEnd();

        CCamera2DSmooth.Instance.ActivatedScrolling = true;
        CCamera2DSmooth.Instance.ActivatedZoom = true;
        CSelectionManager.Instance.UnlockInput();
    }

    private void CreateVisitorsList()
    {
        // Visitor ids with no known friend are skipped.
        List<Friend> visitors = new List<Friend>();

        for (int i = 0; i < m_Params.visitsData.visitorPlayerIds.Count; ++i)
        {
            string visitorId = m_Params.visitsData.visitorPlayerIds[i];
            Friend visitor = CFriendManager.Instance.GetFriendByPortalId(visitorId);
            if(visitor != null)
            {
                visitors.Add(visitor);
            }
        }

        foreach (Friend visitor in visitors)
        {
            CVisitInfoFriendElement ele = CreateVisitorElementFromTemplate(visitor);
            ele.m_RootElement.SetParent(m_FriendListContent);
            ele.m_RootElement.gameObject.SetActive(true);
            m_FriendElements.Add(ele);
        }

        // Adjust position & size of friends

        float elementWidth = m_FriendElementTemplate.GetComponent<RectTransform>().sizeDelta.x;
        // Elements are placed left to right at multiples of the template width, keeping the
        // template's y and z. With a width of 120, the third element sits at x = 240, and three
        // elements make the content 360 wide, which sets the scroll range.
        for (int i = 0; i < m_FriendElements.Count; ++i)
        {
            RectTransform friends = m_FriendElements[i].m_RootElement;
            friends.localScale = new Vector3(1, 1, 1);
            friends.localPosition = new Vector3(i * elementWidth, m_FriendElementTemplate.transform.localPosition.y,
                m_FriendElementTemplate.transform.localPosition.z);
        }
        float newScrollContentWidth = m_FriendElements.Count * elementWidth;
        RectTransform scrollContentTransform = m_FriendListContent.GetComponent<RectTransform>();
        scrollContentTransform.sizeDelta = new Vector2(newScrollContentWidth, scrollContentTransform.sizeDelta.y);
    }

    private CVisitInfoFriendElement CreateVisitorElementFromTemplate(Friend _visitor)
    {
        // The clone starts at x = -3000, out of view, until CreateVisitorsList reparents and
        // positions it.
        GameObject goItem = (GameObject)Instantiate(m_FriendElementTemplate, new Vector3(-3000.0f, 0.0f), new Quaternion());
        CDralaviaDebug.Assert(goItem != null, "Element from template " + m_FriendElementTemplate.name + " could not be instantiated.");
        CVisitInfoFriendElement element = new CVisitInfoFriendElement();
        element.Init(goItem, _visitor);
        return element;
    }

    private void CreateVisitRewardList()
    {
        CCMonoBehaviour.CGuiResourceList resourcelist = FindElement<CCMonoBehaviour.CGuiResourceList>("RewardResList",true);

        for (int i = 0; i < m_Params.visitsData.gainedResources.Count; i++)
        {
            CResourceItemData data = m_Params.visitsData.gainedResources[i];
            CGuiResourceIcon item = resourcelist.AddResourceIcon(data);
        }
        // With fewer than three rewards, horizontal scrolling is turned off.
        if (m_Params.visitsData.gainedResources.Count < 3)
        {
            // No scrollbar necessary
            ScrollRect scrollrect = FindElement <ScrollRect>("RewardScrollRect");
            if(scrollrect != null)
            {
                scrollrect.horizontal = false;
            }
        }
    }

    public override void OnUGuiButtonReleased(Selectable _Button, string _EventIdentifier)
    {
        base.OnUGuiButtonReleased(_Button, _EventIdentifier);

        // Exit, close and OK all simply remove this logic; other identifiers are ignored.
        switch (_EventIdentifier)
        {
            case "BtnExit":
            case "BtnClose":
                CLogicManager.Instance.RemoveLogic(this);
                break;

            case "BtnOk":
                CLogicManager.Instance.RemoveLogic(this);
                break;
        }
    }
}

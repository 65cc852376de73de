/*
 * Shows the tutorial circle around the UI object named by Target Name once no popup logic sits
 * above it. Each Update looks the object up again. If the object is covered, the node listens to
 * the logic manager and retries on each logic release. Otherwise TriggerShowCircle stops
 * listening, makes this node the circle's position provider and animates the circle. OnFinished
 * fades the circle only if this node is still its provider.
 */
using Dralavia.VSL;
using Dralavia.Xml;
using HarborMaster;
using UnityEngine;

namespace RailWorld
{
	[VSLNodeAttribute("Tutorial Circle", "Tutorial/")]
	[NodeInputContactAttribute("Width", typeof(CFloatContact))]
	[NodeInputContactAttribute("Target Name", typeof(CStringContact))]
	[NodeInputContactAttribute("Offset", typeof(CVector3Contact))]
	[NodeInputContactAttribute("Time", typeof(CFloatContact))]
	public class CTutorialCircleNode : CVSLNode, ILogicManagerListener,ITutorialCircleValueProvider
	{
		private bool m_bListeningForEvents = false;

		private GameObject m_GameObject;

		public CTutorialCircleNode() : base()
		{
		}

		/// <summary>
		/// The circle behaviour reads this each frame while this node is the provider. It returns
		/// the target's world position plus Offset scaled by the canvas scale factor, or zero
		/// before any target is found.
		/// </summary>
		public Vector3 Position
		{
			get
			{
				if (m_GameObject == null)
				{
					return Vector3.zero;
				}

				CVector3Contact offsetInput = GetInput("Offset") as CVector3Contact;
				return m_GameObject.transform.position + offsetInput.Value * CTutorialCircleBehaviour.Instance.ScaleFactor;
			}
		}

		public override void OnFinished()
		{
			base.OnFinished();

			if (CTutorialCircleBehaviour.Instance.Provider == this)
			{
				CTutorialCircleBehaviour.Instance.FadeOutCircle(1.0f);
				CTutorialCircleBehaviour.Instance.Provider = null;
			}

			CLogicManager.Instance.RemoveListener(this);
		}

		public override void Update()
		{
			base.Update();

			CStringContact targetInput = GetInput("Target Name") as CStringContact;
			// The lookup repeats on every update, so a target that appears later is picked up; a
			// missing target only logs a warning.
			m_GameObject = GameObject.Find(targetInput.Value);

			if (m_GameObject != null)
			{
				if (CMiscUtils.IsAnyPopupLogicAbove(m_GameObject.transform))
				{
					if (!m_bListeningForEvents)
					{
						m_bListeningForEvents = true;
						CLogicManager.Instance.AddListener(this);
					}
				}
				else
				{
					TriggerShowCircle();
				}
			}
			else
			{
				CDralaviaDebug.LogWarning(string.Format("Tutorial Circle could not find game object with name '{0}'",targetInput.Value));
			}
		}

		public void TriggerShowCircle()
		{
			CLogicManager.Instance.RemoveListener(this);
			m_bListeningForEvents = false;

			CFloatContact timeInput = GetInput("Time") as CFloatContact;

			CFloatContact widthInput = GetInput("Width") as CFloatContact;

			CVector3Contact offsetInput = GetInput("Offset") as CVector3Contact;

			Rect rect = ((RectTransform)m_GameObject.transform).rect;

			CTutorialCircleBehaviour.Instance.Provider = this;

			// The radius is the scaled diagonal of the target's rect, sqrt(h² + w²)·scale, so a 60
			// × 80 rect at scale 1 gives 100. The cast requires the target to have a
			// RectTransform.
			CTutorialCircleBehaviour.Instance.AnimateTutorialCircle(new Vector2(m_GameObject.transform.position.x + offsetInput.Value.x, m_GameObject.transform.position.y + offsetInput.Value.y),
              Mathf.Sqrt(rect.height * CTutorialCircleBehaviour.Instance.ScaleFactor  * rect.height * CTutorialCircleBehaviour.Instance.ScaleFactor + rect.width * CTutorialCircleBehaviour.Instance.ScaleFactor * rect.width * CTutorialCircleBehaviour.Instance.ScaleFactor)
              , widthInput.Value,timeInput.Value);
		}

		public void OnLogicAction(CLogic _Logic, CLogicManager.EAction _Action)
		{
			if (_Action == CLogicManager.EAction.eReleasing)
			{
				// Uses the target found by the last update; a missing target is skipped until a
				// later release.
				if (m_GameObject != null && !CMiscUtils.IsAnyPopupLogicAbove(m_GameObject.transform))
				{
					TriggerShowCircle();
				}
			} 
		}
	}
}

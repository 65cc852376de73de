// Stand-in for UnityEngine.UI.Selectable, Button, Toggle and ToggleGroup: widgets that hold their state and raise their events when clicked (StandIn.Click) or set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[Serializable]
	public partial struct Navigation
	{
		[Flags]
		public enum Mode
		{
			None = 0,
			Horizontal = 1,
			Vertical = 2,
			Automatic = 3,
			Explicit = 4
		}

		public Mode mode { get; set; }

		public static Navigation defaultNavigation
		{
			get { return new Navigation { mode = Mode.Automatic }; }
		}
	}

	[Serializable]
	public partial struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				return new ColorBlock
				{
					normalColor = new Color32(255, 255, 255, 255),
					highlightedColor = new Color32(245, 245, 245, 255),
					pressedColor = new Color32(200, 200, 200, 255),
					disabledColor = new Color32(200, 200, 200, 128),
					colorMultiplier = 1f,
					fadeDuration = 0.1f
				};
			}
		}
	}

	[Serializable]
	public partial class AnimationTriggers
	{
	}

	public partial class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
	{
		public enum Transition
		{
			None = 0,
			ColorTint = 1,
			SpriteSwap = 2,
			Animation = 3
		}

		protected enum SelectionState
		{
			Normal = 0,
			Highlighted = 1,
			Pressed = 2,
			Disabled = 3
		}

		static readonly List<Selectable> s_List = new List<Selectable>();

		[SerializeField] bool m_Interactable = true;
		[SerializeField] Graphic m_TargetGraphic;
		[SerializeField] ColorBlock m_Colors = ColorBlock.defaultColorBlock;
		[SerializeField] Navigation m_Navigation = Navigation.defaultNavigation;
		[SerializeField] AnimationTriggers m_AnimationTriggers = new AnimationTriggers();

		bool m_IsPointerInside;
		bool m_IsPointerDown;
		bool m_HasSelection;

		protected Selectable()
		{
		}

		public bool interactable
		{
			get { return m_Interactable; }
			set { m_Interactable = value; }
		}

		public Graphic targetGraphic
		{
			get { return m_TargetGraphic; }
			set { m_TargetGraphic = value; }
		}

		public ColorBlock colors
		{
			get { return m_Colors; }
			set { m_Colors = value; }
		}

		public Navigation navigation
		{
			get { return m_Navigation; }
			set { m_Navigation = value; }
		}

		protected SelectionState currentSelectionState
		{
			get
			{
				if (!IsInteractable())
					return SelectionState.Disabled;
				if (m_IsPointerDown)
					return SelectionState.Pressed;
				if (m_HasSelection || m_IsPointerInside)
					return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		// Interactable when its own flag is set and no CanvasGroup above it blocks interaction.
		public virtual bool IsInteractable()
		{
			if (!m_Interactable)
				return false;
			for (Transform t = transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled)
						continue;
					if (!g.interactable)
						return false;
					if (g.ignoreParentGroups)
						return true;
				}
			}
			return true;
		}

		protected override void Awake()
		{
			if (m_TargetGraphic == null)
				m_TargetGraphic = GetComponent<Graphic>();
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			s_List.Add(this);
		}

		protected override void OnDisable()
		{
			s_List.Remove(this);
			m_IsPointerDown = false;
			m_IsPointerInside = false;
			m_HasSelection = false;
			base.OnDisable();
		}

		/// <summary>
		/// This is empty here, so no colour tint, sprite swap or animation is applied. Unity's
		/// Selectable applies its transition for the given state.
		/// </summary>
		protected virtual void DoStateTransition(SelectionState state, bool instant)
		{
		}

		public virtual void Select()
		{
			if (EventSystem.current == null || EventSystem.current.alreadySelecting)
				return;
			EventSystem.current.SetSelectedGameObject(gameObject);
		}

		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			if (IsInteractable() && navigation.mode != Navigation.Mode.None && EventSystem.current != null)
				EventSystem.current.SetSelectedGameObject(gameObject, eventData);
			m_IsPointerDown = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerUp(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			m_IsPointerDown = false;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerEnter(PointerEventData eventData)
		{
			m_IsPointerInside = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnPointerExit(PointerEventData eventData)
		{
			m_IsPointerInside = false;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnSelect(BaseEventData eventData)
		{
			m_HasSelection = true;
			DoStateTransition(currentSelectionState, false);
		}

		public virtual void OnDeselect(BaseEventData eventData)
		{
			m_HasSelection = false;
			DoStateTransition(currentSelectionState, false);
		}

		internal override void AfterClone(Component original)
		{
			m_AnimationTriggers = new AnimationTriggers();
			m_IsPointerDown = false;
			m_IsPointerInside = false;
			m_HasSelection = false;
		}
	}

	public partial class Button : Selectable, IPointerClickHandler
	{
		[Serializable]
		public partial class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		protected Button()
		{
		}

		public ButtonClickedEvent onClick
		{
			get { return m_OnClick; }
			set { m_OnClick = value; }
		}

		void Press()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_OnClick.Invoke();
		}

		/// <summary>
		/// Only left clicks press the button here. Unity's Button and Toggle also implement
		/// ISubmitHandler, so a submit event from keyboard or gamepad presses them too.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			Press();
		}
	}

	public partial class Toggle : Selectable, IPointerClickHandler, ICanvasElement
	{
		public enum ToggleTransition
		{
			None = 0,
			Fade = 1
		}

		[Serializable]
		public partial class ToggleEvent : UnityEvent<bool>
		{
		}

		public Graphic graphic;
		[SerializeField] ToggleGroup m_Group;
		public ToggleEvent onValueChanged = new ToggleEvent();
		[SerializeField] bool m_IsOn;

		protected Toggle()
		{
		}

		void SetToggleGroup(ToggleGroup newGroup, bool setMemberValue)
		{
			ToggleGroup old = m_Group;
			if (m_Group != null)
				m_Group.UnregisterToggle(this);
			if (setMemberValue)
				m_Group = newGroup;
			if (newGroup != null && IsActive())
				newGroup.RegisterToggle(this);
			if (newGroup != null && newGroup != old && isOn && IsActive())
				newGroup.NotifyToggleOn(this);
		}

		public bool isOn
		{
			get { return m_IsOn; }
			set { Set(value, true); }
		}

		internal void Set(bool value, bool sendCallback)
		{
			if (m_IsOn == value)
				return;
			m_IsOn = value;
			if (m_Group != null && IsActive())
			{
				if (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff))
				{
					m_IsOn = true;
					m_Group.NotifyToggleOn(this);
				}
			}
			PlayEffect();
			if (sendCallback)
				onValueChanged.Invoke(m_IsOn);
		}

		/// <summary>
		/// This sets the graphic's alpha at once. Unity's Toggle cross-fades it, and does so
		/// instantly only when toggleTransition is None.
		/// </summary>
		void PlayEffect()
		{
			if (graphic != null)
				graphic.canvasRenderer.SetAlpha(m_IsOn ? 1f : 0f);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			JoinGroupOfBlank();
			SetToggleGroup(m_Group, false);
			PlayEffect();
		}

		protected override void OnDisable()
		{
			SetToggleGroup(null, false);
			base.OnDisable();
		}

		void InternalToggle()
		{
			if (!IsActive() || !IsInteractable())
				return;
			isOn = !isOn;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			InternalToggle();
		}

		internal override void AfterClone(Component original)
		{
			base.AfterClone(original);
			onValueChanged = new ToggleEvent();
		}
	}

	public partial class ToggleGroup : UIBehaviour
	{
		[SerializeField] bool m_AllowSwitchOff;
		List<Toggle> m_Toggles = new List<Toggle>();

		protected ToggleGroup()
		{
		}

		public bool allowSwitchOff
		{
			get { return m_AllowSwitchOff; }
			set { m_AllowSwitchOff = value; }
		}

		void ValidateToggleIsInGroup(Toggle toggle)
		{
			if (toggle == null || !m_Toggles.Contains(toggle))
				throw new ArgumentException(string.Format("Toggle {0} is not part of ToggleGroup {1}", toggle, this));
		}

		public void NotifyToggleOn(Toggle toggle)
		{
			ValidateToggleIsInGroup(toggle);
			foreach (Toggle t in m_Toggles.ToArray())
			{
				if (t == toggle)
					continue;
				t.isOn = false;
			}
		}

		public void UnregisterToggle(Toggle toggle)
		{
			m_Toggles.Remove(toggle);
		}

		public void RegisterToggle(Toggle toggle)
		{
			if (!m_Toggles.Contains(toggle))
				m_Toggles.Add(toggle);
		}

		public bool AnyTogglesOn()
		{
			return m_Toggles.Find(x => x.isOn) != null;
		}

		public IEnumerable<Toggle> ActiveToggles()
		{
			return m_Toggles.Where(x => x.isOn);
		}

		internal override void AfterClone(Component original)
		{
			m_Toggles = new List<Toggle>();
		}
	}

	public interface ICanvasElement
	{
	}
}

// Stand-in for UnityEngine.UI.InputField: holds the text, validates typed characters and raises onValueChanged/onEndEdit (typing comes from StandIn.Type).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class InputField : Selectable, IPointerClickHandler, ISubmitHandler, ICanvasElement, IUpdateSelectedHandler
	{
		public enum ContentType
		{
			Standard = 0,
			Autocorrected = 1,
			IntegerNumber = 2,
			DecimalNumber = 3,
			Alphanumeric = 4,
			Name = 5,
			EmailAddress = 6,
			Password = 7,
			Pin = 8,
			Custom = 9
		}

		public enum InputType
		{
			Standard = 0,
			AutoCorrect = 1,
			Password = 2
		}

		public enum CharacterValidation
		{
			None = 0,
			Integer = 1,
			Decimal = 2,
			Alphanumeric = 3,
			Name = 4,
			EmailAddress = 5
		}

		public enum LineType
		{
			SingleLine = 0,
			MultiLineSubmit = 1,
			MultiLineNewline = 2
		}

		public delegate char OnValidateInput(string text, int charIndex, char addedChar);

		[Serializable]
		public partial class SubmitEvent : UnityEvent<string>
		{
		}

		[Serializable]
		public partial class OnChangeEvent : UnityEvent<string>
		{
		}

		[SerializeField] protected Text m_TextComponent;
		[SerializeField] protected Graphic m_Placeholder;
		[SerializeField] ContentType m_ContentType = ContentType.Standard;
		[SerializeField] InputType m_InputType = InputType.Standard;
		[SerializeField] char m_AsteriskChar = '*';
		[SerializeField] TouchScreenKeyboardType m_KeyboardType = TouchScreenKeyboardType.Default;
		[SerializeField] LineType m_LineType = LineType.SingleLine;
		[SerializeField] bool m_HideMobileInput;
		[SerializeField] CharacterValidation m_CharacterValidation = CharacterValidation.None;
		[SerializeField] int m_CharacterLimit;
		[SerializeField] SubmitEvent m_OnEndEdit = new SubmitEvent();
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		[SerializeField] OnValidateInput m_OnValidateInput;
		[SerializeField] Color m_SelectionColor = new Color(0.65882355f, 0.80784315f, 1f, 0.7529412f);
		[SerializeField] protected string m_Text = "";
		[SerializeField] bool m_ReadOnly;

		bool m_Focused;

		protected InputField()
		{
		}

		void UpdateLabel()
		{
			if (m_TextComponent != null)
				m_TextComponent.text = m_InputType == InputType.Password || m_ContentType == ContentType.Password || m_ContentType == ContentType.Pin ? new string(m_AsteriskChar, m_Text.Length) : m_Text;
			if (m_Placeholder != null)
				m_Placeholder.enabled = string.IsNullOrEmpty(m_Text);
		}

		protected override void OnEnable()
		{
			base.OnEnable();
			UpdateLabel();
		}

		public void ActivateInputField()
		{
			if (!IsActive() || !IsInteractable())
				return;
			m_Focused = true;
		}

		public void DeactivateInputField()
		{
			if (!m_Focused)
				return;
			m_Focused = false;
			m_OnEndEdit.Invoke(m_Text);
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			ActivateInputField();
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		internal override void AfterClone(Component original)
		{
			base.AfterClone(original);
			m_OnEndEdit = new SubmitEvent();
			m_OnValueChanged = new OnChangeEvent();
			m_Focused = false;
		}
	}
}

namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7,
		NintendoNetworkAccount = 8,
		Social = 9,
		Search = 10
	}

	// No on-screen keyboard on the desktop player: Open gives a keyboard object that holds text, nothing is shown.
	public partial class TouchScreenKeyboard
	{
		public enum Status
		{
			Visible = 0,
			Done = 1,
			Canceled = 2,
			LostFocus = 3
		}
		public static bool visible { get { return false; } }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; internal set; }

		TouchScreenKeyboard(string text)
		{
			this.text = text;
			active = true;
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return new TouchScreenKeyboard(text);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			return new TouchScreenKeyboard(text);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return new TouchScreenKeyboard(text);
		}
	}
}

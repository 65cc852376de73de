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

		public Text textComponent { get { return m_TextComponent; } set { m_TextComponent = value; } }
		public Graphic placeholder { get { return m_Placeholder; } set { m_Placeholder = value; } }
		public ContentType contentType { get { return m_ContentType; } set { m_ContentType = value; } }
		public InputType inputType { get { return m_InputType; } set { m_InputType = value; } }
		public char asteriskChar { get { return m_AsteriskChar; } set { m_AsteriskChar = value; } }
		public TouchScreenKeyboardType keyboardType { get { return m_KeyboardType; } set { m_KeyboardType = value; } }
		public LineType lineType { get { return m_LineType; } set { m_LineType = value; } }
		public bool multiLine { get { return m_LineType != LineType.SingleLine; } }
		public bool shouldHideMobileInput { get { return m_HideMobileInput; } set { m_HideMobileInput = value; } }
		public CharacterValidation characterValidation { get { return m_CharacterValidation; } set { m_CharacterValidation = value; } }
		public int characterLimit { get { return m_CharacterLimit; } set { m_CharacterLimit = Math.Max(0, value); } }
		public SubmitEvent onEndEdit { get { return m_OnEndEdit; } set { m_OnEndEdit = value; } }
		public OnChangeEvent onValueChanged { get { return m_OnValueChanged; } set { m_OnValueChanged = value; } }
		[Obsolete("onValueChange has been renamed to onValueChanged")]
		public OnChangeEvent onValueChange { get { return onValueChanged; } set { onValueChanged = value; } }
		public OnValidateInput onValidateInput { get { return m_OnValidateInput; } set { m_OnValidateInput = value; } }
		public Color selectionColor { get { return m_SelectionColor; } set { m_SelectionColor = value; } }
		public bool readOnly { get { return m_ReadOnly; } set { m_ReadOnly = value; } }
		public bool isFocused { get { return m_Focused; } }
		public int caretPosition { get; set; }
		public int selectionAnchorPosition { get; set; }
		public int selectionFocusPosition { get; set; }
		public float caretBlinkRate { get; set; } = 0.85f;
		public int caretWidth { get; set; } = 1;
		public Color caretColor { get; set; } = new Color(50f / 255f, 50f / 255f, 50f / 255f, 1f);
		public bool customCaretColor { get; set; }
		public TouchScreenKeyboard touchScreenKeyboard { get { return null; } }

		public string text
		{
			get { return m_Text; }
			set
			{
				string v = value ?? "";
				if (m_CharacterLimit > 0 && v.Length > m_CharacterLimit)
					v = v.Substring(0, m_CharacterLimit);
				if (m_Text == v)
					return;
				m_Text = v;
				UpdateLabel();
				m_OnValueChanged.Invoke(m_Text);
			}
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

		public void MoveTextEnd(bool shift)
		{
			caretPosition = m_Text.Length;
		}

		public void MoveTextStart(bool shift)
		{
			caretPosition = 0;
		}

		public void ForceLabelUpdate()
		{
			UpdateLabel();
		}

		// Adds one typed character after validation (as the keyboard would).
		internal void Append(char c)
		{
			if (m_ReadOnly)
				return;
			if (m_CharacterLimit > 0 && m_Text.Length >= m_CharacterLimit)
				return;
			if (m_OnValidateInput != null)
				c = m_OnValidateInput(m_Text, m_Text.Length, c);
			else if (m_CharacterValidation != CharacterValidation.None || m_ContentType != ContentType.Standard)
				c = Validate(m_Text, m_Text.Length, c);
			if (c == '\0')
				return;
			if (!multiLine && (c == '\n' || c == '\r'))
				return;
			m_Text += c;
			caretPosition = m_Text.Length;
			UpdateLabel();
			m_OnValueChanged.Invoke(m_Text);
		}

		protected char Validate(string text, int pos, char ch)
		{
			CharacterValidation v = m_CharacterValidation;
			switch (m_ContentType)
			{
				case ContentType.IntegerNumber: v = CharacterValidation.Integer; break;
				case ContentType.DecimalNumber: v = CharacterValidation.Decimal; break;
				case ContentType.Alphanumeric: v = CharacterValidation.Alphanumeric; break;
				case ContentType.Name: v = CharacterValidation.Name; break;
				case ContentType.EmailAddress: v = CharacterValidation.EmailAddress; break;
				case ContentType.Pin: v = CharacterValidation.Integer; break;
			}
			switch (v)
			{
				case CharacterValidation.Integer:
					if (ch >= '0' && ch <= '9')
						return ch;
					if (ch == '-' && pos == 0 && m_ContentType != ContentType.Pin)
						return ch;
					return '\0';
				case CharacterValidation.Decimal:
					if (ch >= '0' && ch <= '9')
						return ch;
					if (ch == '-' && pos == 0)
						return ch;
					if (ch == '.' && text.IndexOf('.') < 0)
						return ch;
					return '\0';
				case CharacterValidation.Alphanumeric:
					return char.IsLetterOrDigit(ch) && ch < 128 ? ch : '\0';
				case CharacterValidation.Name:
					if (char.IsLetter(ch))
						return pos == 0 || text[pos - 1] == ' ' ? char.ToUpper(ch) : char.ToLower(ch);
					if (ch == ' ' && pos > 0 && text[pos - 1] != ' ')
						return ch;
					if (ch == '\'' && pos > 0 && text.IndexOf('\'') < 0)
						return ch;
					return '\0';
				case CharacterValidation.EmailAddress:
					if (char.IsLetterOrDigit(ch) && ch < 128)
						return ch;
					if (ch == '@' && text.IndexOf('@') < 0)
						return ch;
					if ("!#$%&'*+-/=?^_`{|}~.".IndexOf(ch) >= 0)
						return ch;
					return '\0';
			}
			return ch;
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left)
				return;
			ActivateInputField();
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (!IsActive() || !IsInteractable())
				return;
			if (!m_Focused)
				ActivateInputField();
			else
				DeactivateInputField();
		}

		public virtual void OnUpdateSelected(BaseEventData eventData)
		{
		}

		public override void OnDeselect(BaseEventData eventData)
		{
			DeactivateInputField();
			base.OnDeselect(eventData);
		}

		public virtual void Rebuild(CanvasUpdate update)
		{
		}

		public virtual void LayoutComplete()
		{
		}

		public virtual void GraphicUpdateComplete()
		{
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

		public static bool isSupported { get { return false; } }
		public static bool hideInput { get; set; }
		public static bool visible { get { return false; } }
		public static Rect area { get { return new Rect(0f, 0f, 0f, 0f); } }

		public string text { get; set; }
		public bool active { get; set; }
		public bool done { get; internal set; }
		public bool wasCanceled { get; internal set; }
		public Status status { get { return done ? Status.Done : wasCanceled ? Status.Canceled : Status.Visible; } }

		TouchScreenKeyboard(string text)
		{
			this.text = text;
			active = true;
		}

		public static TouchScreenKeyboard Open(string text)
		{
			return new TouchScreenKeyboard(text);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return new TouchScreenKeyboard(text);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
		{
			return new TouchScreenKeyboard(text);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
		{
			return new TouchScreenKeyboard(text);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			return new TouchScreenKeyboard(text);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			return new TouchScreenKeyboard(text);
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return new TouchScreenKeyboard(text);
		}
	}
}

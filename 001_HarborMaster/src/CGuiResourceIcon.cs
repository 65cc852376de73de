	/*
	 * Shows one resource as a sprite with a text label, writing straight into the Image and Text
	 * assigned in the Inspector. Init only asserts that both are set, and the setters do no null
	 * checks, so Init should run first to catch a missing reference.
	 */
	using UnityEngine;
	using UnityEngine.UI;

	public class CGuiResourceIcon : MonoBehaviour 
	{
		// ---------------------------------------------------------------------------
		public Text 	ResourceTextBox; 
		public Image 	ResourceImage;
		public Button	RCButton;

		//----------------------------------------------------------------------------
		public void Init()
		{
			CDralaviaDebug.Assert(ResourceImage != null, "CGuiResourceIcon must have a ResourceImage set!");
			CDralaviaDebug.Assert(ResourceTextBox != null, "CGuiResourceIcon must have a ResourceTextBox set!");
		}

		// ---------------------------------------------------------------------------
		public void SetVisible(bool _bVisible)
		{
			// Deactivating the whole GameObject hides every child with it, including the button,
			// instead of just the image and text.
			gameObject.SetActive(_bVisible);
		}

		// ---------------------------------------------------------------------------
		public void SetText(string text)
		{
			ResourceTextBox.text = text;
		}

		// ---------------------------------------------------------------------------
		public void SetTextColor(Color textColor)
		{
			// Colour applies to the whole label, not to parts of the text.
			ResourceTextBox.color = textColor;
		}

		// ---------------------------------------------------------------------------
		public void SetImage(Sprite _sprite)
		{
			ResourceImage.sprite = _sprite;
		}
		
		//----------------------------------------------------------------------------
	}

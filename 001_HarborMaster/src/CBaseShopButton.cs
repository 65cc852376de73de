/*
 * Switches a shop button between available and unavailable, both for input and in appearance, and
 * toggles its shine effect. The appearance change targets a child named GuiImageSliced_BG:
 * available restores the available shader and full saturation, and unavailable only lowers the
 * saturation. The static shaders and texture are looked up on first access and then cached for all
 * buttons.
 */
using HarborMaster.Gui;
using System.Reflection;
using UnityEngine;

[Obfuscation(Exclude = true)]
public class CBaseShopButton : MonoBehaviour
{
	[HideInInspector]
	public CGuiElement rootElement;

	[HideInInspector]
	public CGuiButton button;

	[HideInInspector]
	public CGuiButton buttonInfo;

	private static Shader m_GuiElementUnavailableShader;

	private static Shader m_GuiElementAvailableShader;

	private static Texture m_GuiElementUnavailableTexture;

	public void SetAvailable(bool _available)
	{
		this.ChangeMaterialShaderToAvailable(_available);
		this.button.Enabled = _available;
		// The info button is enabled whether or not the item is available.
		if (this.buttonInfo != null)
		{
			this.buttonInfo.Enabled = true;
		}
	}

	public void ChangeMaterialShaderToAvailable(bool _bAvailable)
	{
		GameObject backgroundObj = CUnityUtils.FindGameObject(base.gameObject, "GuiImageSliced_BG");
		if (backgroundObj != null)
		{
			CGuiImageSliced imageSliced = backgroundObj.GetComponent<CGuiImageSliced>();
			if (imageSliced != null)
			{
				if (_bAvailable)
				{
					// Reading material gives this renderer its own material instance, so other
					// buttons keep their shader.
					imageSliced.gameObject.GetComponent<Renderer>().material.shader = CBaseShopButton.GuiElementAvailableShader;
					CGuiHelper.SetSaturation(imageSliced.gameObject, 1f);
				}
				else
				{
					// Saturation 0.25 greys out the background; the shader is left as it was.
					CGuiHelper.SetSaturation(imageSliced.gameObject, 0.25f);
				}
				return;
			}
		}
		// This is reached when either the background object or its CGuiImageSliced component is
		// missing.
		CDralaviaDebug.LogError("Error changing shader!");
	}

	public void SetShineVisible(bool _Visible)
	{
		CGuiElement shine = CUnityUtils.FindScript<CGuiElement>(this.rootElement.gameObject, "Shine");
		// Both rendering and the enabled state follow the flag; nothing happens if there is no
		// Shine child.
		if (shine)
		{
			shine.RenderActive = _Visible;
			shine.Enabled = _Visible;
		}
	}

	public static Shader GuiElementUnavailableShader
	{
		get
		{
			if (CBaseShopButton.m_GuiElementUnavailableShader == null)
			{
				CBaseShopButton.m_GuiElementUnavailableShader = Shader.Find("dralavia/GuiUnavailable");
			}
			return CBaseShopButton.m_GuiElementUnavailableShader;
		}
	}

	public static Shader GuiElementAvailableShader
	{
		get
		{
			if (CBaseShopButton.m_GuiElementAvailableShader == null)
			{
				CBaseShopButton.m_GuiElementAvailableShader = Shader.Find("dralavia/ScissoredBlendVertexColor");
			}
			return CBaseShopButton.m_GuiElementAvailableShader;
		}
	}

	public static Texture GuiElementUnavailableTexture
	{
		get
		{
			if (CBaseShopButton.m_GuiElementUnavailableTexture == null)
			{
				CBaseShopButton.m_GuiElementUnavailableTexture = (Resources.Load("Gui/Textures/background_gradient") as Texture2D);
			}
			return CBaseShopButton.m_GuiElementUnavailableTexture;
		}
	}
}

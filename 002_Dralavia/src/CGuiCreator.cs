/*
 * Builds GUI objects in code. Each Create method makes a new named GameObject, parents it under
 * the given object when one is passed, zeroes its local position and adds one GUI component. Some
 * of these methods return the object and others do not. CreateGuiScreen also sets up an
 * orthographic camera, a GuiNull anchor element and a pixel-perfect helper. CreateTextComponent
 * adds its component only when it is missing.
 */
using UnityEngine;


public class CGuiCreator
{
	/// <summary>
	/// parent must not be null. An existing CGuiTextComponent is left as it is, so repeated calls
	/// add no duplicates.
	/// </summary>
	public static void CreateTextComponent(GameObject parent)
	{
		CGuiTextComponent tc = parent.GetComponent<CGuiTextComponent>();

		if (tc == null)
		{
			parent.AddComponent<CGuiTextComponent>();
		}
	}

	public static GameObject CreateGuiScreen(GameObject parent)
	{
		GameObject go = new GameObject("GuiScreen");

		// With no parent the screen stays at the scene root, and unlike the other builders its
		// position is not zeroed.
		if (parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}

		go.AddComponent<Camera>();

		Camera c = go.GetComponent<Camera>();

		c.orthographic = true;
		// Orthographic size is half the view height, so 384 gives a view 768 units tall, matching
		// the 768 heights set on the helper below.
		c.orthographicSize = 384;
		// Depth 20 draws this camera after cameras with lower depth, so the GUI appears over them.
		c.depth = 20;

		GameObject nullGo = new GameObject("GuiNull");
		nullGo.transform.parent = go.transform;
		// Places the anchor 10 units along the camera's forward axis, so it lies in front of the
		// camera.
		nullGo.transform.localPosition = new Vector3(0.0f, 0.0f, 10.0f);

		CGuiElement guiElem = nullGo.AddComponent<CGuiElement>();

		guiElem.Size = new Vector3(0.0f, 0.0f, 0.0f);

		go.AddComponent<CGuiScreen>();

		tk2dPixelPerfectHelper pixelPerfectHelper = go.AddComponent<tk2dPixelPerfectHelper>();

		pixelPerfectHelper.collectionOrthoSize = 1.0f;
		pixelPerfectHelper.collectionTargetHeight = 768;
		pixelPerfectHelper.targetResolutionHeight = 768;

		return go;
	}

	public static void ZeroRelativePosition(GameObject go)
	{
		if(go.transform)
		{
			// With no parent, localPosition is the world position, so the object lands at the
			// world origin.
			go.transform.localPosition = new Vector3(0,0,0);
		}
	}

	public static void CreateGuiElement(GameObject parent)
	{
		GameObject go = new GameObject("GuiElement");

		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}

		ZeroRelativePosition(go);

		go.AddComponent<CGuiElement>();
	}

	public static void CreateGuiList(GameObject parent)
	{
		GameObject go = new GameObject("GuiElement");
		
		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}

		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiList>();
	}

	public static GameObject CreateGuiImage(GameObject parent)
	{
		GameObject go = new GameObject("GuiImage");

		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}

		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiImage>();

		return go;
	}

	public static GameObject CreateGuiScreenDarkener(GameObject parent)
	{
		GameObject go = new GameObject("GuiScreenDarkener");
		
		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}

		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiScreenDarkener>();
		
		return go;
	}

	public static void CreateGuiButton(GameObject parent)
	{
		GameObject go = new GameObject("GuiButton");
		
		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}
		
		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiButton>();
	}

	public static void CreateGuiProductButton(GameObject parent)
	{
		GameObject go = new GameObject("GuiProductButton");
		
		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}
		
		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiProductButton>();
	}

	public static void CreateGuiBackButton(GameObject parent)
	{
		GameObject go = new GameObject("GuiBackButton");
		
		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}
		
		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiBackButton>();
	}

	/// <summary>
	/// parent defaults to null, so the text box can be made at the scene root.
	/// </summary>
	public static GameObject CreateGuiTextBox(GameObject parent = null)
	{
		GameObject go = new GameObject("GuiTextBox");
		
		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}
		
		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiTextBox>();

		return go;
	}

	public static GameObject CreateGuiButtonGroup(GameObject parent)
	{
		GameObject go = new GameObject("GuiButtonGroup");
		
		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}
		
		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiButtonGroup>();

		return go;
	}

	public static GameObject CreateGuiImageSliced(GameObject parent)
	{
		GameObject go = new GameObject("GuiImageSliced");
		
		if(parent != null && go != null)
		{
			go.transform.parent = parent.transform;
		}
		
		ZeroRelativePosition(go);
		
		go.AddComponent<CGuiImageSliced>();
		
		return go;
	}
}

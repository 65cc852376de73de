/*
 * Marks a chosen Graphic dirty every frame in the parts selected by the ToSetDirty flags, so Unity
 * UI rebuilds those parts each frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CCMonoBehaviour
{
	public class CSetUIElementDirty : MonoBehaviour
	{
		public Graphic GraphicToSetDirty;
		[EnumFlags]
		public DirtyFlags ToSetDirty;

		private void Update()
		{
			if (GraphicToSetDirty != null)
			{
				// All three flags together use a single SetAllDirty call; any other mix calls the
				// matching setters one by one, and no flags does nothing.
				if ((ToSetDirty & (DirtyFlags.Layout | DirtyFlags.Material | DirtyFlags.Vertices)) == (DirtyFlags.Layout | DirtyFlags.Material | DirtyFlags.Vertices))
				{
					GraphicToSetDirty.SetAllDirty();
				}
				else
				{
					if ((ToSetDirty & DirtyFlags.Layout) != 0)
						GraphicToSetDirty.SetLayoutDirty();
					if ((ToSetDirty & DirtyFlags.Material) != 0)
						GraphicToSetDirty.SetMaterialDirty();
					if ((ToSetDirty & DirtyFlags.Vertices) != 0)
						GraphicToSetDirty.SetVerticesDirty();
				}
				
			}
		}
	}
}

using UnityEngine;
using System.Reflection;
using HarborMaster;

/// <summary>
/// Provides UV animation for an arrow (i.e. scrolling texture in the Y axis) to reveal direction.
/// </summary>
[Obfuscation(Exclude = true)]
public class CRArrowUVAnimation : MonoBehaviour
{
	/// <summary>
	/// Scrolls the main texture diagonally by one unit per second; reading .material gives this
	/// renderer its own material instance.
	/// </summary>
	void Update()
	{
		Material tex = GetComponent<Renderer>().material;
		Vector2 offset = tex.mainTextureOffset;
		offset -= Vector2.one * Time.deltaTime;
		tex.mainTextureOffset = offset;
	}
}

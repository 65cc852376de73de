// Stand-in for tk2d's tk2dFontData: a bitmap font (art data, held as given).
using UnityEngine;

public class tk2dFontData : MonoBehaviour
{
	public Material material;
}

// Stand-in for tk2d's tk2dPixelPerfectHelper: the sizes a camera is set up with for pixel-perfect sprites.
using UnityEngine;

public class tk2dPixelPerfectHelper : MonoBehaviour
{
	public float collectionOrthoSize = 1.0f;
	public float collectionTargetHeight = 640.0f;
	public float targetResolutionHeight = 640.0f;
}

/*
 * Defines snap axis options and horizontal alignment options, left, center or right.
 */
using UnityEngine;

using Dralavia;

namespace CCMonoBehaviour
{
	public enum SnapDirection
	{
		Horizontal,
		Vertical
	}
	
	public enum Alignment
	{
		Left,
		Center,
		Right
	}
}

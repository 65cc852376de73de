/*
 * An empty MonoBehaviour with no fields or methods, usable only as a marker component on a
 * GameObject.
 */
using UnityEngine;

public class CInTutorialAllowedButton : MonoBehaviour 
{
}

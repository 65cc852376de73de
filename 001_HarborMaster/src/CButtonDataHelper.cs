/*
 * Stores one arbitrary object on a GameObject as a public field.
 */
using UnityEngine;

public class CButtonDataHelper : MonoBehaviour 
{
	public object Data;
}

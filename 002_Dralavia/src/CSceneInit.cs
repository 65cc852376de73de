/*
 * A Unity component whose Awake callback is empty, so it does nothing.
 */
using UnityEngine;

[System.Reflection.Obfuscation(Exclude = true)]
public class CSceneInit : MonoBehaviour
{
    void Awake()
    {
    }
}

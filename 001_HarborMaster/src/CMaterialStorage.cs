/*
 * Plain holder grouping a GameObject with a Material and a Renderer.
 */
using UnityEngine;

public class CMaterialStorage
{
    public GameObject obj;
    public Material mat;

    public Renderer renderer;
}

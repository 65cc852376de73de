/*
 * Unmoveable building subclass that adds nothing of its own.
 */
using UnityEngine;


public class CEntityVirtual : CEntityUnmoveable
{
}

/*
 * Bit values marking what needs rebuilding: vertices, material or layout; distinct bits, so they
 * combine with OR.
 */
using UnityEngine;

namespace CCMonoBehaviour
{
    public enum DirtyFlags
    {
        Vertices = 0x04,
        Material = 0x02,
        Layout = 0x01
    }
}

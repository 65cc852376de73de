/*
 * Empty Unity PropertyAttribute serving only as a marker on serialized fields.
 */
using UnityEngine;
namespace HorseFarm
{
    public class EnumFlagsAttribute : PropertyAttribute
    {
        public EnumFlagsAttribute() { }
    }
}

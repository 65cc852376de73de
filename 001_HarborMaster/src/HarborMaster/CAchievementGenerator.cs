/*
 * MonoBehaviour with no fields or methods, so attaching it adds no behaviour.
 */
using System;
using HarborMaster;
using Dralavia.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace HarborMaster
{
	public class CAchievementGenerator : MonoBehaviour
    {
    } // class CAchievementGenerator
} // namespace HarborMaster

/*
 * Internal contract that returns a quest's parameters as a list of strings.
 */
using System.Collections.Generic;

using Dralavia.Utils;

using UnityEngine;

using HarborMaster.Generals;

using Ms = SimpleJSON;

using RailWorld.VSL;
using RailWorld.VSL.Serialization;


internal interface ILogicQuestParameters
{
    List<string> GetQuestParameters();
}

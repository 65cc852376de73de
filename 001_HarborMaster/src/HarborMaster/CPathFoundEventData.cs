/*
 * Event payload for a found path: waypoint positions plus an abort flag.
 */
using System.Collections.Generic;
using UnityEngine;

namespace HarborMaster
{
public class CPathFoundEventData
{
    public bool abortPath;
    public List<Vector3> positions;
}
}

/*
 * Supplies a read-only world position for a tutorial circle.
 */
using UnityEngine;
using HarborMaster;
using RailWorld;

namespace RailWorld
{
	public interface ITutorialCircleValueProvider
	{
		Vector3 Position {
			get;
		}
	}
}

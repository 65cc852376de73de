/*
 * Hooks for a pooled object when it is taken, returned to the pool or destroyed.
 */
using UnityEngine;
using System;
using Object = System.Object;

interface IPooledItem
{
	void OnPoolGet(Object _Param);

	void OnPoolRepool();

	void OnPoolDestroy();
}

using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// CPaymentDummyManager Async Helper Class to create fake product request and purchase requests async.
/// Which means delayed for 2 seconds 
/// </summary>
public class CPaymentDummyManagerAsyncHelper : MonoBehaviour
{
    public delegate void AsyncCallback();

    /// <summary>
    /// create delayed call
    /// </summary>
    /// <param name="_callback"></param>
    public void CallDelayed(AsyncCallback _callback)
    {
        StartCoroutine(_CallDelayed(_callback));
    }

    /// <summary>
    /// call delayed for 2 sec
    /// </summary>
    /// <param name="_callback"></param>
    /// <returns></returns>
    IEnumerator _CallDelayed(AsyncCallback _callback)
    {
        // WaitForSeconds uses scaled time, so with Time.timeScale at 0 the callback never runs.
        // Destroying or deactivating the helper's GameObject stops the pending call.
        yield return new WaitForSeconds(2);
        _callback();
    }
}

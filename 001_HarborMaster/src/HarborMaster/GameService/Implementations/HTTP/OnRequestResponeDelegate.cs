/*
 * Callback type that receives a Unity WWW object as its response.
 */
using UnityEngine;

namespace HarborMaster.GameService.Implementations.HTTP
{
    public delegate void OnRequestResponeDelegate(WWW data);
}

/*
 * Contract for asynchronous requests: callers add or remove CAsyncResponse callbacks and can
 * destroy the request.
 */
using System;

namespace HarborMaster
{
    public interface IAsyncRequest
    {
        void AddCallback(Action<CAsyncResponse> _callback);
        void RemoveCallback(Action<CAsyncResponse> _callback);
        void Destroy();
    }
}

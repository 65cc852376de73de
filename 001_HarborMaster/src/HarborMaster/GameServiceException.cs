/*
 * Defines three InvalidOperationException subclasses, so callers can catch game service, data
 * consistency and game logic failures apart while still catching them all as
 * InvalidOperationException.
 */
using System;
using SimpleJSON;

namespace HarborMaster
{
    public class GameServiceException : InvalidOperationException
    {
        public GameServiceException()
        {
        }

        public GameServiceException(string message)
        : base(message)
        {
        }

        public GameServiceException(string message, Exception inner)
        : base(message, inner)
        {
        }
    }

    public class GameDataConsistencyException : InvalidOperationException
    {
        public GameDataConsistencyException()
        {
        }

        public GameDataConsistencyException(string message)
        : base(message)
        {
        }

        /// <summary>
        /// Appends the node's text after a "\nData: " line so the offending JSON shows in the
        /// message. data must be non-null, since ToString is called on it.
        /// </summary>
        public GameDataConsistencyException(string message, JSONNode data)
        : base(message + "\nData: " + data.ToString())
        {
        }
    }

    public class GameLogicException : InvalidOperationException
    {
        public GameLogicException()
        {
        }

        public GameLogicException(string message)
        : base(message)
        {
        }

        public GameLogicException(string message, Exception inner)
        : base(message, inner)
        {
        }
    }
}

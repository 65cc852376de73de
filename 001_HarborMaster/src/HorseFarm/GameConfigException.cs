/*
 * InvalidOperationException subtype with the standard constructors, thrown when building part
 * roots or part prefabs cannot be found.
 */
using System;

namespace HorseFarm
{
    public class GameConfigException : InvalidOperationException
    {
        public GameConfigException() { }

        public GameConfigException(string message) : base(message) { }
        public GameConfigException(string message, System.Exception inner) : base(message, inner) { }
    }
}

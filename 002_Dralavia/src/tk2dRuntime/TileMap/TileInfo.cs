/*
 * Serializable tile metadata holding a string, an integer and a flag integer, defaulting to an
 * empty string and zeros.
 */
using System;

namespace tk2dRuntime.TileMap
{
    [Serializable]
    public class TileInfo
    {
        public string stringVal = string.Empty;
        public int intVal = 0;
        public int flagVal = 0;
    }
}

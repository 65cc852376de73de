/*
 * Serializable holder for an array of SpriteChunk objects, which starts empty rather than null.
 */
using System;
namespace tk2dRuntime.TileMap
{
    [Serializable]
    public class SpriteChannel
    {
        public SpriteChunk[] chunks;
        public SpriteChannel() { chunks = new SpriteChunk[0]; }
    }
}

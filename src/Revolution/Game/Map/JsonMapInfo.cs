/*
 * Serializable shapes for a JSON map: layers, each with a width, a height and a flat data array,
 * and tilesets, each with firstgid and a source.
 */
using System;

namespace Revolution.Game.Map
{
    [Serializable]
    public class MapLayer
    {
        public int height;
        public int width;
        public int[] data;
    }

    [Serializable]
    public class Tilesets
    {
        public int firstgid;
        public string source;
    }

    [Serializable]
    public class JsonMapInfo
    {
        public MapLayer[] layers;
        public Tilesets[] tilesets;
    }
}

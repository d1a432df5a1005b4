using UnityEngine;

namespace Winter
{
    /// <summary>
    /// Where one sprite lies in a ground or road atlas, as UVs from 0 to 1 (y from the top).
    /// </summary>
    public class GroundAtlasInfo
    {
        public Vector2 atlasStart;
        public Vector2 atlasEnd;
    }
}

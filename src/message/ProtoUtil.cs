/*
 * Converts between float vectors and the compact integer forms sent on the wire: each component is
 * multiplied by 100, floored and cast to Int16, and unpacking divides by 100.
 */
using System;
using UnityEngine;
using COW;

namespace message
{
    static class ProtoUtil
    {
        //浮点压缩因子 - 网络传输时 为 缩小极小数值而牺牲 角色所在的地图大小
        private const float FLOAT_PACK_FACTOR = 100;

        /// <summary>
        /// Packs only x and z, so y is dropped. For example, 1.234 becomes 123 and unpacks to 1.23,
        /// while -0.005 floors to -1 and unpacks to -0.01. Int16 holds -32768 to 32767, so only
        /// components within about ±327.67 fit.
        /// </summary>
        public static PVector2Int PackVector2(Vector3 v)
        {
            return new PVector2Int()
            {
                X = (System.Int16)Mathf.Floor(v.x * FLOAT_PACK_FACTOR),
                Z = (System.Int16)Mathf.Floor(v.z * FLOAT_PACK_FACTOR),
            };
        }

        public static Vector3 UnPackVector2(PVector2Int v)
        {
            // y stays 0 because only two components are sent.
            Vector3 result = new Vector3();

            result.x = v.X / FLOAT_PACK_FACTOR;
            result.z = v.Z / FLOAT_PACK_FACTOR;

            return result;
        }

        /// <summary>
        /// Declared as an extension method, so it can be called as v.PackVector3(), unlike
        /// PackVector2.
        /// </summary>
        public static PVector3Int PackVector3(this Vector3 v)
        {
            return new PVector3Int()
            {
                X = (System.Int16)Mathf.Floor(v.x * FLOAT_PACK_FACTOR),
                Y = (System.Int16)Mathf.Floor(v.y * FLOAT_PACK_FACTOR),
                Z = (System.Int16)Mathf.Floor(v.z * FLOAT_PACK_FACTOR),
            };
        }

        public static Vector3 UnPackVector3(PVector3Int v)
        {
                Vector3 result = new Vector3();

                result.x = v.X / FLOAT_PACK_FACTOR;
                result.y = v.Y / FLOAT_PACK_FACTOR;
                result.z = v.Z / FLOAT_PACK_FACTOR;

                return result;
        }

        public static System.Int16 PackFloat(float v)
        {
            // Same scale and flooring as the vectors: 2.5 packs to 250.
            return (System.Int16)Mathf.Floor(v * FLOAT_PACK_FACTOR);
        }

        public static float UnPackFloat(System.Int16 v)
        {
                return v / FLOAT_PACK_FACTOR;
        }
    }
}

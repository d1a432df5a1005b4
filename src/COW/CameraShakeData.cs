/*
 * Holds one camera-shake table row: priority, strength, roughness, fade times and per-axis
 * position and rotation influence. ParseData fills each field by looking up its column name in the
 * header row, passing a default for when a value is absent. The numeric ID is returned both as the
 * ID and, as decimal text, as the primary key.
 */
using UnityEngine;
using SolneZa;

namespace COW
{
    /// <summary>
    /// 相机震动表
    /// </summary>
    class CameraShakeData : CSVBaseData
    {
        /// <summary>
        /// 震动类型的Id
        /// </summary>
        public uint ID;

        public string Name;

        /// <summary>
        /// 优先级 (接受新请求时，需要判断新请求的优先级是不是比当前播放的优先级高，只有高的时候才会中断当前正在震动的镜头
        /// 然后执行新请求)
        /// </summary>
        public int Priority;

        /// <summary>
        /// 强度
        /// </summary>
        public float Magnitude;

        /// <summary>
        /// 频率
        /// </summary>
        public float Roughness;

        public float FadeInTime;

        public float FadeOutTime;

        /// <summary>
        /// 在各个轴上的作用力的大小
        /// </summary>
        public Vector3 PositionInfluence;

        /// <summary>
        /// Rotation counterpart of PositionInfluence, one value per axis.
        /// </summary>
        public Vector3 RotationInfluence;

        public override uint GetID()
        {
            return ID;
        }

        public override string GetName()
        {
            return Name;
        }

        public override string GetPrimaryKey()
        {
            // The key is the ID's decimal text, e.g. 12 gives "12".
            return ID.ToString();
        }

        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            // id is read with a default argument of 1, while all other numbers here default to 0.
            ID = (uint)ReadInt("id", headers, values, 1);
            Name = ReadString("name", headers, values, "");
            Priority = ReadInt("priority", headers, values, 0);
            Magnitude = ReadFloat("magnitude", headers, values, 0);
            Roughness = ReadFloat("roughness", headers, values, 0);
            FadeInTime = ReadFloat("fadeintime", headers, values, 0);
            FadeOutTime = ReadFloat("fadeouttime", headers, values, 0);

            // PositionInfluence is a Vector3 field, not a property, so its x, y and z can be
            // assigned one by one.
            PositionInfluence.x = ReadFloat("posinfluencex", headers, values, 0);
            PositionInfluence.y = ReadFloat("posinfluencey", headers, values, 0);
            PositionInfluence.z = ReadFloat("posinfluencez", headers, values, 0);
            RotationInfluence.x = ReadFloat("rotinfluencex", headers, values, 0);
            RotationInfluence.y = ReadFloat("rotinfluencey", headers, values, 0);
            RotationInfluence.z = ReadFloat("rotinfluencez", headers, values, 0);
        }
    }
}

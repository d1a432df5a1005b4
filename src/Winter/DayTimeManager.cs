/*
 * Drives a day–night cycle by blending a directional light and the ambient sky color between
 * settings for each period, loaded from CSV. DayTimeParams is one table row per EDayPeriod,
 * fetched by id period+1. Awake turns the configured period durations into fractions of a day.
 * StartTicking stores the light and maps a UTC time onto a period and the time already spent in
 * it. Update advances that time each frame. When a period ends, Update blends over
 * PeriodChangeLengthInSec from the current period's settings to the next, then moves on, wrapping
 * after the last period back to Morning.
 */
using COW;
using SolneZa;
using TsiU;
using UnityEngine;
namespace Winter
{
    public class DayTimeParams : CSVBaseData
    {
        public uint ID;
        public EDayPeriod DayPeriod;
        public Vector3 SunLightDir;
        public Color SunLightColor_0;
        public Color SunLightColor_1;
        public Color AmbientColor_0;
        public Color AmbientColor_1;
        public float PeriodLength;

        public override uint GetID()
        {
            return ID;
        }
        public override string GetName()
        {
            return DayPeriod.ToString();
        }
        public override string GetPrimaryKey()
        {
            return GetName();
        }
        public override void ParseData(long index, int fieldCount, string[] headers, string[] values)
        {
            ID = (uint)ReadInt("id", headers, values, 1);
            var periodStr = ReadString("period", headers, values, null);
            // Enum.Parse throws on a missing or unknown name. A numeric string parses even when
            // undefined, and IsDefined turns that case into Invalid.
            var periodEnum = (EDayPeriod)System.Enum.Parse(typeof(EDayPeriod), periodStr);
            if (System.Enum.IsDefined(typeof(EDayPeriod), periodEnum))
            {
                DayPeriod = periodEnum;
            }
            else
            {
                DayPeriod = EDayPeriod.Invalid;
            }
            var arr_ = ReadFloatArray("sunlight_dir", headers, values);
            // Only three components are read; missing ones become 0 and extra ones are ignored.
            // The same pattern is used for the colors below, whose alpha stays at the struct
            // default of 0.
            for (int i_ = 0; i_ < 3; i_++)
            {
                if (i_ < arr_.Length)
                {
                    SunLightDir[i_] = arr_[i_];
                }
                else
                {
                    SunLightDir[i_] = 0f;
                }
            }

            arr_ = ReadFloatArray("sunlight_color0", headers, values);
            for (int i_ = 0; i_ < 3; i_++)
            {
                if (i_ < arr_.Length)
                {
                    SunLightColor_0[i_] = arr_[i_];
                }
                else
                {
                    SunLightColor_0[i_] = 0f;
                }
            }

            arr_ = ReadFloatArray("sunlight_color1", headers, values);
            for (int i_ = 0; i_ < 3; i_++)
            {
                if (i_ < arr_.Length)
                {
                    SunLightColor_1[i_] = arr_[i_];
                }
                else
                {
                    SunLightColor_1[i_] = 0f;
                }
            }

            // Ambient Colors
            arr_ = ReadFloatArray("ambient_color0", headers, values);
            for (int i_ = 0; i_ < 3; i_++)
            {
                if (i_ < arr_.Length)
                {
                    AmbientColor_0[i_] = arr_[i_];
                }
                else
                {
                    AmbientColor_0[i_] = 0f;
                }
            }
            arr_ = ReadFloatArray("ambient_color1", headers, values);
            for (int i_ = 0; i_ < 3; i_++)
            {
                if (i_ < arr_.Length)
                {
                    AmbientColor_1[i_] = arr_[i_];
                }
                else
                {
                    AmbientColor_1[i_] = 0f;
                }
            }

            PeriodLength = ReadFloat("duration", headers, values, 0f);
        }
    }

    /// <summary>
    /// Must run Awake before SyncTime or SyncToPeriod, since both read mPeriodLengths.
    /// </summary>
    public class DayTimeManager : MonoBehaviour
    {
        /// <summary>
        /// Length in seconds of the blend between two periods. It is also the exact value at which
        /// Update ends a blend.
        /// </summary>
        protected static float PeriodChangeLengthInSec = 2f;
        protected EDayPeriod mCurPeriod;
        protected int mLastSyncTimeInSec;
        protected float mTimePassedSinceLastPeriod;

        protected float mCurPeriodLength;
        protected Light mDirLight;

        protected float[] mPeriodLengths;


        protected bool mPeriodChanging;
        protected float mPeriodChangingTime;

        // Use this for initialization
        public void Awake()
        {
            // Durations only matter relative to each other. For example, 30, 30 and 60 become
            // 0.25, 0.25 and 0.5 of a day.
            mPeriodLengths = new float[(int)EDayPeriod.Max];
            float total = 0f;
            for (EDayPeriod p = EDayPeriod.Morning; p < EDayPeriod.Max; ++p)
            {
                mPeriodLengths[(int)p] = GetPeriodParams(p).PeriodLength;
                total += mPeriodLengths[(int)p];
            }
            for (EDayPeriod p = EDayPeriod.Morning; p < EDayPeriod.Max; ++p)
            {
                mPeriodLengths[(int)p] /= total;
            }
        }

        public void StartTicking(Light dirLight, int UTCTimeInMS)
        {
            mDirLight = dirLight;
            SyncTime(UTCTimeInMS);
            enabled = true;
        }

        public void StopTicking()
        {
            enabled = false;
        }

        public DayTimeParams GetPeriodParams(EDayPeriod period)
        {
            // Row ids must equal the enum value plus one, so period 0 is read from row 1.
            return ConfigDataManager.instance.GetDataItemById<DayTimeParams>((uint)(period + 1));
        }
        public void SyncTime(int UTCTimeInMS)
        {
            // Milliseconds are truncated to whole seconds before the day position is taken.
            mLastSyncTimeInSec = UTCTimeInMS / 1000;

            int timeInDay = mLastSyncTimeInSec % GameFacade.GetGameConfig().DayLengthInSec;

            float timeInDay_01 = timeInDay / (float)GameFacade.GetGameConfig().DayLengthInSec;
            float timeCounter = 0f;
            for (EDayPeriod p = EDayPeriod.Morning; p < EDayPeriod.Max; ++p)
            {
                timeCounter += mPeriodLengths[(int)p];
                // Finds the first period whose cumulative end reaches the day fraction. For
                // example, with Morning 0.25 and the next period 0.25, fraction 0.3 lands in the
                // second period, 0.05 into it, which is 60 s in a 1200 s day.
                if (timeCounter >= timeInDay_01)
                {
                    timeCounter -= mPeriodLengths[(int)p];
                    timeInDay_01 -= timeCounter;

                    mTimePassedSinceLastPeriod = timeInDay_01 * GameFacade.GetGameConfig().DayLengthInSec;

                    SyncToPeriod(p);
                    break;
                }
            }
        }

        public void SyncToPeriod(EDayPeriod p)
        {
            // Dawn_1 and Dusk_1 are never entered directly; syncing into them moves on to the
            // following period.
            if (p == EDayPeriod.Dawn_1 || p == EDayPeriod.Dusk_1)
            {
                p = p + 1;
            }
            // Sets the current period to the one before the target, with Dawn_2 treated as the
            // period before Morning. The light therefore starts by blending into the target.
            // mCurPeriodLength is the target's length.
            mCurPeriod = (p == EDayPeriod.Morning)? EDayPeriod.Dawn_2 : p - 1;
            mCurPeriodLength = mPeriodLengths[(int)p] * GameFacade.GetGameConfig().DayLengthInSec;

            mPeriodChanging = true;
            mPeriodChangingTime = 0f;
        }

        protected Vector3 LerpVector(Vector3 lhs, Vector3 rhs, float t)
        {
            Vector3 ret = Vector3.zero;
            for (int i_ = 0; i_ < 3; i_ ++)
            {
                ret[i_] = Mathf.Lerp(lhs[i_], rhs[i_], t);
            }
            return ret;
        }
        protected Color LerpColor(Color lhs, Color rhs, float t)
        {
            Color ret = Color.black;
            for (int i_ = 0; i_ < 3; i_++)
            {
                ret[i_] = Mathf.Lerp(lhs[i_], rhs[i_], t);
            }
            return ret;
        }

        void Update()
        {
            mTimePassedSinceLastPeriod += Time.deltaTime;
            // When a period's time runs out, the leftover time carries into the next one. If a
            // blend is still running, the period is advanced here as well, then a new blend
            // starts.
            if (mTimePassedSinceLastPeriod >= mCurPeriodLength)
            {
                mTimePassedSinceLastPeriod -= mCurPeriodLength;
                if (mPeriodChanging)
                {
                    mCurPeriod = mCurPeriod + 1;
                    if (mCurPeriod >= EDayPeriod.Max)
                    {
                        mCurPeriod = EDayPeriod.Morning;
                    }
                    mCurPeriodLength = mPeriodLengths[(int)mCurPeriod] * GameFacade.GetGameConfig().DayLengthInSec;
                }
                mPeriodChanging = true;
                mPeriodChangingTime = 0f;
            }
            if (mPeriodChanging)
            {
                mPeriodChangingTime = Mathf.Min(mPeriodChangingTime + Time.deltaTime, PeriodChangeLengthInSec);
                // Dawn_2 blends toward Morning. Every other period blends toward the next enum
                // value.
                EDayPeriod nextPeriod = (mCurPeriod == EDayPeriod.Dawn_2) ? EDayPeriod.Morning : (mCurPeriod+1);
                DayTimeParams curP = GetPeriodParams(mCurPeriod);
                DayTimeParams nextP = GetPeriodParams(nextPeriod);
                float t = mPeriodChangingTime / PeriodChangeLengthInSec;
                Vector3 dir = LerpVector(curP.SunLightDir, nextP.SunLightDir, t);
                Color lightColor = LerpColor(curP.SunLightColor_0, nextP.SunLightColor_0, t);
                Color ambientColor = LerpColor(curP.AmbientColor_0, nextP.AmbientColor_0, t);

                if (mDirLight != null)
                {
                    // Only the first light color and first ambient color of each row are blended.
                    // Alpha comes out as 1 because LerpColor starts from Color.black.
                    mDirLight.transform.forward = dir;
                    mDirLight.color = lightColor;
                    RenderSettings.ambientSkyColor = ambientColor;
                }

                // Exact equality works because Mathf.Min clamps the blend time to exactly
                // PeriodChangeLengthInSec.
                if (mPeriodChangingTime == PeriodChangeLengthInSec)
                {
                    mPeriodChanging = false;
                    // Once the blend finishes, the target becomes the current period and its
                    // length takes over.
                    mCurPeriod = mCurPeriod + 1;
                    if (mCurPeriod >= EDayPeriod.Max)
                    {
                        mCurPeriod = EDayPeriod.Morning;
                    }
                    mCurPeriodLength = mPeriodLengths[(int)mCurPeriod] * GameFacade.GetGameConfig().DayLengthInSec;
                }
            }
        }
    }
}

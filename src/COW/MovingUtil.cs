/*
 * Moves a single point by elapsed time along one of four paths: a straight line, a gravity arc
 * that may bounce, a timed chase of a player, or a homing flight toward the nearest enemy. An Init
 * method picks the mode, resets the time scale to 1 and fills the shared state: position,
 * velocity, distance left and speed. Update then scales deltaTime and dispatches to that mode's
 * step, returning true once the move has ended. AdvanceTime catches up a large time span for the
 * line and arc modes by moving part of it and then speeding up or shortening the rest.
 */
using UnityEngine;

using SolneZa;
using TsiU;

namespace COW
{
    public class MovingUtil
    {
        public EMovingType MovingType { get { return m_type; } }
        /// <summary>
        /// 需要乘以这个值才能获得原本的速度
        /// </summary>
        public float m_fVelocityScale = 1;

        /// <summary>
        /// Zero and negative scales are ignored, so the previous modifier stays in effect; every
        /// Init resets the modifier to 1.
        /// </summary>
        public void SetVelocityScaleModifier(float InScale)
        {
            if (InScale <= 0 || InScale < float.Epsilon)
            {
                return;
            }
            m_fVelocityScaleModifier = InScale;
        }

        public float GetVelocityScaleModifier()
        {
            return m_fVelocityScaleModifier;
        }

        public Vector3 StartPos { get { return m_startPos; } }
        public Vector3 EndPos { get { return m_endPos; } }
        public Vector3 Position { get { return m_position; } }
        public float Speed { get { return m_speed; } }                  //非线性移动时不包括Y轴的速度，且不随时间变化
        public Vector3 Velocity { get { return m_velocity; } }          //含X，Z轴的速度
        public float Time { get { return m_time; } }
        public float Distance2End { get { return m_distance2End; } }

        /// <summary>
        /// Velocity is the unit direction times speed. m_time is the total travel time, or -1 for a
        /// zero speed. A start equal to the end leaves zero velocity and zero distance, which ends
        /// the move on the first Update.
        /// </summary>
        public void InitStraightLine(Vector3 startPos, Vector3 endPos, float speed)
        {
            m_fVelocityScaleModifier = 1f;

            m_time = 0;
            m_type = EMovingType.StraightLine;
            m_startPos = m_position = startPos;
            m_endPos = endPos;
            m_speed = speed;
            Vector3 dir = endPos - startPos;
            m_distance2End = dir.magnitude;
            if (m_distance2End <= 0.00001f)
            {
                m_velocity = Vector3.zero;
                m_distance2End = 0;
                return;
            }
            m_velocity = dir / m_distance2End * speed;
            m_acceleration = Vector3.zero;
            // The finish tolerance is the distance covered in 0.033 seconds; at speed 10 it is
            // 0.33.
            m_minStep = speed * 0.033f;
            m_time = speed > Mathf.Epsilon ? m_distance2End / speed : -1;

            return;
        }

        /// <summary>
        /// 初始化抛物运动参数
        /// </summary>
        /// <param name="startPos">起点</param>
        /// <param name="endPos">终点</param>
        /// <param name="height">最大飞行高度（实际高度为startPos + height）</param>
        /// <param name="gravity"></param>
        public void InitParabola(Vector3 startPos, Vector3 endPos, float height, float gravity, bool bouncing = false, float yAttenuation = 0)
        {
            m_fVelocityScaleModifier = 1f;

            m_type = EMovingType.Parabola;
            m_bouncing = bouncing;
            m_bounced = false;
            m_ySpeedAttenuation = yAttenuation;
            m_gravity = gravity;
            if (height <= 0.00001f || gravity >= 0)
            {
                m_velocity = Vector3.zero;
                m_distance2End = 0;
                Debug.LogError("Height of moving parabola is 0 or gravity is wrong!!!");
                return;
            }
            // Total flight time up and back down to the start height is sqrt(8h / -g); with h = 2
            // and g = -10 it is about 1.265 s.
            m_time = Mathf.Sqrt(-2f * height * 4 / gravity);
            m_startPos = m_position = startPos;
            m_endPos = endPos;
            Vector3 dir = endPos - startPos;
            // Only the horizontal gap counts, so distance, speed and finish are measured in the XZ
            // plane.
            dir.y = 0;
            m_distance2End = dir.magnitude;
            if (m_distance2End <= 0.00001f)
            {
                m_velocity = Vector3.zero;
                m_distance2End = 0;
                m_time = 0;
                return;
            }

            dir = m_distance2End > 0 ? dir / m_distance2End : Vector3.zero;
            // This is the launch vertical speed that peaks at the given height; with the numbers
            // above it is about 6.32, and 6.32² / 20 ≈ 2.
            float y = -0.5f * m_time * gravity;
            if (m_bouncing)
            {
                // Each bounce multiplies vertical speed by yAttenuation and so shortens each later
                // arc by the same factor; the time covers the first arc plus two bounces, for
                // example 1.75 times longer when yAttenuation is 0.5.
                m_time = m_time * (1f + yAttenuation + yAttenuation * yAttenuation);
            }

            m_speed = m_distance2End / m_time;
            m_velocity = m_speed * dir;
            m_velocity.y = y;

            m_acceleration = new Vector3(0f, gravity, 0f);

            return;
        }

        internal void InitFollowPlayer(Vector3 startPos, Player p, float reachTime, bool keepMoveOnPlayerDeath)
        {
            m_fVelocityScaleModifier = 1f;

            m_type = EMovingType.FollowPlayer;
            m_startPos = m_position = startPos;
            m_TargetPlayer = p;
            m_timeToEnd = reachTime;
            m_MoveToPosOnPlayerDead = keepMoveOnPlayerDeath;
        }

        /// <summary>
        /// 更新移动，返回是否移动结束
        /// </summary>
        /// <returns></returns>
        public bool Update(float deltaTime)
        {
            // Scaling time rather than velocity makes every mode run faster or slower by the same
            // factor; a type with no matching case reports the move as finished.
            if (m_fVelocityScaleModifier != 1f)
            {
                deltaTime = deltaTime * m_fVelocityScaleModifier;
            }
            switch (m_type)
            {
                case EMovingType.StraightLine:
                    return UpdateStraightLine(deltaTime);
                case EMovingType.Parabola:
                    return UpdateParabola(deltaTime);
                case EMovingType.FollowPlayer:
                    return UpdateFollow(deltaTime);
                case EMovingType.TraceNeareastPlayer:
                    return UpdateTraceNeareastPlayer(deltaTime);
            }
            return true;
        }

        public static float AdvanceCacheDistUpRate = 0.9f;
        public static float AdvanceMaxSpeedUpRate = 2f;
        /// <summary>
        /// The static rates are shared by every instance: up to 90% of the remaining distance is
        /// used as the target reach for the sped-up part, and speed can at most double.
        /// </summary>
        public void AdvanceTime(float deltaTime, float advanceMaxSkipDist)
        {
            switch (m_type)
            {
                case EMovingType.StraightLine:
                    AdvanceStraightLine(deltaTime, advanceMaxSkipDist);
                    break;
                case EMovingType.Parabola:
                    AdvanceParabola(deltaTime, advanceMaxSkipDist);
                    break;
                case EMovingType.FollowPlayer:
                    AdvanceFollow(deltaTime, advanceMaxSkipDist);
                    break;
                case EMovingType.TraceNeareastPlayer:
                    AdvanceTraceNeareastPlayer(deltaTime, advanceMaxSkipDist);
                    break;
            }
        }

        private bool UpdateStraightLine(float deltaTime)
        {
            // Position advances only while more than half a step remains, and the move reports
            // done once within one step; the position is not snapped to m_endPos.
            if (m_distance2End > m_minStep / 2)
            {
                Vector3 dp = deltaTime * m_velocity;
                m_position = m_position + dp;
                m_distance2End -= m_speed * deltaTime;
            }
            return m_distance2End <= m_minStep;
        }
        /// <summary>
        /// Example: speed 10, 20 left, deltaTime 1, skip 5 gives a 0.5 s move to 15 left. The
        /// leftover 0.5 s gives dist 5.1 and destDist 13.5, so speed becomes min(20, 27) = 20 and
        /// m_time is 0.75.
        /// </summary>
        private void AdvanceStraightLine(float deltaTime, float advanceMaxSkipDist)
        {
            if (m_speed < 0.01f)
                return;
            //距离不够远的，不提速
            float dist = m_speed * deltaTime;
            // 少于advanceMaxSkipDist直接提速
            float updateTime;
            if (dist < advanceMaxSkipDist)
            {
                // Under the skip limit, at most half the remaining travel time is consumed, so a
                // catch-up never lands the point on the finish.
                updateTime = Mathf.Min(deltaTime, this.m_distance2End / this.m_speed * 0.5f);
            }
            else
            {
                updateTime = advanceMaxSkipDist / this.m_speed;
            }
            this.UpdateStraightLine(updateTime);
            deltaTime -= updateTime;
            //剩余时间超过一定长度，才处理提速
            if (deltaTime > 0.01f && m_distance2End > m_minStep / 2)
            {//当前距离*90%大于移动距离才提速
                dist = (deltaTime + 0.01f) * m_speed;
                float destDist = m_distance2End * AdvanceCacheDistUpRate;
                if (dist < destDist)
                {//0.99秒速新速度需要小于当前距离的90%
                    //1) dist大于advanceMaxSkipDist
                    //2) dist不够advanceMaxSkipDist,继续跳过
                }
                else if (dist < AdvanceCacheDistUpRate)
                {//0.99秒速新速度大于当前距离的90%， 且小于AdvanceCacheDist
                    destDist = AdvanceCacheDistUpRate;
                }
                else
                {//0.99秒速新速度大于阈值
                    destDist = -1f;
                }
                if (destDist > 0)
                {
                    updateTime = deltaTime;//跳过这么久
                    if (updateTime > 0.01f)
                    {
                        this.m_velocity /= this.m_speed;
                        this.m_speed = Mathf.Min(this.m_speed * AdvanceMaxSpeedUpRate, destDist / updateTime);
                        this.m_velocity *= this.m_speed;
                    }
                }
            }
            // m_time is refreshed as the time left at the possibly raised speed.
            m_time = m_speed > Mathf.Epsilon ? m_distance2End / m_speed : -1;
        }

        private bool UpdateParabola(float deltaTime)
        {
            if (m_distance2End > m_minStep / 2)
            {
                // Averaging old and new velocity integrates constant gravity exactly, so the arc
                // does not drift with frame rate.
                Vector3 oldSpeed = m_velocity;
                m_velocity = m_velocity + m_acceleration * deltaTime;
                Vector3 dp = deltaTime * (oldSpeed + m_velocity) * 0.5f;
                m_position = m_position + dp;
                // At or below the launch height, vertical speed is reflected and scaled by the
                // attenuation; horizontal progress is unaffected.
                if (m_bouncing && m_position.y <= m_startPos.y)
                {
                    m_position.y = m_startPos.y;
                    m_velocity.y = -m_velocity.y * m_ySpeedAttenuation;
                    if (!m_bounced)
                    {
                        m_bounced = true;
                    }
                }
                m_distance2End -= m_speed * deltaTime;
            }
            return m_distance2End <= m_minStep;
        }
        /// <summary>
        /// When the caught-up step exceeds the skip limit, the leftover time is removed from the
        /// remaining flight. Example: speed 5, distance 20, skip 2, deltaTime 1 gives updateTime
        /// 0.4, leftover 0.6 and remainTime 4. The flight becomes 3.4 s at a horizontal speed of
        /// about 5.88.
        /// </summary>
        private void AdvanceParabola(float deltaTime, float advanceMaxSkipDist)
        {
            if (m_speed < 0.01f)
                return;
            //距离不够远的，不提速
            float dist = m_speed * deltaTime;
            // 少于advanceMaxSkipDist 不处理时间时间

            float updateTime;
            if (dist < advanceMaxSkipDist)
            {
                updateTime = Mathf.Min(deltaTime, this.m_distance2End / this.m_speed * 0.5f);
            }
            else
            {
                updateTime = advanceMaxSkipDist / this.m_speed;
            }
            deltaTime -= updateTime;
            float remainTime = m_distance2End / this.m_speed;
            if (deltaTime > 0.01f && deltaTime + 0.01f < remainTime)
            {
                // The gravity and the current height are used to reset the vertical speed so the
                // arc still lands within the shortened time.
                float accelSpeed = m_acceleration.y;
                this.m_time = remainTime - deltaTime;
                this.m_velocity /= this.m_speed;
                this.m_speed = m_distance2End / this.m_time;
                this.m_velocity *= this.m_speed;
                // Solves y0 + vy·t + ½g·t² = start height for vy, so the point returns to launch
                // height exactly when the shortened time runs out.
                this.m_velocity.y = -(m_position.y - m_startPos.y) / this.m_time - 0.5f * accelSpeed * this.m_time;
            }
            // The step runs after the retiming, so even this first chunk uses the new velocity.
            UpdateParabola(updateTime);
        }

        #region Straight line use functions spec
        public bool SetSpeed(float speed)
        {
            // A zero current speed can't give a scale ratio, so the call is refused.
            if (m_type == EMovingType.StraightLine && m_speed > 0)
            {
                float scale = speed / m_speed;
                m_velocity *= scale;
                m_speed = speed;
                return true;
            }
            return false;
        }

        /// <summary>
        /// dir should have length 1; neither m_speed nor the distance is rescaled, so a longer
        /// vector would move faster than Speed reports.
        /// </summary>
        public bool SetDirection(Vector3 dir)
        {
            if (m_type == EMovingType.StraightLine)
            {
                m_velocity = dir * m_speed;
                m_endPos = m_position + dir * m_distance2End;
                return true;
            }
            return false;
        }
        public bool SetDistance(float distance)
        {
            if (m_type == EMovingType.StraightLine)
            {
                m_distance2End = distance;
                // The end point is rebuilt along the current heading; zero velocity normalizes to
                // zero, which puts the end on the current position.
                Vector3 dir = m_velocity.normalized;
                m_endPos = m_position + dir * m_distance2End;
                return true;
            }
            return false;
        }
        public bool AddDistance(float distance)
        {
            if (m_type == EMovingType.StraightLine)
            {
                m_distance2End += distance;
                Vector3 dir = m_velocity.normalized;
                m_endPos = m_position + dir * m_distance2End;
                return true;
            }
            return false;
        }
        #endregion

        public bool HasBounced()
        {
            return m_bounced;
        }

        /// <summary>
        /// Lerping by deltaTime / time-left lands on a still target exactly when time runs out.
        /// With 1 s left and 0.25 s steps, t is 0.25, then 1/3, then 0.5, then 1. A dead target
        /// either ends the move at once or keeps heading for its last recorded living position.
        /// </summary>
        bool UpdateFollow(float delatTime)
        {
            if(this.m_TargetPlayer == null)
            {
                // A missing target finishes the move immediately.
                return true;
            }
            if (this.m_timeToEnd > Mathf.Epsilon)
            {
                if(m_TargetPlayer.IsDead && !m_MoveToPosOnPlayerDead)
                {
                    m_timeToEnd = -1;
                }
                else
                {
                    Vector3 destPos = m_TargetPlayer.IsDead ? m_TargetPos : m_TargetPlayer.Position;

                    if(!m_TargetPlayer.IsDead)
                    {
                        m_TargetPos = m_TargetPlayer.Position;
                    }

                    if (delatTime > m_timeToEnd)
                    {
                        m_position = destPos;
                    }
                    else
                    {
                        float t = delatTime / m_timeToEnd;
                        m_position = Vector3.Lerp(m_position, destPos, t);
                    }
                    m_timeToEnd -= delatTime;
                }
                if (m_timeToEnd <= Mathf.Epsilon)
                {
                    m_endPos = m_position;
                }
            }
            return m_timeToEnd <= 0;
        }

        void AdvanceFollow(float deltaTime, float AdvanceMaxSkipDist)
        {

        }

        /// <summary>
        /// The initial direction is flattened to XZ, and a near-zero vector falls back to
        /// Vector3.forward. Unlike the other modes, m_velocity stays a unit direction here and
        /// speed is applied separately each step.
        /// </summary>
        internal void InitTraceNeareastPlayer(Vector3 startPos, float speed, float lifeDistance, ETeamID srcTeam, float traceRadius, float traceInterval, float maxDeltaAngle, Vector3 initialDir)
        {
            m_fVelocityScaleModifier = 1f;
            m_type = EMovingType.TraceNeareastPlayer;
            m_startPos = m_position = startPos;
            m_speed = speed;
            m_distance2End = lifeDistance;
            m_time = speed > Mathf.Epsilon ? lifeDistance / speed : -1;
            m_traceIgnoreTeam = srcTeam;
            m_traceRadius = traceRadius;
            m_traceMaxDeltaAngle = maxDeltaAngle;
            m_traceInterval = traceInterval;
            m_traceRepickTime = traceInterval;
            m_TargetPlayer = null;
            initialDir.y = 0;
            if (initialDir.magnitude < 0.001f)
            {
                m_velocity = Vector3.forward;
            }
            else
            {
                m_velocity = initialDir.normalized;
            }
            m_TraceRot = Quaternion.LookRotation(m_velocity);
        }

        bool UpdateTraceNeareastPlayer(float deltaTime)
        {
            if (m_TargetPlayer != null)
            {
                if(m_TargetPlayer.IsDead || !m_TargetPlayer.IsVisible())
                {
                    m_TargetPlayer = null;
                }
            }
            // The target is dropped when it dies, is hidden, or the repick countdown expires. A
            // new search then restarts the countdown.
            if (m_traceRepickTime > deltaTime)
            {
                m_traceRepickTime -= deltaTime;
            }
            else
            {
                m_TargetPlayer = null;
            }
            if (m_TargetPlayer == null)
            {
                m_traceRepickTime = m_traceInterval;
                float minDist = float.MaxValue;
                // The closest player within range in 2D is picked, skipping the source's team and
                // dead or hidden players.
                GameFacade.CurrentMatch().IteratePlayerInRange(m_position, m_traceRadius, (Player p) =>
                {
                    if (p.TeamID == m_traceIgnoreTeam || p.IsDead || !p.IsVisible())
                    {
                        return;
                    }
                    float dist = SolneZa.MathUnity.GetDistance2D(p.Position, m_position);
                    if (dist < minDist)
                    {
                        minDist = dist;
                        m_TargetPlayer = p;
                    }
                });
            }
            if (m_TargetPlayer != null)
            {
                Vector3 v = m_TargetPlayer.Position - m_position;
                // The heading turns toward the target by at most maxDeltaAngle × deltaTime degrees
                // a step, so the homing curve is limited by turn rate.
                m_TraceRot = Quaternion.RotateTowards(m_TraceRot, Quaternion.LookRotation(v), m_traceMaxDeltaAngle * deltaTime);
                m_velocity = m_TraceRot * Vector3.forward;
            }
            float dt = deltaTime * m_speed;
            m_position += m_velocity * dt;
            // Lifetime is spent as distance travelled, and the move ends once it drops to about
            // zero.
            m_distance2End -= dt;

            bool ret = m_distance2End <= 0.0001f;
            if (ret)
            {
                m_endPos = m_position;
            }
            return ret;
        }

        void AdvanceTraceNeareastPlayer(float deltaTime, float AdvanceMaxSkipDist)
        {

        }
        float m_speed;

        private EMovingType m_type;
        private Vector3 m_startPos;
        private Vector3 m_endPos;
        private Vector3 m_position;
        private Vector3 m_acceleration;
        private Vector3 m_velocity;
        private float m_time;
        private Player m_TargetPlayer;
        private Vector3 m_TargetPos;
        private float m_timeToEnd;
        private bool m_MoveToPosOnPlayerDead;
        private float m_minStep;
        private float m_distance2End;
        protected bool m_bouncing;      //碰撞
        protected float m_ySpeedAttenuation = 0.2f;   //碰撞反弹速度衰减
        protected float m_gravity;       //重力（Y轴方向）
        protected bool m_bounced;

        private float m_fVelocityScaleModifier = 1f;

        private ETeamID m_traceIgnoreTeam;
        private float m_traceRadius;
        private float m_traceInterval;//寻敌间隔
        private float m_traceMaxDeltaAngle;//最大转向角
        private float m_traceRepickTime;//倒计时后寻敌
        private Quaternion m_TraceRot;

    }
}

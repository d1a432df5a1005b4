using UnityEngine;

namespace COW
{
    /// <summary>
    /// A bot added from the remote console (addblindplayers): no controls and no sight, it walks
    /// straight in a direction it picks anew every few seconds and asks to fire every
    /// FIRE_INTERVAL seconds (0 or less: never).
    /// </summary>
    public class PlayerBlind : Player
    {
        public static float FIRE_INTERVAL = 2f;

        private const float TURN_INTERVAL = 3f;

        private readonly PlayerRequestWalking mWalkRequest = new PlayerRequestWalking();
        private readonly PlayerRequestFire mFireRequest = new PlayerRequestFire();
        private Vector3 mWalkDirection = Vector3.forward;
        private float mNextTurnTime = -1f;
        private float mNextFireTime = -1f;

        public override bool IsBlindPlayer()
        {
            return true;
        }

        public override void UpdateAI(float gameTime, float deltaTime)
        {
            if (m_IsDead)
            {
                return;
            }

            if (gameTime >= mNextTurnTime)
            {
                mWalkDirection = Quaternion.AngleAxis(Random.Range(0f, 360f), Vector3.up) * Vector3.forward;
                mNextTurnTime = gameTime + TURN_INTERVAL;
            }
            if (mNextFireTime < 0f)
            {
                mNextFireTime = gameTime + FIRE_INTERVAL;
            }

            PlayerRequest request;
            if (FIRE_INTERVAL > 0f && gameTime >= mNextFireTime)
            {
                mFireRequest.IsStartFire = true;
                request = mFireRequest;
                mNextFireTime = gameTime + FIRE_INTERVAL;
            }
            else
            {
                mWalkRequest.SpeedFactor = 1f;
                request = mWalkRequest;
            }
            request.MovingDirection = mWalkDirection;

            m_AIWorkingData.OutputRequest = request;
            m_AIWorkingData.GameTime = gameTime;
            m_AIWorkingData.DeltaTime = deltaTime;
        }
    }
}

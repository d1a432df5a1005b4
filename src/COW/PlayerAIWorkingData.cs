/*
 * Per-player data the AI tree reads and writes: owner, input controller, the output request and
 * timing values.
 */
using UnityEngine;
using SolneZa;
using TsiU;

namespace COW
{
    /// <summary>
    /// AI行为树输出：PlayerRequest
    /// </summary>
    public class PlayerAIWorkingData : TBTWorkingData
    {
        //所属玩家
        public Player Owner;
        public UserControlHandler UserController;
        public PlayerRequest OutputRequest;

        public float GameTime;
        public float DeltaTime;
    }
}

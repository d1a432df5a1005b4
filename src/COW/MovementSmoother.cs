/*
 * Buffers timestamped movement states for one entity and paces how fast playback moves through
 * them. Init and OnSyncedStateReceived turn each state into a ShadowState node and insert it into
 * a doubly linked list ordered by Tick, running from HeadValid to TailValid. Nodes come from, and
 * go back to, a free list shared by all instances. Each frame PrepareShadowState advances SimTick
 * by a step chosen from how far it lags RealTick, pulls RealTick toward the newest stored tick,
 * and retires heads that SimTick has passed into PreviousShadowState, recycling the node retired
 * before it. PushToLatest jumps straight to the newest state, and the Normal threshold shrinks
 * while extra states stay queued.
 */
using UnityEngine;

namespace COW
{
    /// <summary>
    /// One buffered movement snapshot keyed by Tick. The same object moves between a smoother's
    /// tick-ordered valid list and the shared free list, so previous and next belong to whichever
    /// list currently holds it.
    /// </summary>
    class ShadowState
    {
        /// <summary>
        /// Null for the seed state made by Init; for received states, the message the target fields
        /// were decoded from.
        /// </summary>
        public message.PSyncedPlayerState           SyncedPlayerState   ;
        public Vector3                              TargetPos           ;
        /// <summary>
        /// True only for the seed state from Init; received states set it false.
        /// </summary>
        public bool                                 Teleport            ;
        public Quaternion                           TargetRot           ;
        public Vector3                              TargetVelocity      ;
        public AttackableEntity.EPhysXState         TargetPhysXState    ;
        /// <summary>
        /// Both speeds are filled from TargetVelocity when a state is received: the vertical one is
        /// its y, the horizontal one the magnitude of what SolneZa.MathUnity.Vector3ZeroY returns
        /// for it.
        /// </summary>
        public float                                TargetHSpeed        ; //自动寻路需要
        public float                                TargetVSpeed        ; //自动寻路需要

        public Vector3                              TargetMovingDirection; //移动方向- 200406 用在 角色行走动画中
        
        //Book- keeping
        public uint                                 Tick                ;
        /// <summary>
        /// Cleared when a node is taken from the free list, so links from an earlier use never
        /// carry into the valid list.
        /// </summary>
        public ShadowState                          previous            ;
        public ShadowState                          next                ;

        /// <summary>
        /// Only Tick is set; the target fields keep their defaults until Init or
        /// OnSyncedStateReceived fills them.
        /// </summary>
        public ShadowState(uint tickCount)
        {
            Tick = tickCount;
        }

        /// <summary>
        /// 在我之后有没有超过 x个 smoothstrate
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public bool HasMoreThanXBrothers(int x)
        {
            // Walks x links forward and returns true when at least x nodes follow this one, false
            // as soon as the chain ends. With A->B->C and x=2, A gives true and B gives false; an
            // x of 0 or less returns true at once.
            ShadowState i = next;
            for(int index = 0; index < x; index++)
            {
                if (i == null)
                    return false;

                i = i.next;
            }

            return true;
        }
    }

    class MovementSmoother
    {
        /// <summary>
        /// Static, so the free list is shared by every smoother instance: a node recycled by one
        /// can be handed out by another.
        /// </summary>
        private static ShadowState HeadFree = null; //FreeList

        /// <summary>
        /// Incremented only in frames whose lag falls in the normal band and reset once it passes
        /// 15. A shrink check therefore runs on every sixteenth such frame, and those frames need
        /// not be consecutive.
        /// </summary>
        private uint BufferShrinkCheck = 0; //自动收缩检验
        /// <summary>
        /// Thresholds in ticks: RealTolerant and RealSnap steer RealTick toward the newest received
        /// tick, while Normal, Fast and Snap classify the lag RealTick minus SimTick.
        /// </summary>
        struct STickBuffer
        {
            //Time buffer for simulation
            public uint RealTolerant;
            public uint RealSnap;
            public uint Normal;
            public uint Fast;
            public uint Snap;
        }
        private STickBuffer TickBuffer = new STickBuffer();

        /// <summary>
        /// Playback position in ticks. It is a float so it can advance in steps of 0.5 or 1.5, and
        /// states whose Tick is at or below it are refused as late.
        /// </summary>
        public float                                SimTick = 0;
        /// <summary>
        /// Advanced by one each frame and nudged toward the newest stored tick in UpdateRealTick.
        /// </summary>
        public float                                RealTick = 0; //Real TickCount

        AttackableEntity                            Owner = null;

        //Sim wont go before this head
        public ShadowState                          PreviousShadowState = null;

        //Simulate with these states first
        public ShadowState                          HeadValid = null;

        //Add new state to the tail
        private ShadowState                         TailValid = null;

        //Constructor
        public MovementSmoother() { SetBufferSize(2); }

        //Config Setters
        public void SetBufferSize(uint n, uint f, uint s)
        {
            // A Normal above 8 leaves every threshold unchanged, so 8 is the largest accepted;
            // Fast and Snap are not checked. Each accepted call also resets RealTolerant and
            // RealSnap to 1 and 5.
            if ( n > 8 )
            {
                //  Can not be 8
                return;
            }
            TickBuffer.RealTolerant = 1;
            TickBuffer.RealSnap = 5;
            TickBuffer.Normal = n;
            TickBuffer.Fast = f;
            TickBuffer.Snap = s;
            GameFacade.D3P_Log(" * Set buffer size to: " + n + " " + f + " " + s);
        }

        public void SetBufferSize(uint size)
        {
            // Clamps to at least 2, ignores a size equal to the current Normal, and derives Fast
            // and Snap as twice and three times it: size 3 gives 3, 6, 9. The constructor's call
            // with 2 gives 2, 4, 6, and a size of 9 or more is refused by the three-argument
            // overload.
            if (size < 2) size = 2;
            if (size == TickBuffer.Normal) return;

            SetBufferSize(size, size * 2, size * 3);
        }

        /// <summary>
        /// Add buffer size dynamically
        /// </summary>
        /// <param name="d"></param>
        public void AddBufferSize(int d)
        {
            // The delta goes through the clamping overload: Normal 3 with d = -1 becomes 2, and
            // Normal 2 with d = -1 stays 2.
            int size = (int)TickBuffer.Normal;
            size += d;
            SetBufferSize((uint)size);
        }

        // == Getters ===============================================
        public message.PSyncedPlayerState LastSyncedValidState
        {
            get {
                // Reads from the tail, the highest tick held; null when the list is empty or when
                // the tail is Init's seed state.
                return (TailValid == null) ? null : TailValid.SyncedPlayerState;
            }
        }

        public uint LastSyncedTick
        {
            get
            {
                // 0 when nothing is buffered.
                return (TailValid == null) ? 0 : TailValid.Tick;
            }
        }

        // == Memory Management =====================================
        public ShadowState ShadowStateGetFree(uint newTickCount)
        {
            // Pops the head of the shared free list and resets its links and tick. Target fields
            // keep values from the node's earlier use, so callers overwrite them. A new node is
            // allocated, and logged, only when the free list is empty.
            if (HeadFree != null)
            {
                ShadowState newFreeHead = HeadFree.next;
                ShadowState result = HeadFree;
                result.previous = result.next = null;

                result.Tick = newTickCount;

                HeadFree = newFreeHead;
                return result;
            }

            GameFacade.D3P_Log("Creating new shadow state");
            return new ShadowState(newTickCount);
        }

        public void ShadowStateRecycle(ShadowState ss)
        {
            // Null is ignored, which matters because PreviousShadowState is still null the first
            // time a head is retired.
            if (ss == null)
                return;

            ss.previous = null;
            // Pushes onto the front of the free list; only the links change, and the node's data
            // stays until it is reused.
            ss.next = HeadFree;
            if (HeadFree != null)
                HeadFree.previous = ss;
            HeadFree = ss;
        }

        /// <summary>
        /// Keeps the valid list sorted by ascending Tick. An empty list accepts any state;
        /// otherwise states at or before SimTick and duplicate ticks are refused. The scan runs
        /// from the tail, so a state newer than all others is placed after one comparison, and it
        /// inserts after the first node with a smaller tick. When every node has a larger tick,
        /// nothing is inserted and false is returned, so HeadValid is never replaced here. Callers
        /// recycle the node on false.
        /// </summary>
        public  bool ShadowStateAddNew(ShadowState ss)
        {
            if ((HeadValid == null) && (TailValid == null))
            {
                HeadValid = TailValid = ss;
                return true;
            }

            //Too late
            if (ss.Tick <= SimTick)
                return false;

            //If newer state
            for (ShadowState i = TailValid; i != null; i = i.previous)
            {
                if (i.Tick == ss.Tick)
                {
                    GameFacade.D3P_Log("=SS= Duplicated Packet!");
                    //Warning
                    return false;
                }

                // Example with ticks 10, 12, 15: tick 13 passes 15, is linked after 12 and before
                // 15, and the tail stays 15. Tick 16 is linked after 15 and becomes the tail.
                if (i.Tick < ss.Tick)
                {
                    ShadowState cache = i.next;
                    i.next = ss;
                    ss.previous = i;
                    ss.next = cache;
                    if (cache != null)
                        cache.previous = ss;
                    if (i == TailValid)
                        TailValid = ss;

                    return true;
                }
            }

            //There is bug!
            return false;
        }

        // == 初始状态 之后会有 第一个同步状态
        public void Init(Vector3 pos, Quaternion rot, AttackableEntity p, uint tickCount)
        {
            //Save Reference
            Owner = p;

            //Create a shadow state
            ShadowState ss = ShadowStateGetFree(tickCount);

            //Commit added state
            bool r = ShadowStateAddNew(ss);
            // A refused seed goes back to the free list; Owner stays set either way.
            if (!r)
            {
                ShadowStateRecycle(ss);
                return;
            }
            // The fields are filled after linking, which works because the list holds the node
            // object itself.
            ss.SyncedPlayerState    = null;
            ss.TargetPos            = pos;
            ss.Teleport             = true;
            ss.TargetRot            = rot;
            ss.TargetVelocity       = Vector3.zero;
            ss.TargetPhysXState     = AttackableEntity.EPhysXState.Walking;
            ss.TargetHSpeed         = 0.0f;
            ss.TargetVSpeed         = 0.0f;
            ss.TargetMovingDirection = Vector3.zero;
            ss.Tick                 = tickCount;
        }

        // == 收到 同步数据时
        public void OnSyncedStateReceived(uint tickCount, message.PSyncedPlayerState state)
        {
            // Late or duplicate ticks are refused before any decoding, and the node is recycled.
            ShadowState ss = ShadowStateGetFree(tickCount);

            //add to shadow state
            bool r = ShadowStateAddNew(ss);
            if (!r)
            {
                ShadowStateRecycle(ss);
                return;
            }

            //Translate Data to net data
            ss.SyncedPlayerState    = state;
            // Positions arrive packed at a resolution of 0.01 through ProtoUtil.
            ss.TargetPos            = message.ProtoUtil.UnPackVector3(state.Position);
            ss.Teleport             = false;

            //旋转是 根据 forward方向换算出来的
            Vector3 to = message.ProtoUtil.UnPackVector3(state.Rotation);
            // Only a forward direction is sent, so the rotation turns world forward onto it: a
            // direction of (1,0,0) yields a 90 degree turn about y.
            Quaternion rotation = Quaternion.FromToRotation(Vector3.forward, to);
            ss.TargetRot            = rotation;
            // Received states always use the Walking physics state.
            ss.TargetPhysXState     = AttackableEntity.EPhysXState.Walking;
            ss.TargetVelocity       = message.ProtoUtil.UnPackVector3(state.Velocity);
            
            // For a velocity of (3, 2, 4) the vertical speed is 2.
            ss.TargetVSpeed         = ss.TargetVelocity.y;
            ss.TargetHSpeed         = SolneZa.MathUnity.Vector3ZeroY(ss.TargetVelocity).magnitude;

            // UnPackVector2 fills only x and z; the new vector pins y to 0.
            Vector3 vv = message.ProtoUtil.UnPackVector2(state.TargetDirection);
            ss.TargetMovingDirection = new Vector3(vv.x, 0,vv.z);
        }

        // == 更新 Real Tick
        void UpdateRealTick()
        {
            // Runs after UpdateSimTick each frame and relies on TailValid being non-null, which
            // PrepareShadowState checks. RealTick steps by one and is then pulled toward the tail
            // tick. With RealSnap 5, RealTolerant 1 and a tail of 20: 14 steps to 15, is 5 behind
            // and jumps to 19; 17 steps to 18, is 2 behind and gains 0.6 to 18.6; 21 steps to 22,
            // is 2 ahead and loses 0.6 to 21.4.
            ++RealTick;

            //Two simple heuristic to prevent over snapping
            //if far behind or ahead
            //then modify the tick rate
            if (TailValid.Tick - RealTick >= TickBuffer.RealSnap)
            {
                RealTick = TailValid.Tick - 1;
            }
            else if (TailValid.Tick - RealTick >= TickBuffer.RealTolerant)
            {
                RealTick += 0.6f;
            }
            else if (RealTick - TailValid.Tick >= TickBuffer.RealTolerant)
            {
                RealTick -= 0.6f;
            }
        }

        // == 更新 Sim Tick =========================================
        void UpdateSimTick()
        {
            // The lag d between RealTick and SimTick picks this frame's step. With the default
            // thresholds 2, 4 and 6, a d of 7 snaps, 5 advances by 1.5, 3 advances by 1 and 2
            // advances by 0.5.
            float deltaSim = 1.0f;

            //Fall behind too much then snap to head
            float d = RealTick - SimTick;
            if (d > TickBuffer.Snap)
            {
                //Snap
                GameFacade.D3P_Log("Snap");

                //Until not to far behind
                while (HeadValid != null)
                {
                    // Heads are retired until one lies within Normal ticks of the tail. SimTick
                    // then jumps to that head, RealTick jumps to the tail, and this frame adds
                    // nothing more. With tail 30 and Normal 2, every head at tick 28 or below is
                    // dropped. For a tail tick below Normal the uint subtraction wraps, no head
                    // passes, and the loop runs on to the last node.
                    if (HeadValid.Tick > TailValid.Tick - TickBuffer.Normal)
                    {
                        SimTick = HeadValid.Tick;
                        RealTick = TailValid.Tick;
                        deltaSim = 0;
                        break;
                    }
                    else
                    {
                        // Reached at the last node: both ticks jump to it.
                        if (HeadValid.next == null)
                        {
                            SimTick = HeadValid.Tick;
                            RealTick = SimTick;
                            deltaSim = 0;
                            break;
                        }
                        else
                        {
                            // Recycling the old PreviousShadowState before replacing it keeps one
                            // retired node behind the head; the same order is used wherever heads
                            // are retired.
                            ShadowStateRecycle(PreviousShadowState);
                            PreviousShadowState = HeadValid;
                            HeadValid = HeadValid.next;
                        }
                    }
                }
            }
            else if (d > TickBuffer.Fast)
            {
                //Faster
                GameFacade.D3P_Log("Fast");
                deltaSim = 1.5f;
            }
            else if (d > TickBuffer.Normal)
            {
                //检测缓冲区是否要收缩
                BufferShrinkCheck++;
                // After 16 such frames, Normal drops by one when at least two states follow the
                // head. The counter restarts whether or not it shrinks, and Normal never goes
                // below 2.
                if (BufferShrinkCheck > 15)
                {
                    if (HeadValid.HasMoreThanXBrothers(2))
                    {
                        AddBufferSize(-1);
                    }
                    BufferShrinkCheck = 0;
                }
            }
            else
            {
                //Slower
                GameFacade.D3P_Log("Wait");
                deltaSim = 0.5f;
            }

            // After a snap, deltaSim is 0, so the tick just jumped to is kept as is.
            SimTick += deltaSim;
        }

        // == 准备状态 最主要的成员函数 在 Update里调用 这个函数可以说是这个 Class的核心了
        public void PrepareShadowState()
        {
            // Per-frame entry point; it does nothing until a state has been added. SimTick is
            // updated before RealTick, so the lag used for pacing is the one left by the previous
            // frame.
            if (HeadValid == null || TailValid == null)
                return;

            //Update SimTick and RealTick
            UpdateSimTick();
            UpdateRealTick();

            //Remove invalid head
            while (HeadValid != null && HeadValid.next != null && SimTick > HeadValid.Tick)
            {
                // Retires every head the simulation has moved past but never the last node, so
                // HeadValid stays set. Example: SimTick 12.5 with heads 11, 12, 14 retires 11 and
                // 12. Tick 14 is left as head, 12 becomes PreviousShadowState, and 11 is recycled.
                ShadowStateRecycle(PreviousShadowState);
                PreviousShadowState = HeadValid;
                HeadValid = HeadValid.next;
            }
        }

        //Push must not mess up some structure
        public void PushToLatest()
        {
            //Remove invalid head
            while (HeadValid != null && HeadValid != TailValid)
            {
                // Retires every node before the tail, so the head becomes the newest state and
                // PreviousShadowState the one just before it.
                ShadowStateRecycle(PreviousShadowState);
                PreviousShadowState = HeadValid;
                HeadValid = HeadValid.next;
            }

            if (HeadValid != null)
            {
                if (PreviousShadowState != null)
                {
                    // The retired node takes the head's position and velocity; its rotation and
                    // other fields are left as they were.
                    PreviousShadowState.TargetPos = HeadValid.TargetPos;
                    PreviousShadowState.TargetVelocity = HeadValid.TargetVelocity;
                }
                // With both ticks equal, the next frame's lag is 0, which falls in the slowest
                // band and advances SimTick by 0.5.
                SimTick = HeadValid.Tick;
                RealTick = HeadValid.Tick;
            }
        }
    }
}

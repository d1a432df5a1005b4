/*
 * Moves a camera rig so that it trails a target transform, and switches between preset viewing
 * styles. Each LateUpdate moves the rig root toward the target's position plus an offset, with x
 * and z clamped to limits that a grid-change event supplies. A pivot under the root holds the
 * camera; it is pitched and pushed back along its forward axis by a current angle and distance.
 * ToggleViewStyle tweens that angle and distance, the offset and the field of view together,
 * re-snapping the pivot on each tween update. Init in Start seeds the current angle and distance,
 * so style changes rely on Start having run.
 */
using UnityEngine;
using EZCameraShake;
using DG.Tweening;

namespace COW
{
    /// <summary>
    /// 镜头跟随目标
    /// </summary>
    public class FollowCamera : MonoBehaviour 
	{	
		/// <summary>
		/// Set only by the first instance to run Awake; later instances leave it pointing at the
		/// first.
		/// </summary>
		public static FollowCamera instance = null;
		
		/// <summary>
		/// Values above zero give a smoothed approach in FollowTarget; zero or any negative value
		/// snaps the rig to its destination every frame.
		/// </summary>
		[Tooltip("相机跟随速度，-1为立即跟随")]
        [SerializeField] float m_MoveSmoothing = 1;                    // How quickly the camera moves towards its destination point, if smoothing is being applied.
		
		private Transform m_Target;                                     // 镜头跟随的目标  
		
		private Transform m_cameraPivotTF;                               // camera的transform
		
		private Transform m_CachedTransform;                            // 镜头的transform
		
		/// <summary>
		/// Recomputed on every FollowTarget call as the clamped target position plus
		/// m_DestPositionOffset.
		/// </summary>
		private Vector3 m_DestPosition;                                 // 镜头的目标位置

		/// <summary>
		/// Seeded from the game config in Init, then replaced or tweened by ToggleViewStyle.
		/// </summary>
		private Vector3 m_DestPositionOffset;                           // 镜头相对目标的偏移

		private ScreenEffectPlayer m_screenEffectPlayer;

		private Vector3 landscapeViewOffset;

		private CameraShaker m_CameraShaker;
        
		/// <summary>
		/// The four limits start at the full float range, so clamping has no effect until
		/// OnMatchGridChange receives a grid.
		/// </summary>
		private float LimitXMin = float.MinValue;
		
		private float LimitXMax = float.MaxValue;
				
		private float LimitZMin = float.MinValue;
		
		private float LimitZMax = float.MaxValue;
		
		private Camera m_mainCamera;	

        // api
        #region Api

        public float PitchDegree = 75f;                                  // 镜头的Pitch角度
        /// <summary>
        /// Copied into the tweened target distance only by Init and by the general view style;
        /// SnapToTarget reads mCurDistance, not this field.
        /// </summary>
        public float FollowDistance = 10f;                              // 镜头与目标的距离	
        public float GeneralFov = 25f;                                   // 镜头视野
		

        /**view style*/
        public const int VIEWSTYLE_GENERAL = 0;
        /// <summary>
        /// Cycling with ToggleViewStyle() goes 0 → 1 → 2 → 0; VIEWSTYLE_INDOOR is reached only when
        /// passed explicitly.
        /// </summary>
        public const int VIEWSTYLE_BIRDVIEW = 1;
        public const int VIEWSTYLE_CLOSEUP = 2;
        public const int VIEWSTYLE_INDOOR = 3;
        public float BirdViewDegree = 89.99f;
        public float BirdViewDistance = 40f;
        public float BirdViewFov = 25f;
        /// <summary>
        /// Has no initializer, so it is 0 unless set in the inspector, which puts the pivot on the
        /// rig origin in close-up.
        /// </summary>
        public float CloseupViewDistance;
        public float CloseupViewDegree = 6f;
        public float CloseupViewFov = 50f;
        public float IndoorViewDegree = 25f;
        public float IndoorViewDistance = 15f;
        public float IndoorViewFov = 25f;
        public float CameraChangeSpd = 1f;
        public float AngleSpeed = 100f;//不推荐使用，慢速变化不平滑
        public float DistanceSpeed = 50f;//不推荐使用，慢速变化不平滑

        public Vector3 Position
        {
            get 
			{ 
				return m_CachedTransform.position; 
			}
        }

        public Vector3 DestPosition
        {
            get 
			{ 
				return m_DestPosition; 
			}
        }

        /// 镜头需跟随的目标    
        public Transform Target
        {
            get
            {
                return m_Target;
            }

            set
            {               
				m_Target = value;
            }
        }
		
		/// 限制后的目标位置   
		/// 记录了Grid的限制
        public Vector3 LimitedTargetPosition
        {
            // Only x and z are clamped; y passes through. With LimitXMin -5 and LimitXMax 5, a
            // target at x = 8 yields x = 5.
            get
            {
				Vector3 position = Target.position;
				position.x = Mathf.Clamp(position.x, LimitXMin, LimitXMax);
				position.z = Mathf.Clamp(position.z, LimitZMin, LimitZMax);
                return position;
            }
        }

        /// 主镜头 

        public Camera Cam
        {
            get
            {
                // Cached after the first lookup on the pivot transform.
                if (m_mainCamera == null)
                {
                    m_mainCamera = m_cameraPivotTF.GetComponent<Camera>();
                }
                return m_mainCamera;
            }
        }

		
        public Vector3 CamPos
        {
            get
            {
                return m_cameraPivotTF.position;
            }
        }
        #endregion


        void Awake()
        {
            InitRefs();
        }

        void InitRefs()
        {
			if (instance == null)
			{
			 	instance = this;
			}

            // The pivot is taken as the parent of the first child Camera found, so the rig expects
            // root → pivot → camera.
            m_mainCamera = this.GetComponentInChildren<Camera>();

            if (m_mainCamera != null)
            {
                m_cameraPivotTF = m_mainCamera.transform.parent;
            }

            m_screenEffectPlayer = m_mainCamera.GetComponent<ScreenEffectPlayer>();

            m_CachedTransform = this.transform;
        }

        void Start()
        {
			Init();
            // Grid changes arrive through this event and update the clamp limits used by
            // FollowTarget.
            GameFacade.RegisterEvent(SolneZa.EventID.CURRENT_MATCHGRID_CHANGE, OnMatchGridChange);
        }

        /// 游戏初始化

        void Init()
        {
            landscapeViewOffset = Vector3.zero;
            // Copies the config's three offset entries as x, y and z.
            for (int i = 0; i < 3; ++i)
            {
                landscapeViewOffset[i] = GameFacade.GetGameConfig().LandscapeViewOffset[i];
            }
            m_DestPositionOffset = landscapeViewOffset;

            // Current and target values start equal, so no view-style tween is in progress and
            // SnapToTarget uses the inspector pitch and distance.
            mCurAngle = mTargetAngle = PitchDegree;
            mCurDistance = mTargetDistance = FollowDistance;
        }

        /// <summary>
        /// Running in LateUpdate lets the rig follow the target after it has moved in this frame's
        /// Update.
        /// </summary>
        void LateUpdate()
        {
            FollowTarget(Time.deltaTime);
        }

        /// 没有移动，瞬间移到目标位置
        public void SnapToTarget()
        {
            if (Target == null)
            {
                return;
            }
            // Uses the raw target position, without the grid limits that FollowTarget applies.
            m_CachedTransform.position = Target.position + m_DestPositionOffset;

            m_cameraPivotTF.eulerAngles = new Vector3(mCurAngle, 0, 0);
            // The pivot is placed back along its own forward axis, so the camera looks at the rig
            // origin; with pitch 90 and an unrotated rig, forward points straight down and the
            // pivot sits mCurDistance above.
            m_cameraPivotTF.localPosition = -m_cameraPivotTF.forward * mCurDistance;			
        }		
		
        /// 按照m_MoveSmoothing跟随目标
        void FollowTarget(float deltaTime)
        {
            if (m_Target == null)
            {
                return;
            }

            m_DestPosition = LimitedTargetPosition + m_DestPositionOffset;

            // Skips work once the rig is already at its destination.
            if ((m_CachedTransform.position - m_DestPosition).sqrMagnitude <= float.Epsilon)
            {
                return;
            }

            if (m_MoveSmoothing > 0)
            {   
				// Vector3.Lerp clamps t to [0,1], so each frame covers deltaTime × smoothing of
				// the remaining gap; with smoothing 1 at 60 fps that is about 1.7%, and any t of 1
				// or more snaps.
				m_CachedTransform.position = Vector3.Lerp(m_CachedTransform.position, m_DestPosition, deltaTime * m_MoveSmoothing);               
            }
            else
            {
                m_CachedTransform.position = m_DestPosition;
            }
        }

        
		/// 判断scene中的指定坐标是否在camera的可见范围之内
        public bool IsInView(Vector3 pos)
        {
            Vector3 viewPos = Cam.WorldToViewportPoint(pos);
            // Only viewport x and y are tested, each against [0,1]; the depth component is not
            // consulted.
            return viewPos.x >= 0 && viewPos.x <= 1.0f && viewPos.y >= 0 && viewPos.y <= 1.0f;
        }

        public void ShakeCamera(int instanceID, bool takeOver = false)
        {
            // Non-positive IDs are ignored; the shaker is looked up once and cached.
            if (instanceID <= 0)
            {
                return;
            }

            if (m_CameraShaker == null)
            {
                m_CameraShaker = this.GetComponentInChildren<CameraShaker>();
            }

            if (m_CameraShaker != null)
            {
                m_CameraShaker.ShakeWithLoaded(instanceID, takeOver);                
            }
        }

        public void PlayScreenEffect(EScreenEffect type)
        {
            if (m_screenEffectPlayer != null)
            {
                m_screenEffectPlayer.StartEffect(type);
            }
        }

        public void PlayScreenEffect(EScreenEffect type, float time)
        {
            if (m_screenEffectPlayer != null)
            {
                m_screenEffectPlayer.StartEffect(type, time);
            }
        }

        #region development
        //for Test
        public string Dbg_GetCurrentSettings()
        {
            float dist = m_cameraPivotTF.localPosition.magnitude;

            // Produces the same "fov=..;dist=..;pitch=.." format that Dbg_SetCurrentSettings
            // parses.
            return string.Format("fov={0};dist={1};pitch={2}", Cam.fieldOfView, dist, m_cameraPivotTF.eulerAngles.x);
        }

        public void Dbg_SetCurrentSettings(string setting)
        {
            // Expects pairs such as "fov=25;dist=10;pitch=75"; unknown keys are ignored, a part
            // without '=' throws, and float.Parse follows the current culture.
            string[] parts = setting.Split(';');
            foreach (string part in parts)
            {
                string[] strs = part.Split('=');
                string type = strs[0];
                float value = float.Parse(strs[1]);

                if (type == "fov")
                {
                    Cam.fieldOfView = value;
                }
                else if (type == "dist")
                {
                    FollowDistance = value;
                }
                else if (type == "pitch")
                {
                    PitchDegree = value;
                }
            }

            // The new pitch and distance reach the pivot only after Init or the general view style
            // copies them into mCurAngle and mCurDistance.
            SnapToTarget();
        }

        //留着, 以后万一要用
        public void Dbg_SyncSettings(Vector3 vPos, Ray ray, Quaternion rot, float fov)
        {
            Cam.fieldOfView = fov;

            // Horizontal plane at the target's height; the ray's hit on it becomes the new target
            // position.
            Plane plane = new Plane(Vector3.up, Target.position);

            float distance = 0;
            // If the ray misses the plane, Raycast can leave distance at 0 and the hit point is
            // the ray origin.
            plane.Raycast(ray, out distance);
            Vector3 hitPoint = ray.GetPoint(distance);
            Target.position = hitPoint;

            // Distance is measured from the supplied camera position to that hit point.
            FollowDistance = (vPos - hitPoint).magnitude;
            PitchDegree = rot.eulerAngles.x;

            SnapToTarget();
        }
        #endregion

        #region toggle view style
        protected float mTargetAngle;
        protected float mTargetDistance;
        protected float mCurAngle;
        protected float mCurDistance;
        protected int mViewStyleIdx = VIEWSTYLE_GENERAL;

        private bool isViewStyleChanging = false;

        private System.Action _viewStyleCompleteCallback;

        private Sequence _viewStyleSequence;
        public float CurDistance
        {
            get { return mCurDistance; }
        }
        public bool IsBirdView()
        {
            // True for every style other than general, including close-up and indoor.
            return (mViewStyleIdx != VIEWSTYLE_GENERAL);
        }
        /// <summary>
        /// 拡大シテミル
        /// </summary>
        /// <param name="viewStyle">0:General,1:BirdView,2:CloseUp,3:Indoor</param>
        /// <param name="viewStyleCompleteCallback"></param>
        /// <param name="forceChange"></param>
        public void ToggleViewStyle(int viewStyle = -1, System.Action viewStyleCompleteCallback = null, bool forceChange = false)
        {
            // Requests made while a transition runs are dropped unless forceChange is set.
            if (isViewStyleChanging && !forceChange)
            {
                return;
            }

            // With -1 the style advances by one, and any index of 2 or above wraps to general; for
            // example 3 goes to 0.
            if(viewStyle == -1)
            {
                //通常のViewStyle設定
                if (mViewStyleIdx >= VIEWSTYLE_CLOSEUP)
                    mViewStyleIdx = VIEWSTYLE_GENERAL;
                else
                    ++mViewStyleIdx;
            }
            else
            {
                //事前のViewStyle設定
                mViewStyleIdx = viewStyle;
            }
            // Replaces any callback still pending from an earlier transition, so only the latest
            // caller is notified.
            _viewStyleCompleteCallback = viewStyleCompleteCallback;
            EHudPartState hudPartState = EHudPartState.NotSet;
            float targetfov = GeneralFov;
            // Stays Vector3.one for an index matching no VIEWSTYLE_ const, and angle, distance and
            // HUD state then keep their previous values.
            Vector3 targetOffsetPos = Vector3.one;

            switch (mViewStyleIdx)
            {
                case VIEWSTYLE_GENERAL:
                    {
                        ChangeTiltShift(false);
                        mTargetAngle = PitchDegree;
                        mTargetDistance = FollowDistance;
                        targetOffsetPos = landscapeViewOffset;
                        hudPartState = EHudPartState.Enable;
                        targetfov = GeneralFov;
                        break;
                    }
                case VIEWSTYLE_BIRDVIEW:
                    {
                        ChangeTiltShift(false);
                        mTargetAngle = BirdViewDegree;
                        mTargetDistance = BirdViewDistance;

                        m_DestPositionOffset = new Vector3(0f, 0f, 0f);

                        hudPartState = EHudPartState.Hide;
                        targetfov = BirdViewFov;
                        break;
                    }
                case VIEWSTYLE_CLOSEUP:
                    {
                        // Close-up is the only style that turns tilt-shift on; every other case
                        // turns it off.
                        ChangeTiltShift(true);

                        mTargetAngle = CloseupViewDegree;
                        mTargetDistance = CloseupViewDistance;
                        targetOffsetPos = new Vector3(0f, 0f, 5f);
                        hudPartState = EHudPartState.Hide;
                        targetfov = CloseupViewFov;
                        break;
                    }
                case VIEWSTYLE_INDOOR:
                    {
                        ChangeTiltShift(false);

                        mTargetAngle = IndoorViewDegree;
                        mTargetDistance = IndoorViewDistance;
                        targetOffsetPos = new Vector3(0f, 1f, 0f);
                        hudPartState = EHudPartState.Enable;
                        targetfov = IndoorViewFov;
                        break;
                    }
            }

            isViewStyleChanging = true;
			
			// Killing the previous sequence stops two transitions from writing the same fields at
			// once.
			if (_viewStyleSequence != null)
			{
				_viewStyleSequence.Kill();
			}
			
			_viewStyleSequence = DOTween.Sequence();
			// The angle tween's OnUpdate re-snaps the pivot, which also applies the joined
			// distance and offset tweens; its OnComplete ends the transition.
			_viewStyleSequence.Append(DOTween.To(() => { return mCurAngle; }, x => { mCurAngle = x; }, mTargetAngle, CameraChangeSpd)
				.OnUpdate(() => { SnapToTarget(); })
				.OnComplete(() => 
				{ 
					onToggleViewStyleComplete(hudPartState);
				})
			);

			// Joined tweens run in parallel with the angle tween over the same CameraChangeSpd
			// duration.
			_viewStyleSequence.Join(DOTween.To(() => { return mCurDistance; }, x => { mCurDistance = x; }, mTargetDistance, CameraChangeSpd));

            _viewStyleSequence.Join(DOTween.To(() => { return m_DestPositionOffset; }, x => { m_DestPositionOffset = x; }, targetOffsetPos, CameraChangeSpd));

            _viewStyleSequence.Join(DOTween.To(() => { return Cam.fieldOfView; }, x => { Cam.fieldOfView = x; }, targetfov, CameraChangeSpd));

            // Hiding happens as soon as the transition starts, whereas enabling waits for
            // onToggleViewStyleComplete.
            if(hudPartState == EHudPartState.Hide)
            {
                GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.HUD_PART_LOCK, HUDParts.All, EHudPartState.Hide);
            }
        }

        void onToggleViewStyleComplete(EHudPartState hudPartState)
        {
            // Cleared first so that a callback may start another transition.
            isViewStyleChanging = false;

            if(_viewStyleCompleteCallback != null)
            {
                // Invoked once, then cleared so a later completion cannot call it again.
                _viewStyleCompleteCallback();
                _viewStyleCompleteCallback = null;
            }
            if (hudPartState == EHudPartState.Enable)
            {
                // The HUD is re-enabled only when no tutorial is running and no full-screen UI is
                // open.
                if (Winter.FarmManager.instance.GetCurrentTutorial() == null && !UIHudFullScreenBGController.IsFullScreenUIOn)
                {
                    GameFacade.CurrentGameEventDispatcher().DispatchEvent(SolneZa.EventID.HUD_PART_LOCK, HUDParts.All, EHudPartState.Enable);
                }
            }

			
        }
        #endregion

        #region tiltshift
        /// <summary>
        /// Records the requested state at once, before the blur tween finishes.
        /// </summary>
        protected bool mTileshift = false;
        public bool IsTileshift()
        {
            return mTileshift;
        }
        public void ToggleTiltShift()
        {
            ChangeTiltShift(!mTileshift);
        }

        public void ChangeTiltShift(bool toggle)
        {
            // Repeated requests for the current state do nothing, so no duplicate tween starts.
            if (mTileshift == toggle)
                return;

            mTileshift = toggle;
            var ts = this.GetComponentInChildren<UnityStandardAssets.ImageEffects.TiltShift>();
            if (toggle)
            {

                // Enabled before the blur ramps up from its current value to 5.33 over half a
                // second, so the effect is visible during the ramp.
                ts.enabled = true;
                DOTween.To(() => { return ts.blurArea; }, x => { ts.blurArea = x; }, 5.33f, 0.5f).OnComplete(OnTileshiftOpenComplete);
            }
            else
            {
                // The component stays enabled while the blur fades to 0 and is switched off only
                // in OnTileshiftCloseComplete.
                DOTween.To(() => { return ts.blurArea; }, x => { ts.blurArea = x; }, 0f, 0.5f).OnComplete(OnTileshiftCloseComplete);
            }
        }

        private void OnTileshiftOpenComplete()
        {

        }
        private void OnTileshiftCloseComplete()
        {
            var ts = this.GetComponentInChildren<UnityStandardAssets.ImageEffects.TiltShift>();
            ts.enabled = false;
        }
        #endregion

        ///世界坐标向屏幕坐标转化
        public Vector3 WorldToScreenPoint(Vector3 vWorldPosition)
        {
            return Cam.WorldToScreenPoint(vWorldPosition);
        }

        private void OnMatchGridChange(params object[] data)
        {
            // Anything but a MatchGrid in data[0] leaves the limits unchanged.
            MatchGrid grid = data[0] as MatchGrid;

            if (grid != null)
            {
                // Limits are the grid's camera bounds offset by its position; a grid at x = 100
                // with CameraXMin -10 and CameraXMax 10 clamps x to [90, 110].
                LimitXMin = grid.Position.x + grid.CameraXMin;
                LimitXMax = grid.Position.x + grid.CameraXMax;
                LimitZMin = grid.Position.z + grid.CameraZMin;
                LimitZMax = grid.Position.z + grid.CameraZMax;
            }
        }
    }
}

/*
 * Points the player toward a target while a SHOW_TARGET_ARROW event keeps it active. A 3D arrow
 * sits at the target in the world, and a 2D arrow appears on screen only while the target is
 * outside the follow camera's view. The event supplies a fixed position or a Transform to follow,
 * plus an optional time limit. OnStart resets state, then LateUpdate calls DoUpdate every frame
 * for a followed Transform, or only when the camera moves for a fixed position. Showing and hiding
 * are done by activating and deactivating this UI's game object.
 */
using DG.Tweening;
using SolneZa;
using UnityEngine;

namespace COW
{
	public class UIHudTargetArrowController : UIBaseController
	{
		private HudTargetArrowView m_View;

		public static ResourceID GetResourceID()
		{
			return ResourceIDDef.UITARGETARROW;
		}

		// 要考虑箭头指向时的边距
		public static Vector2 Margin = new Vector2(25, 25);

		protected override void OnUIInit()
		{
			base.OnUIInit();
			m_View = CreateView<HudTargetArrowView>();
			// Registered on init rather than on open, so the event can reactivate the object after
			// OnStop has deactivated it.
			GameFacade.CurrentGameEventDispatcher().RegisterEvent(EventID.SHOW_TARGET_ARROW, OnShowTargetArrow);
		}

		protected override void OnUIOpen()
		{
			base.OnUIOpen();
			// The arrow starts hidden on every open until an event shows it.
			OnStop();
		}

		private float m_Time;
		private float m_StartTime;
		private Vector3 m_TargetPos;
		private Transform m_TargetTrans;
		private Transform m_PlayerTrans;
		private FollowCamera m_FollowCamera;
		private Camera m_Camera;
		private Transform m_CameraTrans;
		private Vector3 m_LastCameraPos;
		private bool m_ForceUpdate;

		protected void OnShowTargetArrow(params object[] param)
		{
			// Parameters are read in order: bool active, int duration in milliseconds, bool
			// useVector3, then a Vector3 or a Transform. For example, (true, 3000, true, pos)
			// shows a fixed arrow for 3 seconds, and false alone hides it.
			int argIndex = 0;
			bool active = (bool)param[argIndex++];
			if (!active)
			{
				OnStop();
				return;
			}

			int time = (int)param[argIndex++];
			// A duration of 0 or less leaves m_Time not above 0, which LateUpdate treats as no
			// time limit.
			m_Time = time / 1000f;

			bool useVector3 = (bool)param[argIndex++];
			if (useVector3)
			{
				m_TargetTrans = null;
				m_TargetPos = (Vector3)param[argIndex++];
			}
			else
			{
				m_TargetTrans = (Transform)param[argIndex++];
				m_TargetPos = m_TargetTrans.position;
			}

			OnStart();
		}

		private void LateUpdate()
		{
			if (m_Time > 0 && Time.time - m_StartTime > m_Time)
			{
				// 时间到了
				OnStop();
				return;
			}

			// Retried every frame until a local player exists; without one nothing is drawn.
			InitLocalPlayerInNeed();

			if (m_PlayerTrans == null)
			{
				return;
			}

			bool needUpdate = m_ForceUpdate;
			// m_ForceUpdate guarantees one DoUpdate right after OnStart, even for a fixed target
			// while the camera is still.
			m_ForceUpdate = false;
			// A fixed position only moves on screen when the camera moves, so after the first update
			// further updates are skipped until the camera shifts more than 0.0001 on x or z.
			if (m_TargetTrans == null)
			{
				Vector3 curCameraPos = m_CameraTrans.position;
				Vector3 deltaPos = curCameraPos - m_LastCameraPos;
				if (deltaPos.x > 0.0001f || deltaPos.x < -0.0001f ||
					deltaPos.z > 0.0001f || deltaPos.z < -0.0001f)
				{
					m_LastCameraPos = curCameraPos;
					needUpdate = true;
				}
			}
			else
			{
				// A followed Transform can move at any time, so it is updated every frame.
				needUpdate = true;
			}

			if (needUpdate)
			{
				DoUpdate();
			}
		}

		private void DoUpdate()
		{
			if (m_TargetTrans != null)
			{
				m_TargetPos = m_TargetTrans.position;
				m_View.Arrow3D.position = m_TargetPos;
			}

			bool inView = m_FollowCamera.IsInView(m_TargetPos);
			// Activation changes only when it differs from visibility, so the 2D arrow is shown
			// exactly while the target is out of view.
			if (inView == m_View.Arrow2D.gameObject.activeSelf)
			{
				m_View.Arrow2D.gameObject.SetActive(!inView);
			}

			if (!inView)
			{
				Update2DArrowTrans(m_View.Arrow2D);
			}
		}

		private void OnStop()
		{
			gameObject.SetActive(false);
		}

		private float m_Scale;
		private void OnStart()
		{
			m_StartTime = Time.time;
			m_ForceUpdate = true;
			gameObject.SetActive(true);
			m_View.Arrow2D.gameObject.SetActive(false);

			m_View.Arrow3D.position = m_TargetPos;
			Vector3 rot = m_View.Arrow3D.localEulerAngles;
			// The 3D arrow's yaw is set to the camera's Y rotation at start and is not updated
			// afterwards.
			rot.y = GameFacade.GetCameraRotYAngle();
			m_View.Arrow3D.localEulerAngles = rot;

			Transform tmp = m_View.Arrow3D.parent;
			// Detaching makes localScale equal world scale, so after re-parenting the arrow keeps
			// a world scale of one whatever its parent's scale.
			m_View.Arrow3D.parent = null;
			m_View.Arrow3D.localScale = Vector3.one;
			m_View.Arrow3D.parent = tmp;

			InitLocalPlayerInNeed();

			UIRoot root = UIBaseScene.SceneUIRoot.GetComponent<UIRoot>();
			// Converts screen pixels to NGUI units; for example, activeHeight 720 on a
			// 1080-pixel-high screen gives about 0.667.
			m_Scale = (float)root.activeHeight / Screen.height;
		}

		private void InitLocalPlayerInNeed()
		{
			if (m_PlayerTrans == null)
			{
				Player player = GameFacade.CurrentLocalPlayer();
				if (player != null)
				{
					m_PlayerTrans = player.CachedTransform;
					m_FollowCamera = player.MyFollowCamera;
					m_Camera = m_FollowCamera.Cam;
					m_CameraTrans = m_Camera.transform;
					m_LastCameraPos = m_CameraTrans.position;
				}
			}
		}

		private void Update2DArrowTrans(Transform tr)
		{
			// Works in pixels from the screen centre and places the arrow where the line from
			// player to target crosses the shrunk edge, checking sides first. On 1920x1080, with
			// the player centred and the target at screen 2460, 790, t is 935/1500, about 0.623,
			// giving an arrow at (935, 156).
			float halfW = Screen.width * 0.5f;
			float halfH = Screen.height * 0.5f;

			Vector3 targetScreen = m_Camera.WorldToScreenPoint(m_TargetPos);
			Vector3 playerScreen = m_Camera.WorldToScreenPoint(m_PlayerTrans.position);
			Vector3 deltaScreen = targetScreen - playerScreen;

			float deltaX = deltaScreen.x;
			float deltaY = deltaScreen.y;
			float targetX = (targetScreen.x - halfW);
			float targetY = (targetScreen.y - halfH);
			float playerX = (playerScreen.x - halfW);
			float playerY = (playerScreen.y - halfH);

			halfW -= Margin.x;
			halfH -= Margin.y;

			float finalX, finalY;
			if (targetX <= -halfW)
			{
				//left
				float y = (-halfW - playerX) / deltaX;
				finalX = -halfW;
				finalY = playerY + y * deltaY;
			}
			else if (targetX > halfW)
			{
				//right
				float y = (halfW - playerX) / deltaX;
				finalX = halfW;
				finalY = playerY + y * deltaY;
			}
			else
			{
				// Inside the side bounds the target's own coordinates are used, and the top and
				// bottom check can still pull the point along the player line.
				finalX = targetX;
				finalY = targetY;
			}

			if (finalY <= -halfH)
			{
				float x = (-halfH - playerY) / deltaY;
				finalY = -halfH;
				finalX = playerX + x * deltaX;
			}
			else if (finalY > halfH)
			{
				float x = (halfH - playerY) / deltaY;
				finalY = halfH;
				finalX = playerX + x * deltaX;
			}

			tr.localPosition = new Vector3(finalX, finalY, 0) * m_Scale;

			deltaScreen.z = 0;
			// Depth is dropped so the rotation stays in the screen plane, turning the sprite's
			// down direction toward the target as seen from the player.
			tr.localRotation = Quaternion.FromToRotation(Vector3.down, deltaScreen);
		}
	}
}

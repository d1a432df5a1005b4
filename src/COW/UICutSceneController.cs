/*
 * Plays a texture-clipped mask transition centred on the local player's screen position. The mask
 * either shrinks onto the player (cut-in) or grows out from the player (cut-out). ShowCutIn and
 * ShowCutOut each kill any running DOTween sequence, store a one-shot callback and tween the
 * shared _cutInTweenValue. OnShowCutUpdate turns that value into the mask's clip region on every
 * tween update, and the matching completion handler clears the callback and then invokes it.
 * OnUIInit must run first, because it creates the view, caches the transform and sets the static
 * Instance that other code reaches this panel through.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using DG.Tweening;

namespace COW {


	public class UICutSceneController : UIBaseController {

		private UICutSceneView m_View = null;
		private Transform m_Transform;
		public static UICutSceneController Instance;

		public Texture2D textureMaskGeneral;
		public Texture2D textureMaskDead;

		private Vector3[] linesOriginPos;
		private UISprite[] cutLines;

		System.Action cutInSceneCallback;
		System.Action cutOutSceneCallback;

		/// <summary>
		/// Duration in seconds of both the cut-in and the cut-out tweens, passed as the last
		/// argument to DOTween.To.
		/// </summary>
		private static float CUT_SCENE_SPD = 0.5f;
		/// <summary>
		/// Smallest tween value; multiplied by 3200 in OnShowCutUpdate it gives a clip region 12.8
		/// units wide.
		/// </summary>
		private static float CUT_SCENE_MIN_SIZE = 0.004f;

		private const int CUT_ANIM_STATUS_IDLE = 0;
		private const int CUT_ANIM_STATUS_CUTIN = 1;
		private const int CUT_ANIM_STATUS_PAUSE = 2;
		private const int CUT_ANIM_STATUS_CUTOUT = 3;


		private Sequence _sequence;
		/// <summary>
		/// Shared by both tweens and OnShowCutUpdate as a size factor; the clip region's width and
		/// height are this value times 3200.
		/// </summary>
		private float _cutInTweenValue = 0;
		/// <summary>
		/// Fetched lazily from GameFacade on the first show call and kept afterwards, so later
		/// calls reuse the same player object.
		/// </summary>
		private Player _currentPlayer = null;

		public UICutSceneController() : base() { }
		
		public static ResourceID GetResourceID() {
			return ResourceIDDef.UICUTSCENE;
		}
		
		protected override void OnUIInit() {
			base.OnUIInit();			
			m_View = this.CreateView<UICutSceneView>();			
			m_Transform = this.transform;
			Instance = this;
			ChangeCutLabel("Namo Amitabha / Namo Amitabha / Namo Amitabha");
			// The panel starts hidden and becomes visible through ShowCutIn or OnUIOpen.
			this.gameObject.SetActive(false);
		}

		protected override void OnUIOpen() {
			gameObject.SetActive(true);			
		}

		public bool IsActive() {
			return gameObject.activeSelf;
		}
		
		/// <summary>
		/// Shrinks the mask from a factor of 1 (3200 units) to 0.004 (12.8 units) over
		/// CUT_SCENE_SPD seconds, starting after delayTime.
		/// </summary>
		public void ShowCutIn(Transform uiRoot, float time, System.Action callback = null, float delayTime = 0) {
			SyncTransform(uiRoot);
			this.gameObject.SetActive(true);
			if (_currentPlayer == null) {
				_currentPlayer = GameFacade.CurrentLocalPlayer();
			}
			if(_currentPlayer != null) {
				// A dead player gets the dead mask texture. If the chosen texture field is null,
				// the mask keeps whatever clip texture it already had.
				if(_currentPlayer.IsDead) {
					if(textureMaskDead != null) {
						this.m_View.CutSceneMask.clipTexture = textureMaskDead;
					}
				}
				else {
					if(textureMaskGeneral != null) {
						this.m_View.CutSceneMask.clipTexture = textureMaskGeneral;
					}
				}
			}

			// Killing the old sequence stops two tweens from writing _cutInTweenValue at once; the
			// killed tween's OnComplete does not run.
			if(_sequence != null) {
				_sequence.Kill();
			}
			cutInSceneCallback = callback;
			_sequence = DOTween.Sequence();
			// The start value is set before the tween is built, so the first update reads a full
			// 3200-unit region.
			_cutInTweenValue = 1f;
			_sequence.Append(DOTween.To(
				delegate() {
					return _cutInTweenValue;
				},
				delegate(float x)
				{
					_cutInTweenValue = x;
				},
				UICutSceneController.CUT_SCENE_MIN_SIZE, 
				UICutSceneController.CUT_SCENE_SPD
				)
				.SetDelay(delayTime).OnUpdate(OnShowCutUpdate).OnComplete(OnShowCutInComplete)
				);
			// Stops any coroutine on this component, such as DelayCallback, so it cannot hide the
			// panel or fire a callback mid-transition.
			this.StopAllCoroutines();
		}

		/// <summary>
		/// Reverse of ShowCutIn: the tween goes from 0.004 to 1.1, so the region grows from 12.8 to
		/// 3520 units. It always uses the general mask texture and does not activate the panel's
		/// own GameObject.
		/// </summary>
		public void ShowCutOut(Transform uiRoot, float time, System.Action callback, float delayTime = 0 ) {
			SyncTransform(uiRoot);
			if (_currentPlayer == null) {
				_currentPlayer = GameFacade.CurrentLocalPlayer();
			}
			m_View.CutSceneMask.clipTexture = textureMaskGeneral;
			this.m_View.CutSceneMask.gameObject.SetActive(true);
			
			if(_sequence != null) {
				_sequence.Kill();
			}
			cutOutSceneCallback = callback;
			_sequence = DOTween.Sequence();
			_cutInTweenValue = UICutSceneController.CUT_SCENE_MIN_SIZE;
			_sequence.Append(
				DOTween.To(
					delegate() {
						return _cutInTweenValue;
					},
					delegate(float x)
					{
						_cutInTweenValue = x;
					},
					1.1f, 
					UICutSceneController.CUT_SCENE_SPD)
				.SetDelay(delayTime).OnUpdate(OnShowCutUpdate).OnComplete(OnShowCutOutComplete));
			
			this.StopAllCoroutines();
		}

		private void OnShowCutUpdate() {
			float _pX = 0;
			float _pY = 0;
			
			if(_currentPlayer != null) {
				
				
				Vector3 tempV = 	( GameFacade.GetLocalCamera().WorldToScreenPoint(_currentPlayer.Position));
				// Converts the player's screen position into offsets from the screen centre. For
				// example, with a 1920x1080 screen and the player at (960, 540), this gives (0,
				// 80).
				_pX = tempV.x - Screen.width/2 ;
				_pY = tempV.y -  Screen.height/2  +80;
			}
			this.m_View.CutSceneMask.gameObject.SetActive(true);
			// An exact zero would collapse the region, so a 0.01 square is used in that case.
			if(_cutInTweenValue == 0) {
				m_View.CutSceneMask.baseClipRegion = new Vector4(_pX, _pY, 0.01f, 0.01f);
			}
			else {
				// Example: a value of 0.5 gives a 1600 by 1600 region centred on (_pX, _pY).
				m_View.CutSceneMask.baseClipRegion = new Vector4(_pX, _pY, _cutInTweenValue  * 3200, _cutInTweenValue * 3200);
			}
		}
		private void OnShowCutInComplete() {

			if(cutInSceneCallback != null) {
				// The field is cleared before the call, so a callback that starts a new transition
				// can store its own callback without it being wiped.
				System.Action callback = cutInSceneCallback;
				cutInSceneCallback = null;
				callback();
			}
		}	
		private void OnShowCutOutComplete() {
			// The mask is hidden before the callback runs, so the callback sees the scene with the
			// mask already gone.
			this.m_View.CutSceneMask.gameObject.SetActive(false);
			if(cutOutSceneCallback != null) {
				System.Action callback = cutOutSceneCallback;
				cutOutSceneCallback = null;
				callback();
			}
		}


		/// <summary>
		/// Copies the given root's world position and rotation, plus its local scale, onto this
		/// panel.
		/// </summary>
		private void SyncTransform(Transform uiRoot) {
			m_Transform.position = uiRoot.position;
			m_Transform.rotation = uiRoot.rotation;
			m_Transform.localScale = uiRoot.localScale;
		}

		private void TweenMaskAlpha(float time, float start, float end) {
		}

		/// <summary>
		/// Waits the given number of seconds, optionally deactivates the panel, and then invokes
		/// the callback if there is one.
		/// </summary>
		IEnumerator DelayCallback(float time, System.Action callback, bool inactiveSelf) {
			yield return new WaitForSeconds(time);
			if(inactiveSelf) {
				this.gameObject.SetActive(false);
			}
			if(callback != null) {
				callback();
			}
		}

		/// <summary>
		/// Writes the same text into every UILabel found under this panel.
		/// </summary>
		private void ChangeCutLabel(string txt){
			UILabel[] labels = GetComponentsInChildren<UILabel> ();
			for(int i=0;i<labels.Length;i++){
				labels[i].text = txt;
			}
		}
	}

}

/*
 * Shows an actor as a sprite cut from the shared actor atlas, on a front or a back renderer
 * depending on the grass-back flag. Actor3D22DMgr supplies the UV rectangle, scale, actor and
 * facing. Each Update advances any fade and pushes the UV offset and tint to the active renderer
 * through a MaterialPropertyBlock. Unless Tweaking is set, Update then pins the sprite to the
 * parent position plus a cached offset, at a cached rotation. Awake must run first, and Update
 * needs SetActor to have been called.
 */
using UnityEngine;

namespace COW
{
	internal class ActorSpriteSetup : MonoBehaviour
	{
		private static bool m_atlasSet = false;
		
		private EntityRenderRotation m_actor;
		
		public Renderer RendererFront;
		public Renderer RendererBack;

		private Vector4 m_atlasUVOffset = Vector4.zero;
		private Vector3 m_cacheOffset = Vector3.zero;
		private MaterialPropertyBlock m_spriteMatProps;
		private Quaternion m_cacheRotation;
		private Transform m_parentTF;
		private Transform m_cachedTF;
        public bool Tweaking;

        Quaternion m_oldRotation;

		public void SetActor(EntityRenderRotation actor)
		{
			m_actor = actor;
		}
		
		public bool IsRenderer(Renderer renderer)
		{
			return RendererFront == renderer || RendererBack == renderer;
		}
		
		public Vector4 AtlasUVOffset{set{m_atlasUVOffset = value;} get{return m_atlasUVOffset;}}

		private void SetVisible(bool visible)
		{
			if (m_grassBack)
			{
				if (RendererBack != null)
					RendererBack.enabled = visible;
			}
			else
			{
				if (RendererFront != null)
					RendererFront.enabled = visible;
			}
		}
		
		/// <summary>
		/// The back renderer starts hidden. When both renderers exist, m_oldScale ends up holding
		/// the back renderer's scale, and both are later scaled from it.
		/// </summary>
		void Awake()
		{
			if (RendererFront != null)
			{
				RendererFront.enabled = true;
				m_oldScale = RendererFront.transform.localScale;
			}

			if (RendererBack != null)
			{
				RendererBack.enabled = false;
				m_oldScale = RendererBack.transform.localScale;
			}

			m_cachedTF = transform;
			m_parentTF = m_cachedTF.parent;
			m_oldRotation = m_cachedTF.localRotation;
            m_oldOffset = m_cachedTF.localPosition;
			m_spriteMatProps = new MaterialPropertyBlock();
            m_curAlpha = m_tintColor.w;
		}

		Vector3 m_oldScale = Vector3.zero;
        Vector3 m_oldOffset = Vector3.zero;

		/// <summary>
		/// Restores the base state: visible, not fading, tint alpha 0.5, base scale, and the local
		/// transform captured in Awake.
		/// </summary>
		public void Reset()
		{
            SetVisible(true);

			// fade
			m_fadeState = 0;
            m_updateTint = true;

            if (RendererFront != null)
			{
				RendererFront.transform.localScale = m_oldScale;
			}

			if (RendererBack != null)
			{
				RendererBack.transform.localScale = m_oldScale;
			}

            m_tintColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            m_curAlpha = m_tintColor.w;

            m_cachedTF.localRotation = m_oldRotation;
            m_cachedTF.localPosition = m_oldOffset;
		}

		public void SetScale(float xScale, float yScale)
		{
			if (RendererFront != null)
			{
				RendererFront.transform.localScale = new Vector3(m_oldScale.x * xScale, m_oldScale.y * yScale, m_oldScale.z );
			}

			if (RendererBack != null)
			{
				RendererBack.transform.localScale = new Vector3(m_oldScale.x * xScale, m_oldScale.y * yScale, m_oldScale.z );
			}
		}

		void Update()
		{
			UpdateAlpha(Time.deltaTime);
            UpdateMaterialProperties();
            
            if (Tweaking)
				return;

            m_cachedTF.rotation = m_cacheRotation;
            if (m_actor.Owner.IsFlying)
            {
                m_cachedTF.position = m_parentTF.position + m_cacheOffset + m_actor.GetBoundsOffset();
            }
            else
            {
                m_cachedTF.position = m_parentTF.position + m_cacheOffset;
            }
		}

		/// <summary>
		/// Turns the sprite to the camera's y angle and caches that rotation for Update. The offset
		/// is reset to its Awake value, and z is mirrored only when scene rotation is on and the
		/// local team is Team2.
		/// </summary>
		public void InitFacing()
		{
			float cameraAngle = GameFacade.GetCameraRotYAngle();
			Vector3 localEu = m_cachedTF.localEulerAngles;
			localEu.y = cameraAngle;
			m_cachedTF.localEulerAngles = localEu;
			m_cacheRotation = m_cachedTF.localRotation;

			m_cacheOffset = m_oldOffset;
			bool bRotated = false;
			GameModeConfig gameConfig = GameFacade.GetGameConfig();
			if(gameConfig.RotateScene == false)
				return;
				
			if(GameFacade.LocalTeamID() == ETeamID.Team2)
			{
				bRotated = true;
			}

			if (bRotated)
			{
				m_cacheOffset.z *= -1;
			}
		}

		/// <summary>
		/// Outside a fade, the new alpha applies at once. During a fade only the target moves, so a
		/// fade in ends at the new value.
		/// </summary>
		public void SetTransparent(bool trans)
		{
			float alpha = 0.5f;
			if(trans)
			{
				alpha = MinFadeAlpha;
			}
			
			if(m_tintColor.w == alpha)
				return;
			
			if (m_fadeState == 0)
				m_curAlpha = alpha;

			m_tintColor.w = alpha;
			m_updateTint = true;
		}

		/// <summary>
		/// A fade starts from the current alpha. Fading out hides the sprite and the actor only
		/// once alpha reaches zero.
		/// </summary>
		public void BeginFade(bool fadein)
		{
			if (fadein)
			{
				m_fadeState = 1;
				SetVisible(true);
				m_actor.SetVisible(true);
			}
			else
			{
				m_fadeState = 2;
			}
		}

		public float MinFadeAlpha = 0.3f;
		public float FadeSpeed = 1.5f;
		private int m_fadeState = 0;
		private float m_curAlpha;
		private bool m_updateTint = false;

		Vector4 m_tintColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

		/// <summary>
		/// State 1 raises alpha by FadeSpeed per second up to the target: from 0 to 0.5 at 1.5 per
		/// second takes a third of a second. State 2 lowers alpha to 0. Both return to state 0 when
		/// done.
		/// </summary>
		private void UpdateAlpha(float deltaTime)
		{
			if (m_fadeState == 1)
			{
				m_curAlpha += FadeSpeed * deltaTime;
				if (m_curAlpha > m_tintColor.w)
				{
					m_curAlpha = m_tintColor.w;
					m_fadeState = 0;
				}
				m_updateTint = true;
			}
			else if (m_fadeState == 2) // 淡出
			{
				m_curAlpha -= FadeSpeed * deltaTime;
				if (m_curAlpha < 0)
				{
					m_curAlpha = 0;
					m_fadeState = 0;
					SetVisible(false);
					m_actor.SetVisible(false);
				}
				m_updateTint = true;
			}
		}

		public void SetGrassBack(bool back)
		{
			if (m_grassBack == back)
				return;

			if (back)
			{
				if (RendererBack != null)
					RendererBack.enabled = true;
				if (RendererFront != null)
					RendererFront.enabled = false;
			}
			else
			{
				if (RendererBack != null)
					RendererBack.enabled = false;
				if (RendererFront != null)
					RendererFront.enabled = true;
			}
			
			m_grassBack = back;
		}

		/// <summary>
		/// The static flag means the global atlas texture is set only once, until ResetAtlas clears
		/// the flag.
		/// </summary>
		static void SetAtlas()
		{
			if (m_atlasSet)
				return;

			Shader.SetGlobalTexture("_AtlasTex", Actor3D22DMgr.instance.ActorAtlas);
			m_atlasSet = true;
		}

		public static void ResetAtlas()
		{
			if (m_atlasSet)
				m_atlasSet = false;
		}

		protected bool m_grassBack = false;

		/// <summary>
		/// The UV offset is written every frame, but the tint only when it has changed. The block
		/// keeps the last tint, so reapplying the block each frame preserves it.
		/// </summary>
		private void UpdateMaterialProperties()
		{
			m_spriteMatProps.SetVector("_uvOffset", m_atlasUVOffset);

			if (m_updateTint)
			{
				Vector4 tint = m_tintColor; 
				tint.w = m_curAlpha;
				m_spriteMatProps.SetVector("_TintColor", tint);
				m_updateTint = false;
			}

			if (m_grassBack)
			{
				if (RendererBack != null)
					RendererBack.SetPropertyBlock(m_spriteMatProps);
			}
			else
			{
				if (RendererFront != null)
					RendererFront.SetPropertyBlock(m_spriteMatProps);
			}
		}
	}
}

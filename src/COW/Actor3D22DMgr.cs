/*
 * Packs 2D sprites of actors into one render texture. The attached camera draws actors with a
 * replacement shader into an atlas sized to the screen aspect, and each registered actor gets a
 * rectangular slot in it. RegisterActor finds a slot, gives its position to the actor for the
 * atlas camera, and gives the slot UVs and world size to the ActorSpriteSetup. m_ActorList and
 * m_spritInfoList are parallel lists kept at matching indices in slot order. Init must run first,
 * with the follow camera and resource manager ready.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using TsiU;

namespace COW
{
	internal class Actor3D22DMgr : MonoBehaviour
	{
		public static Actor3D22DMgr instance;
		static string ShadowShaderName = "BS/Actor2D";
		static string ShaderTypeTag = "RenderType";
		public static int Width = 2048;
		public static int Height = 2048;
		
		private Dictionary<EntityRenderRotation, SpriteInfo> m_actors;

		private struct SpriteInfo
		{
			public int u;
			public int v;
			public int width;
			public int height;

			public SpriteInfo(int _u, int _v, int _width, int _height)
			{
				u = _u;
				v = _v;
				width = _width;
				height = _height;
			}
		}

		private List<EntityRenderRotation> m_ActorList;
		private List<SpriteInfo> m_spritInfoList;
		
		private Camera m_3DCamera;
		private Shader m_3DShader;
		private RenderTexture m_actorAtlas;

		[HideInInspector]
		private int m_maxAtlasWidth = 350;
		[HideInInspector]
		private int m_maxAtlasHeight = 350;
		private Vector2 m_tex2WorldScale = Vector2.one;
		private float m_3D22DScale = 1f;
		private float m_landscapeRate = 1f;
		private float m_screenScale = 1f;

        public readonly int StandardScreenSize = 1920;
		
		public int GetMaxAtlasHeight()
		{
			return m_maxAtlasHeight;
		}
		
		public RenderTexture ActorAtlas{get{return m_actorAtlas;}}

		public Transform CachedTransform;

		void Start()
		{
			instance = this;
			Init();
		}
		
		int Next2Power(float src)
		{
			float log = Mathf.Ceil(Mathf.Log(src)/Mathf.Log(2));
			return (int)Mathf.Pow(2, log);
		}
		
		public void Init()
		{
			CachedTransform = transform;
			if(m_ActorList!=null)
				m_ActorList.Clear();
			else
				m_ActorList = new List<EntityRenderRotation>();
			if(m_spritInfoList!=null)
				m_spritInfoList.Clear();
			else
				m_spritInfoList = new List<SpriteInfo>();
			
			m_3DCamera = GetComponent<Camera>();
			m_3DShader = Shader.Find(ShadowShaderName);
			m_3DCamera.SetReplacementShader(m_3DShader, ShaderTypeTag);
			
			// The long side of the atlas is 2048 and the short side follows the screen aspect: a
			// 1920x1080 screen gives 2048x1152, and a 1080x1920 screen gives 1152x2048.
			Width = Height = 2048;
			float aspect = (float)Screen.width/Screen.height;
			float standardSize = Screen.height;
			if (aspect > 1f)
			{
				Width = Height;
				Height = (int)(Width/aspect);
				standardSize = Screen.width;
			}
			else
			{
				Width = (int)(aspect*Height);
			}

			m_screenScale = standardSize/StandardScreenSize;
			
			m_actorAtlas = new RenderTexture(Width, Height, 16);
			m_actorAtlas.Create();
			m_actorAtlas.filterMode = FilterMode.Point;
			m_3DCamera.targetTexture = m_actorAtlas;
			
			GameObject prefab = TSingleton<SolneZa.ResourceManager>.instance.GetResource(ResourceIDDef.INGAME_ACTOR_SPRITE, false) as GameObject;
			Renderer[] renderers = prefab.GetComponentsInChildren<Renderer>();
			foreach(Renderer renderer in renderers)
			{
				renderer.sharedMaterial.SetTexture("_AtlasTex", m_actorAtlas);
			}
			
			// hard code...
			m_landscapeRate = GameFacade.GetGameConfig().PortraitViewSize/GameFacade.GetGameConfig().LandscapeViewSize;
			
			// Projects two world points one unit apart on x and z through the follow camera. The
			// inverse of their screen distance converts atlas pixels to world units, with the
			// screen y distance feeding x and the x distance feeding y.
			Vector3 worldPoint = new Vector3(0,0,0);
			Vector3 worldPoint2 = new Vector3(1,0,1);
			worldPoint = FollowCamera.instance.Cam.WorldToScreenPoint(worldPoint);
			worldPoint2 = FollowCamera.instance.Cam.WorldToScreenPoint(worldPoint2);
			Vector3 offset = worldPoint2 - worldPoint;
			offset.z = 0;
			m_tex2WorldScale = new Vector2(1f/offset.y, 1f/offset.x);
			m_tex2WorldScale *= 1f/m_landscapeRate;

			// This is the ratio of screen height to atlas height, for example 1080 / 1152 =
			// 0.9375. Screens larger than the standard enlarge the world scale and shrink this
			// ratio. Smaller screens cut the slot cap instead: a long side of 960 gives 350 * 0.5
			// = 175.
			m_3D22DScale = (float)Screen.height/Height;
			if (m_screenScale > 1f)
			{
				m_tex2WorldScale *= m_screenScale;
				m_3D22DScale *= (1f/m_screenScale);
			}
			else
			{
                m_maxAtlasWidth  = (int)(m_maxAtlasWidth * m_screenScale);
                m_maxAtlasHeight = (int)(m_maxAtlasHeight * m_screenScale);
			}
		}
		
		/// <summary>
		/// Walks the slots in order, trying to place the new one to the right of each. If that spot
		/// would start at or before the next slot's row and end left of the next slot's u, the new
		/// slot is inserted into that gap. Otherwise the new slot lands after the last slot. An
		/// empty list yields (0, 0). Returning false leaves both lists unchanged.
		/// </summary>
		private bool addIntoList(EntityRenderRotation actor, int atlasWidth, int atlasHeigth, out int outU, out int outV)
		{
			outU = 0;
			outV = 0;
			int index = 0;
			for(; index < m_ActorList.Count; ++index)
			{
				outU = m_spritInfoList[index].u + m_spritInfoList[index].width;
				outV = m_spritInfoList[index].v;
				
				// With Width 2048 and slots 350 wide, a candidate after a slot at u 1750 would end
				// at 1750 + 350 = 2100, so it wraps to u 0, v 350.
				if(outU+atlasWidth >= Width)
				{
					outU = 0;
					outV = outV + atlasHeigth;
				}
				
				if(index!=m_ActorList.Count-1)
				{
					if(outV <= m_spritInfoList[index+1].v)
					{
						if(outU+atlasWidth < m_spritInfoList[index+1].u)
						{
							++index;
							break;
						}
					}
				}
			}
			
			// The whole slot must fit above the bottom edge of the atlas.
			if(outV + atlasHeigth > Height)
				return false;
				
			SpriteInfo spInfo = new SpriteInfo(outU, outV, atlasWidth, atlasHeigth);
			m_ActorList.Insert(index, actor);
			m_spritInfoList.Insert(index, spInfo);
			
			return true;
		}
		
		/// <summary>
		/// Slot height is always m_maxAtlasHeight. Only the width comes from the actor: it is
		/// shrunk on screens below the standard size and capped at m_maxAtlasWidth.
		/// </summary>
		public bool RegisterActor(EntityRenderRotation actor, ActorSpriteSetup actorSpriteSetup)
		{
			int atlasWidth = actor.AtlasWidth;
			if (m_screenScale < 1f)
			{
				atlasWidth = (int)(atlasWidth * m_screenScale);
			}
			atlasWidth = Mathf.Min(atlasWidth, m_maxAtlasWidth);
			int atlasHigth = m_maxAtlasHeight;
			float outXf = 0f;
			float outYf = 0f;
			int outX = 0;
			int outY = 0;
			if(addIntoList(actor, atlasWidth, atlasHigth, out outX, out outY))
			{
				outXf = outX;
				outYf = outY;
			}
			else
				return false;
			
			//from 0 to 1
			Vector4 uv = Vector4.zero;
			uv.x = (float)atlasWidth/Width;
			uv.y = (float)atlasHigth/Height;
			uv.z = outXf/Width;
			float hightOffset = actor.AtlasHeightOffset * atlasHigth;
			uv.w = (outYf-hightOffset)/Height;

			//camera space
			outXf = (outXf+ 0.5f*atlasWidth)/Width * 2f - 1f;
			outYf = (outYf+0.5f*atlasHigth-hightOffset)/Height * 2f - 1f;
			
			actor.AtlasPosition = new Vector3(outXf, -outYf, 0f);
			actor.AtlasScale = m_3D22DScale*Vector3.one;
			actor.InitFacing();
			
			actorSpriteSetup.AtlasUVOffset = uv;
			actorSpriteSetup.SetScale(atlasWidth*m_tex2WorldScale.x, atlasHigth*m_tex2WorldScale.y);
			actorSpriteSetup.SetActor(actor);
			actorSpriteSetup.InitFacing();
			
			return true;
		}

		public void UnregisterActor(EntityRenderRotation actor)
		{
			int index = m_ActorList.IndexOf(actor);
			if(index >= 0)
			{
				m_ActorList.RemoveAt(index);
				m_spritInfoList.RemoveAt(index);
			}
		}
	}

}

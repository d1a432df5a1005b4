/*
 * Turns its camera into a shadow pass. At Start it renders into a render texture at half the
 * screen size, using the "BS/Dynamic Shadow" replacement shader keyed on RenderType. It also
 * publishes the shadow weight and the texture's inverse resolution as global shader values. After
 * each render, the texture is bound globally as _ScreeSM for other shaders to read.
 */
using UnityEngine;

namespace COW {
public class ShadowSetup : MonoBehaviour {
	private Camera m_shadowCamera;
	private Shader m_shadowShader;
	private RenderTexture m_screenSM;

    private static string ShadowShaderName = "BS/Dynamic Shadow";
    private static string ShaderTypeTag = "RenderType";

	public Color ShadowWeight = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	// Use this for initialization
	void Start () {
		//阴影相机
		m_shadowCamera = GetComponent<Camera>();
		//阴影shader
		m_shadowShader = Shader.Find(ShadowShaderName);
		//分辨率
		float resX = Screen.width * 0.5f;
		float resY = Screen.height * 0.5f;
		//创建阴影RT
        m_screenSM = new RenderTexture((int)resX, (int)resY, 0);
		m_screenSM.filterMode = FilterMode.Bilinear;
		m_screenSM.Create();
		m_shadowCamera.targetTexture = m_screenSM;
		//分辨率缩放值
		Vector4 inv_res = Vector4.zero;
		// For example, a 1920x1080 screen gives a 960x540 texture and inverse values of 1/960 and
		// 1/540.
		inv_res.x = 1 / resX;
		inv_res.y = 1 / resY;
		//设置rendertype为无光影的pass
		m_shadowCamera.SetReplacementShader(m_shadowShader, ShaderTypeTag);
		//全局shader变量
		Shader.SetGlobalVector("_shadowWeight", ShadowWeight);
		Shader.SetGlobalVector("_ScreenSM_InvRes", inv_res);
	}

	void OnPostRender()
	{
		if (m_screenSM != null) {
			Shader.SetGlobalTexture("_ScreeSM", m_screenSM);
		}
	}

}
}

/*
 * Times one full-screen effect and supplies its material inputs. StartEffect records the start
 * time and picks a rotation and flip vector. GetEffectWeight then gives a strength over time,
 * taken either from a curve or from fade in, hold and fade out, and GetEffectColor places that
 * strength in the tint's alpha. GetEffectEnd sets the end flag once all three durations have
 * passed. ScreenEffectPlayer reads these values every frame while the effect runs.
 */
using UnityEngine;

public class ScreenEffect : MonoBehaviour {
	public EScreenEffect EffectType;			//效果类型
	public float FadeInTime;					//渐入时间
	public float StableTime;					//保持时间
	public float FadeOutTime;					//渐出时间
	public enum ERotationType{
		Fixed,				//固定的方向
		BasedOnOrientation,	//基于屏幕方向
		Random,				//随机的方向
	};
	public ERotationType RotationType;			//法线贴图的方向
	public Texture MaskTexture;					//蒙版纹理
	public Material EffectMat;					//效果材质
	public Color TintColor = Color.red;			//颜色
	protected float m_startTime;				//开始时间
	protected bool m_effectEnd = true;				//效果结束
	/// <summary>
	/// x and y hold the cosine and sine of the rotation, and z and w hold ±1 flips.
	/// </summary>
	protected Vector4 m_cos_sin_s_s = Vector4.one;//旋转数据

	public bool UsingCurve;						//使用曲线
	public AnimationCurve AnimationCurve;		//动画曲线
	/// <summary>
	/// 开始效果
	/// </summary>
	public void StartEffect(){
		//开始效果
		m_startTime = Time.timeSinceLevelLoad;
		m_effectEnd = false;//标识效果开始
		//计算旋转
		switch (RotationType) {
		case ERotationType.BasedOnOrientation:
			//基于屏幕方向
			m_cos_sin_s_s = new Vector4(0,1,-1,1);
			break;
		case ERotationType.Random:
			//随机方向
			int rotateTime = Random.Range(0,3);
			m_cos_sin_s_s.x = Mathf.Cos(Mathf.PI/2*rotateTime);
			m_cos_sin_s_s.y = Mathf.Sin(Mathf.PI/2*rotateTime);

			// Range(0, 2) gives 0 or 1, which maps to -1 or 1.
			m_cos_sin_s_s.z = Random.Range(0, 2) * 2 - 1;
			m_cos_sin_s_s.w = Random.Range(0, 2) * 2 - 1;
			break;
		default:
			m_cos_sin_s_s = new Vector4(1,0,1,1);//固定的方向，固定的缩放
			break;
		}
	}
	/// <summary>
	/// 获取当前效果权重
	/// </summary>
	/// <returns></returns>
	public float GetEffectWeight(){
		float deltaTime = Time.timeSinceLevelLoad - m_startTime;

		if (UsingCurve) {
			// The curve is sampled at the elapsed seconds, while GetEffectEnd still uses the three
			// durations rather than the curve's length.
			return AnimationCurve.Evaluate(deltaTime);
		}

		if (deltaTime < FadeInTime)//渐入
			return Mathf.Lerp(0, 1, deltaTime/ FadeInTime);
		else if (deltaTime < FadeInTime + StableTime)//保持强度
			return 1;
		// For example, with fade-in 0.2, stable 0.5 and fade-out 0.3, the weight is 0.5 at 0.1 s,
		// 1 at 0.4 s and 0.5 at 0.85 s. Lerp clamps, so the weight stays 0 after the fade-out.
		return Mathf.Lerp(1, 0, (deltaTime - FadeInTime - StableTime) / FadeOutTime);//渐出
	}

	/// <summary>
	/// 获取当前颜色
	/// </summary>
	/// <returns></returns>
	public Color GetEffectColor()
	{
		float effectWeight = GetEffectWeight();
		Color res = TintColor;
		res.a = effectWeight;
		return res;
	}

	/// <summary>
	/// 获取旋转sin cos值
	/// </summary>
	/// <returns></returns>
	public Vector4 GetRotation()
	{
		return m_cos_sin_s_s;
	}

	/// <summary>
	/// 是否结束
	/// </summary>
	/// <returns></returns>
	public bool GetEffectEnd(){
		if (m_effectEnd) {
			return true;
		}

		float deltaTime = Time.timeSinceLevelLoad - m_startTime;
		// Once the durations have passed, the flag stays set until the next StartEffect.
		if (deltaTime >= FadeInTime + StableTime + FadeOutTime) {
			m_effectEnd = true;
			return true;
		}

		return false;
	}
}

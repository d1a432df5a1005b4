/*
 * Collects the ScreenEffect components under this object by effect type at Awake, keeping the
 * first one found for each type, and starts them on request. After each camera render, every
 * effect still running is drawn in type order by blitting its mask texture through its material.
 * The material's tint color and rotation are refreshed before each draw. When
 * GameFacade.enableShow2DAtlas is set, the actor atlas is also blitted to the screen.
 */
using UnityEngine;
using System.Collections.Generic;

namespace COW {
public class ScreenEffectPlayer : MonoBehaviour {
	private Dictionary<EScreenEffect, ScreenEffect> m_effectList = new Dictionary<EScreenEffect, ScreenEffect>();

	void Awake() {
		//获取所有自身节点下的所有屏幕效果
		ScreenEffect[] screenEffectComponents = GetComponentsInChildren<ScreenEffect>();
		for (int i = 0; i < screenEffectComponents.Length; i++) {
			//检查是否已经存在
			if (m_effectList.ContainsKey(screenEffectComponents[i].EffectType))
				continue;
			//添加到字典
			m_effectList.Add(screenEffectComponents[i].EffectType, screenEffectComponents[i]);
		}
	}

	/// <summary>
	/// 开始屏幕效果
	/// </summary>
	/// <param name="type"></param>
	public void StartEffect(EScreenEffect type)
	{
		if (m_effectList.ContainsKey(type))
			m_effectList[type].StartEffect();
	}

	public void StartEffect(EScreenEffect type, float time)
	{
		if (m_effectList.ContainsKey(type))
        {
			// The new stable time stays on the component and also applies to later starts.
			m_effectList[type].StableTime = time;
            m_effectList[type].StartEffect();
        }												   
	}

	//屏幕效果后处理
	void OnPostRender()
	{
        // Effect types outside the range OnDamaged to Max are never drawn.
        for (EScreenEffect type = EScreenEffect.OnDamaged; type < EScreenEffect.Max; ++type)
        {
            if (m_effectList.ContainsKey(type) && !m_effectList[type].GetEffectEnd()) {
                if (m_effectList[type].EffectMat != null){
                    m_effectList[type].EffectMat.SetColor("_TintColor", m_effectList[type].GetEffectColor());
                    m_effectList[type].EffectMat.SetVector( "_TexRotation",  m_effectList[type].GetRotation());
                }                  
                Graphics.Blit(m_effectList[type].MaskTexture, m_effectList[type].EffectMat);
            }
        }

        if(GameFacade.enableShow2DAtlas) {
            Graphics.Blit(Actor3D22DMgr.instance.ActorAtlas, null as RenderTexture);
        }
	}
}
}

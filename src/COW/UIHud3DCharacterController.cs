/*
 * Fills a character info panel for the local player: HP, SP, level, nickname, user id, experience,
 * four skill bars and a 3D preview model. OnUIInit moves the model group under the NGUI root and
 * remembers the view's placeholder model. OnUIOpen calls UpdatePlayerInfo, which takes a pooled
 * hero model, puts it where the current model stands, applies the login avatar's clothes and
 * colours, and hides the model it replaces. OnUIDestory destroys the moved group and hands the
 * pooled model back through ReusableObject.Recycle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SolneZa;
using TsiU;
using Winter;

namespace COW {
	public class UIHud3DCharacterController :UIBaseController {
		
		private Hud3DCharacterView m_View = null;
		private GameObject item3DModelGroup;
		/// <summary>
		/// Starts as the view's placeholder model and becomes the pooled model after each update;
		/// it supplies the pose the next model copies.
		/// </summary>
		private GameObject currentModel;
		/// <summary>
		/// The model taken from the pool; OnUIDestory reads it to recycle it, so UpdatePlayerInfo
		/// must have run first.
		/// </summary>
		private GameObject mCharacterModel;
		private Player _currentPlayer;
		
		public UIHud3DCharacterController() : base() {}
		
		public static ResourceID GetResourceID() { return ResourceIDDef.UIHUD3DCHARACTER; }
		
		protected override void OnUIInit() {
			base.OnUIInit ();
			m_View = CreateView<Hud3DCharacterView> ();
			item3DModelGroup = m_View.group3DModel;
			
			if(item3DModelGroup != null)
			{
				// The group is moved under the NGUI root, so it no longer follows this panel's
				// hierarchy; for that reason OnUIDestory destroys it explicitly.
				GameObject root = NGUITools.GetRoot(item3DModelGroup.gameObject);
				item3DModelGroup.transform.parent = root.transform;
				currentModel = m_View.itemModel;
			}
		}
		
		protected override void OnUIOpen() {
			base.OnUIOpen ();
			initPlayerInfo ();
		}
		
		protected override void OnUIDestory() {
			GameObject.Destroy (item3DModelGroup);
			ReusableObject ro = mCharacterModel.GetComponent<ReusableObject>();
			if(ro != null) {
				ro.Recycle();
			}
			
			base.OnUIDestory ();
		}
		
		private void initPlayerInfo() {
			UpdatePlayerInfo ();
		}
		
		protected void UpdatePlayerInfo() {
			int level = GetCurrentPlayer ().SkillSet.GetSkillLevel (EPlayerSkillType.Character);
			m_View.currentHPLabel.text = GetCurrentPlayer ().CurHP.ToString () + "/" + GetCurrentPlayer ().MaxHP.ToString ();
			m_View.currentSPLabel.text = GetCurrentPlayer ().CurSP.ToString () + "/" + GetCurrentPlayer ().MaxSP.ToString ();
			m_View.lvLabel.text = level.ToString ();
			m_View.nicknameLabel.text = GetCurrentPlayer ().NickName;
			m_View.uidLabel.text = "UID: " + GameFacade.LocalPlayerUserID.ToString ();
			// The float cast avoids integer division. For example, 30 of 120 HP gives 0.25, not 0.
			m_View.hpBarSlider.value = GetCurrentPlayer ().CurHP / (float)GetCurrentPlayer ().MaxHP;
			m_View.spBarSlider.value = GetCurrentPlayer ().CurSP / (float)GetCurrentPlayer ().MaxSP;
			m_View.expBarSlider.value = GetCurrentPlayer ().SkillSet.GetLevelExpProgress ((int)EPlayerSkillType.Character, level);
			// The progress fraction is floored after scaling, so 0.456 shows as "45%".
			m_View.currentExpLabel.text = System.Math.Floor (GetCurrentPlayer ().SkillSet.GetLevelExpProgress ((int)EPlayerSkillType.Character, level) * 100).ToString ()+"%";
			
			int fruitLevel = GetCurrentPlayer ().SkillSet.GetSkillLevel (EPlayerSkillType.Fruit);
			int veggieLevel = GetCurrentPlayer ().SkillSet.GetSkillLevel (EPlayerSkillType.Veggies);
			int treeLevel = GetCurrentPlayer ().SkillSet.GetSkillLevel (EPlayerSkillType.Tree);
			int flowerLevel = GetCurrentPlayer ().SkillSet.GetSkillLevel (EPlayerSkillType.Flower);
			m_View.skillLvLabelFruit.text = "Lv." + fruitLevel.ToString ();
			m_View.skillLvLabelVeggies.text = "Lv." + veggieLevel.ToString ();
			m_View.skillLvLabelTree.text = "Lv." + treeLevel.ToString ();
			m_View.skillLvLabelFlower.text = "Lv." + flowerLevel.ToString ();
			m_View.fruitBarSlider.value = GetCurrentPlayer ().SkillSet.GetLevelExpProgress ((int)EPlayerSkillType.Fruit, fruitLevel);
			m_View.veggiesBarSlider.value = GetCurrentPlayer ().SkillSet.GetLevelExpProgress ((int)EPlayerSkillType.Veggies, veggieLevel);
			m_View.treeBarSlider.value = GetCurrentPlayer ().SkillSet.GetLevelExpProgress ((int)EPlayerSkillType.Tree, treeLevel);
			m_View.flowerBarSlider.value = GetCurrentPlayer ().SkillSet.GetLevelExpProgress ((int)EPlayerSkillType.Flower, flowerLevel);
			
			//3D模型
			List<HeroData> heroList = TsiU.TSingleton<ConfigDataManager>.instance.GetDataList<HeroData>();
			int index = 0;
			// Finds the first HeroData whose ID equals the player's HeroID; index is left on that
			// entry.
			for(; index < heroList.Count; index++)
			{
				if(heroList[index].GetID() == GetCurrentPlayer().HeroID)
				{
					break;
				}
			}
			mCharacterModel = TsiU.TSingleton<ResourceManager>.instance.PoolGetRes(heroList[index].ResShowModel, false) as GameObject;
			// World position and rotation are copied before reparenting, and assigning
			// transform.parent keeps the world pose. Local scale is copied afterwards, once the
			// model is under the container.
			mCharacterModel.transform.position = currentModel.transform.position;
			mCharacterModel.transform.rotation = currentModel.transform.rotation;
			mCharacterModel.transform.parent = m_View.modelContainer.transform;
			mCharacterModel.transform.localScale = currentModel.transform.localScale;
			
			TestAvatar avatar = mCharacterModel.GetComponent<TestAvatar>();
			UIModelLogin modelLogin = SolneZa.SingletonModule<UIModelManager>.instance.GetModel<UIModelLogin>();
			
			// The avatar's clothes and colours are applied only when both the body and face meshes
			// exist.
			if (avatar.bodyMesh != null && avatar.faceMesh != null) {
				ResourceID clothesMatID = Winter.FarmManager.instance.GetClothesMat(modelLogin.AvatarClothesID);
				Material curEquipMaterial = ResourceManager.instance.CreateResInstance<Material>(clothesMatID, null);
				avatar.changeCloth (curEquipMaterial);
				
				avatar.changeEyeColor (Winter.FarmManager.instance.GetEyeColor(modelLogin.AvatarEyeID));
				avatar.changeHairColor (Winter.FarmManager.instance.GetHairColor(modelLogin.AvatarHairID));
				avatar.changeSkinColor (Winter.FarmManager.instance.GetSkinColor(modelLogin.AvatarSkinID));
			}
			// On a later update, the earlier pooled model is currently shown, so it is hidden here
			// rather than recycled.
			if(currentModel != mCharacterModel)
			{
				currentModel.SetActive(false);
			}
			currentModel = mCharacterModel;
		}
		
		private Player GetCurrentPlayer()
		{
			// The player is looked up once and cached for every later call.
			if(this._currentPlayer == null)
			{
				this._currentPlayer = GameFacade.CurrentLocalPlayer();
			}
			return this._currentPlayer;
		}
	}
}

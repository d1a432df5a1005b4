/*
 * Runs a pet-naming dialog that shows a 3D model of the animal and enables the confirm button only
 * for a non-blank name. It reports the trimmed name, or a close request, through the game event
 * dispatcher. OnUIInit moves the model group to the UI root and records the starting model and its
 * layer, which show3DAnimal later replaces.
 */
using System.Collections.Generic;
using UnityEngine;
using TsiU;
using SolneZa;
using Winter;

namespace COW
{
	public class UIHudNamedPetController : UIBaseController
	{
		private HudNamedPetView m_View;

		private Texture2D  fullbg_general;
        private Texture2D  fullbg_namedpet;

        public static ResourceID GetResourceID()
        {
            return ResourceIDDef.UI_NAMEDPET;
        }

        override protected void OnUIInit()
        {
        	base.OnUIInit();
   
        	m_View = CreateView<HudNamedPetView>();

            item3DModelGroup = m_View.group3DModel;
            if (item3DModelGroup != null)
			{
			    GameObject root = NGUITools.GetRoot(item3DModelGroup.gameObject);
			    // After this reparenting the group is no longer under this UI's object, which is
			    // why OnUIDestory destroys it explicitly.
			    item3DModelGroup.transform.parent = root.transform;
			    currentModel = m_View.itemModel;
			    currentModelLayer = m_View.itemModel.layer;
			}

			m_View.BtnConfirm.SetVisible(false);

			EventDelegate.Add(m_View.nameInput.onChange , OnNameIptChange);
			EventDelegate.Add(m_View.BtnConfirm.onClick , OnConfirmBtnClick);
			EventDelegate.Add(m_View.BtnClose.onClick , OnCloseBtnClick);
			// Both handlers run on the same change, and this one is added second. Its trimmed
			// check therefore decides the button, hiding it for a whitespace-only name.
			EventDelegate.Add(m_View.nameInput.onChange , OnPetNameChanged);
			
		}

		override protected void OnUIOpen()
		{
			base.OnUIOpen();
	
		}

		override protected void OnUIDestory()
		{
			Destroy(item3DModelGroup);

			base.OnUIDestory();
		}


		
		public void show3DAnimal(ushort animalInteractID)
		{
			GameObject itemmodel = null;
			
			Dictionary<ushort, InteractEntityData> sDatas = InteractEntityManager.Instance().GetData();
            // An id missing from the dictionary makes this indexer throw.
            InteractEntityData def = sDatas[animalInteractID];

			// The model resource is looked up by name; for example, id 12 gives
			// INGAME_ANIMAL_SHOW_12.
			ResourceID  rid = ResourceManager.instance.GetResourceIDByName(typeof(ResourceIDDef), "INGAME_ANIMAL_SHOW_"+animalInteractID);
			itemmodel = (ResourceManager.instance.GetResource(rid, false) as GameObject);

	        if(itemmodel != null)
	        {
				// The new model takes the old one's position, rotation and scale, goes under the
				// model seat, and gets the old layer so it renders the same way; the old model is
				// then destroyed. If no resource is found, the current model stays.
				GameObject group3DModelNew = (GameObject)Instantiate(itemmodel,currentModel.transform.position,currentModel.transform.rotation);
				group3DModelNew.transform.parent = m_View.model_seat.transform;
				group3DModelNew.transform.localScale = currentModel.transform.localScale;
				
	   
				UIUtils.SetLayerRecursively(group3DModelNew, currentModelLayer);

				if(currentModel != group3DModelNew) 
					Destroy(currentModel);

				currentModel = group3DModelNew;
	        }
			
		}

		private string _lastIptTxt;
		public void setAnimalName(string nameTxt)
		{
			// Only a changed text updates the button, and an empty string hides it.
			if(_lastIptTxt != nameTxt)
			{
				_lastIptTxt = nameTxt;

				m_View.BtnConfirm.SetVisible(_lastIptTxt != string.Empty);
			}
		}

		private void OnNameIptChange()
		{
			setAnimalName(m_View.nameInput.value);
		}

		private void OnConfirmBtnClick()
		{
			// Sends the trimmed text, so surrounding spaces never reach the named-pet event.
			GameFacade.CurrentGameEventDispatcher().DispatchEvent((uint)EventID.PET_NAMED , m_View.nameInput.value.Trim());
		}

		private void OnCloseBtnClick()
		{
			
			GameFacade.CurrentGameEventDispatcher().DispatchEvent( (uint)EventID.TOGGLE_NAMEDPET);
		}

		private void OnPetNameChanged()
		{
			string str = m_View.nameInput.value.Trim();
			if(str.Length == 0 )
			{
				m_View.BtnConfirm.SetVisible(false);
			}else
			{
				m_View.BtnConfirm.SetVisible(true);
			}
		}

		private  void OnRandomNameBtnClick()
		{
			
			setAnimalName("RND:"+Random.Range(1,100));
		}

		private GameObject item3DModelGroup;
		private GameObject currentModel;
		private int currentModelLayer;
	}
}

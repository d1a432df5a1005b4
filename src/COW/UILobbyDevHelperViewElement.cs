/*
 * Character setup panel in the lobby. OnUIOpen initializes the eye, skin, hair and cloth choosers
 * and hooks both sex toggles to one handler. The handler stores the chosen sex in currentSex, then
 * runs the onSexChange delegates so listeners can read the new value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace COW {
    public class UILobbyDevHelperViewElement : UILobbyDevHelperView {

        public List<EventDelegate> onSexChange = new List<EventDelegate>();
        public int currentSex = 1; // male:1 female:2


        protected override void OnInit(Transform holder) {
            base.OnInit(holder);

        }

        private UIToggle _currentSexToggle;
        public void OnUIOpen() {
            eyeColorChoosen.Init();
            skinColorChoosen.Init();
            hairColorChoosen.Init();
            clothChoosen.Init();
            
            EventDelegate.Add(ToggleSexMale.onChange, OnSexChangeClick);
            EventDelegate.Add(ToggleSexFemale.onChange, OnSexChangeClick);
        }

        private void OnSexChangeClick() {
            // Only the toggle turning on is handled, so one switch runs onSexChange once rather
            // than for both the old and the new toggle.
            if (UIToggle.current.value) {
                if (UIToggle.current == ToggleSexMale) {
                    currentSex = 1;
                } else if (UIToggle.current == ToggleSexFemale) {
                    currentSex = 2;
                } else {
                    // A toggle that matches neither button sets 0.
                    currentSex = 0;
                }

                EventDelegate.Execute(onSexChange);
            }
        }
    }
}

using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// Put beside a UILabel: the label shows the text of StringID in the current language, set
    /// when the label starts and again whenever the language changes.
    /// </summary>
    public class LocComponent : MonoBehaviour
    {
        public string StringID;

        private void OnEnable()
        {
            LocManager.instance.AddComponent(this);
        }

        private void OnDisable()
        {
            LocManager.instance.RemoveComponent(this);
        }

        private void Start()
        {
            Process();
        }

        public void Process()
        {
            if (string.IsNullOrEmpty(StringID))
            {
                return;
            }
            UILabel label = GetComponent<UILabel>();
            if (label != null)
            {
                label.text = LocManager.instance.DoLoc(StringID);
            }
        }
    }
}

using UnityEngine;

namespace SolneZa
{
    /// <summary>
    /// The bindings of one screen (or list item): Init hands it the object holding the items (and
    /// the controller it belongs to, if any), and OnInit looks its widgets up there.
    /// </summary>
    public class UIBaseView
    {
        public void Init(UIBaseController InOwner, Transform InHolder)
        {
            OnInit(InHolder);
        }

        protected virtual void OnInit(Transform holder)
        {
        }
    }
}

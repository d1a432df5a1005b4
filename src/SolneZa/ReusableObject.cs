/*
 * Component that pooled instances carry: it stores their resource ID for the return trip and hands
 * them back to ResourceManager's pool, destroying them when the pool refuses.
 */
using UnityEngine;

namespace SolneZa
{
    public class ReusableObject : MonoBehaviour
    {
        public ResourceID ResID { get; set; }
      
        public virtual void Prepare()
        {

        }
        public void Recycle()
        {
            bool bok = ResourceManager.instance.PoolReturnRes(ResID, gameObject);
            if (!bok)
            {
                Destroy(gameObject);
            }
        }
    }
}

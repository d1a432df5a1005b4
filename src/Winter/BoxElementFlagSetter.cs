/*
 * On Start, copies IsAnimalSetFreeFacility onto every FurnitureHolder on this transform and all
 * its ancestors, not only the nearest one.
 */
using UnityEngine;

namespace Winter
{
  public class BoxElementFlagSetter : MonoBehaviour
  {
    public bool IsAnimalSetFreeFacility = false;

    // Use this for initialization
    void Start()
    {
      for (Transform parent = transform; parent != null; parent = parent.parent)
      {
        FurnitureHolder holder = parent.GetComponent<FurnitureHolder>();
        if (holder != null)
        {
          holder.IsAnimalSetFreeFacility = IsAnimalSetFreeFacility;
        }
      }
    }	
  }
}

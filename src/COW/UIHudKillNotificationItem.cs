using UnityEngine;

namespace COW
{
    /// <summary>
    /// One slot of the kill notification HUD (Item1 to Item3 of its prefab).
    /// </summary>
    public class UIHudKillNotificationItem : MonoBehaviour
    {
    }
}

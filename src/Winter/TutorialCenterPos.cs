/*
 * Declares a MonoBehaviour that has no members of its own.
 */
using UnityEngine;

namespace Winter {
    public class TutorialCenterPos : MonoBehaviour {
    }
}

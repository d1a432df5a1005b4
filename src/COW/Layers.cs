/*
 * Looks up Unity layer indices by their fixed layer names once and caches them in static fields,
 * then offers two checks that compare a raw layer index against them. Each property treats a
 * cached 0 as not yet resolved, so a layer that really sits at index 0 is looked up again on every
 * read. An unknown name gives -1 from LayerMask.NameToLayer, which is cached like any other value.
 */
using UnityEngine;
using Winter;

namespace COW
{
    public class Layers
    {
        private static int m_Layer_Scene = 0;
        private static int m_Layer_Static = 0;
        private static int m_Layer_Dynamic = 0;
        private static int m_Layer_Hero = 0;
        private static int m_Layer_Ally = 0;
        private static int m_Layer_Enemy = 0;
        private static int m_Layer_Pickup = 0;
        private static int m_Layer_Occluder = 0;
        private static int m_Layer_Water = 0;

        /// <summary>
        /// Resolved lazily on first read; the same zero-as-unset pattern repeats for every property
        /// below.
        /// </summary>
        public static int Scene { get { if (m_Layer_Scene == 0) { m_Layer_Scene = LayerMask.NameToLayer("Layer_Scene"); } return m_Layer_Scene; } }
        public static int Static { get { if (m_Layer_Static == 0) { m_Layer_Static = LayerMask.NameToLayer("Layer_Static"); } return m_Layer_Static; } }
        public static int Dynamic { get { if (m_Layer_Dynamic == 0) { m_Layer_Dynamic = LayerMask.NameToLayer("Layer_Dynamic"); } return m_Layer_Dynamic; } }
        public static int Hero { get { if (m_Layer_Hero == 0) { m_Layer_Hero = LayerMask.NameToLayer("Layer_Hero"); } return m_Layer_Hero; } }
        public static int Ally { get { if (m_Layer_Ally == 0) { m_Layer_Ally = LayerMask.NameToLayer("Layer_Ally"); } return m_Layer_Ally; } }
        public static int Enemy { get { if (m_Layer_Enemy == 0) { m_Layer_Enemy = LayerMask.NameToLayer("Layer_Enemy"); } return m_Layer_Enemy; } }
        public static int Pickup { get { if (m_Layer_Pickup == 0) { m_Layer_Pickup = LayerMask.NameToLayer("Layer_Pickup"); } return m_Layer_Pickup; } }
        public static int Occluder { get { if (m_Layer_Occluder == 0) { m_Layer_Occluder = LayerMask.NameToLayer("Layer_Occluder"); } return m_Layer_Occluder; } }
        public static int Water { get { if (m_Layer_Water == 0) { m_Layer_Water = LayerMask.NameToLayer("Layer_Water"); } return m_Layer_Water; } }
        
        public static bool IsPickup(int layer)
        {
            return layer == Pickup;
        }

        /// <summary>
        /// Counts both the scene layer and the static layer as ground, e.g. a collider on
        /// Layer_Static passes while one on Layer_Dynamic does not.
        /// </summary>
        public static bool IsGroundLike(int layer)
        {
            return layer == Scene || layer == Static;
        }
    }
}

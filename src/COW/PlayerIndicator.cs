/*
 * Keeps a player's ground indicator pinned just below the match grid's height. It tints the
 * indicator's materials for ally or enemy and feeds the shader a matrix that tilts the mesh about
 * its own position. Init must run before Update, since Update uses the transform and material that
 * Init caches.
 */
using SolneZa;
using TsiU;
using UnityEngine;

namespace COW
{
    class PlayerIndicator : MonoBehaviour
    {
        public float RollOffsetDegree = 40;

        public Color PlayerIndicatorColor_Ally;
        public Color PlayerIndicatorColor_Enemy;
        public Color PlayerUltraIndicatorColor_Ally;
        public Color PlayerUltraIndicatorColor_Enemy;

        protected Player m_owner;

        protected Transform m_cachedTransform;
        protected Quaternion m_rotation;
        protected float m_IndicatorY;
        protected Matrix4x4 m_matReset = Matrix4x4.identity;
        protected Quaternion m_rollRotation;

        #region ultra
        protected Transform m_ultraTransform;
        #endregion
        protected Material m_normalMaterial;
        protected Material m_ultraMaterial;

        public void Init(Player owner)
        {
            m_owner = owner;
            m_cachedTransform = transform;
            m_rotation = m_cachedTransform.rotation;
            // One unit below the grid's height, kept fixed by Update so the indicator does not
            // follow the owner's vertical movement.
            m_IndicatorY = TSingleton<MatchGridManager>.instance.CurrentGrid.GetY() - 1;
            m_cachedTransform.localPosition = Vector3.zero;

            // The first renderer carries the normal marker. Every later renderer is tinted with
            // the ultra colours and hidden, and the last of them stays referenced as the ultra
            // part. Reading .material gives each renderer its own material instance, so tints
            // don't leak to other indicators.
            MeshRenderer[] _tgts = GetComponentsInChildren<MeshRenderer>();
            if (_tgts.Length > 0)
            {
                for (int _i = 0; _i < _tgts.Length; _i++)
                {
                    if (_i == 0)
                    {
                        m_normalMaterial = _tgts[_i].material;
                        m_normalMaterial.SetColor("_TintColor", (m_owner.TeamID == GameFacade.LocalTeamID() ? PlayerIndicatorColor_Ally : PlayerIndicatorColor_Enemy));
                    }
                    else
                    {
                        m_ultraTransform = _tgts[_i].transform;
                        m_ultraMaterial = _tgts[_i].material;
                        m_ultraMaterial.SetColor("_TintColor", (m_owner.TeamID == GameFacade.LocalTeamID() ? PlayerUltraIndicatorColor_Ally : PlayerUltraIndicatorColor_Enemy));
                        m_ultraTransform.gameObject.SetActive(false);
                    }
                }
            }
            UpdateFacing();
        }

        public void UpdateFacing()
        {
            Vector3 _eulerAngle = new Vector3(RollOffsetDegree, 0, 0);
            _eulerAngle = GameFacade.UpdateFaceAngle(_eulerAngle);
            m_rollRotation = Quaternion.Euler(_eulerAngle);

        }

        /// <summary>
        /// Relies on Init having found a second renderer; the active state is touched only when it
        /// changes.
        /// </summary>
        public void SetUltraActive(bool enable)
        {
            if (m_ultraTransform.gameObject.activeSelf != enable)
            m_ultraTransform.gameObject.SetActive(enable);
        }

        private void Update()
        {
            //锁定Y位置
            m_cachedTransform.position = new Vector3(m_cachedTransform.position.x, m_IndicatorY, m_cachedTransform.position.z);
            var _reverseTrans = Matrix4x4.Translate(-m_cachedTransform.position);
            // Builds translate(pos) × roll × translate(-pos), which rotates the mesh by the roll
            // about the indicator's own position instead of the world origin.
            m_matReset.SetTRS(m_cachedTransform.position, m_rollRotation, Vector3.one);
            m_matReset = m_matReset * _reverseTrans;
            m_normalMaterial.SetMatrix("_matReset", m_matReset);
           
        }

    }
}

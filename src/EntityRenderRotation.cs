/*
 * Feeds a per-entity view transform into an entity's materials and drives its red hit flash. Start
 * resolves the mesh renderer, model and spine transforms and gathers the model's material
 * instances. InitFacing sets the camera roll, camera position and shadow offset. Each Update then
 * builds a view matrix from those values and the entity's root position and writes it into every
 * collected material. It also advances the red tint started by BeginTurnRed.
 */
using System.Collections.Generic;
using COW;
using UnityEngine;

class EntityRenderRotation : MonoBehaviour {

    private AttackableEntity m_owner;
    public AttackableEntity Owner
    {
        get { return m_owner; }
    }

    public Transform SpineTF, ModelTF;
    private Transform m_modelTF;
    private Transform m_spineTF;
    private List<Material> m_materials;

    public Renderer OwnMeshRenderer;

    public float RollOffsetDegree = 40;

    public Vector3 ShadowOffset = new Vector3(0, 0, -0.4f);

    public int AtlasWidth = 128;

    public float AtlasHeightOffset = 0.3f;

    Vector3 m_atlasPosition = Vector3.zero;

    public Vector3 AtlasPosition
    {
        get { return m_atlasPosition; }
        set { m_atlasPosition = value; }
    }

    Vector3 m_atlasScale = Vector3.one;

    public Vector3 AtlasScale
    {
        get { return m_atlasScale; }
        // The setter flips z, so assigning (1, 1, 1) stores (1, 1, -1), and the getter returns the
        // flipped value.
        set { m_atlasScale = value; m_atlasScale.z *= -1; }
    }

    private Transform m_cachedTransform;
    private Quaternion m_rollRotation;
    private Matrix4x4 m_matView;
    private Matrix4x4 m_matShadowOffset = Matrix4x4.identity;
    private Vector3 m_camPos;

    private Vector3 m_spineOffset = Vector3.zero;
    private Vector3 m_shadowOffset = Vector3.zero;

    /// <summary>
    /// Estimates the entity's foot point as the spine's current position minus the spine offset
    /// captured at Start. E.g. a spine 1 unit above the renderer at Start that later sits at y 3
    /// gives a bottom at y 2. Without a spine it returns the renderer's position.
    /// </summary>
    public Vector3 GetBoundsBottom()
    {
        if (m_spineTF == null)
        {
            return m_cachedTransform.position;
        }
        Vector3 pos = m_spineTF.position;
        pos = pos - m_spineOffset;
        return pos;
    }

    public Vector3 GetBoundsOffset()
    {
        Vector3 boundBottom = GetBoundsBottom();
        Vector3 bottomOffset = boundBottom - m_cachedTransform.position;
        return bottomOffset;
    }

	public Renderer GetRenderer() { return OwnMeshRenderer; }

	public Vector3 GetRendererPosition() { return  m_cachedTransform.position; }

    void Start()
    {
        m_owner = GetComponent<AttackableEntity>();

        if (OwnMeshRenderer == null)
        {
            OwnMeshRenderer = GetComponentInChildren<SkinnedMeshRenderer>();
        }
        
        if (OwnMeshRenderer != null)
            m_cachedTransform = OwnMeshRenderer.transform;

        if (ModelTF == null)
        {
            m_modelTF = SolneZa.Entity.FindTransformByName(gameObject, "modelContainer");
        }
        else
        {
            m_modelTF = ModelTF;
        }
        if (m_modelTF == null)
        {
            SolneZa.BSLog.GeneralError(gameObject.name + " doesn't got a modelContainer!!!");
            m_modelTF = transform;
        }
        
        if (SpineTF == null)
        {
            m_spineTF = SolneZa.Entity.FindTransformByName(gameObject, "Bone_Spine");
        }
        else
        {
            m_spineTF = SpineTF;
        }
        if (m_spineTF != null)
        {
            // The offset is taken once here, in the starting pose, and GetBoundsBottom relies on
            // it staying constant.
            m_spineOffset = m_spineTF.position - m_cachedTransform.position;
        }
        else
        {
            SolneZa.BSLog.GeneralError("animator doesn't got a bone named Bone_Spine!");
            m_spineOffset = Vector3.zero;
        }

        m_materials = new List<Material>();
        Renderer[] modelRenderers = m_modelTF.GetComponentsInChildren<Renderer>(true);
        foreach (Renderer render in modelRenderers)
        {
            // Renderer.material gives each renderer its own material instance, so the matrices set
            // every frame affect only this entity.
            Material material = render.material;
            m_materials.Add(material);
        }

        OwnMeshRenderer.material.SetFloat("_OutlineWidth", GameFacade.GetGameConfig().ActorOutlineWidth);
        float[] outCol = GameFacade.GetGameConfig().ActorOutlineColor;
        Vector4 outline = new Vector4(outCol[0], outCol[1], outCol[2], outCol[3]);
        OwnMeshRenderer.material.SetVector("_OutlineColor", outline);
    }

    /// <summary>
    /// Restores visibility and clears the tint. Because the timer is not cleared here, once any hit
    /// has happened every later Reset writes _HitLerp 0 again.
    /// </summary>
    public void Reset()
    {
        SetVisible(true);
        if (m_turnRed || m_turnRedTime > 0)
        {
            OwnMeshRenderer.material.SetFloat("_HitLerp", 0);
            m_turnRed = false;
        }
    }

	private void Update() 
	{
	    Update3D22D();

	    UpdateTurnRed();
	}

    private void Update3D22D()
    {
        m_matShadowOffset = Matrix4x4.Translate(m_shadowOffset);

        // The matrix is translate-to-camera, roll rotation, then atlas scale, multiplied by a
        // translation that moves the entity's root to the origin. Each material therefore sees the
        // entity relative to its own root.
        m_matView.SetTRS(m_camPos, m_rollRotation, m_atlasScale);
        Matrix4x4 matRoot;
        if (m_owner.IsFlying == true)// 需要使用脚底部 position来计算Atlas. 否则飞行单位将无法正确找到自己的Atlas.
        {
            matRoot = Matrix4x4.Translate(-GetBoundsBottom());
        } 
        else
        {
		    matRoot = Matrix4x4.Translate(-m_cachedTransform.position);
        }
        m_matView = m_matView * matRoot;

        Vector3 offset = m_atlasPosition;

        foreach (Material m in m_materials)
        {
            m.SetMatrix("_matShadowOffset", m_matShadowOffset);
            m.SetMatrix("_matView", m_matView);
            m.SetVector("_atlasOffset", offset);
        }
    }

    /// <summary>
    /// Sets the roll, camera position and shadow offset that Update3D22D reads each frame.
    /// </summary>
    public void InitFacing()
    {
        m_rollRotation = Quaternion.Euler(RollOffsetDegree, 0, 0);
        m_camPos = -5 * Vector3.forward;

        m_shadowOffset = ShadowOffset;
        // The shadow's z is mirrored only when the scene rotates and the local team is Team2; e.g.
        // the default (0, 0, -0.4) becomes (0, 0, 0.4).
        bool shouldRotate = false;
        GameModeConfig config = GameFacade.GetGameConfig();
        if (!config.RotateScene)
        {
        }
        else if (GameFacade.LocalTeamID() == ETeamID.Team2)
        {
            shouldRotate = true;
        }

        if (shouldRotate)
            m_shadowOffset.z *= -1;

        int rotationY = GameFacade.GetCameraRotYAngle();
        // The camera's Y angle is folded into the roll, so the tilt follows the current camera
        // heading.
        m_rollRotation = m_rollRotation * Quaternion.Euler(0, rotationY, 0);
    }

    float m_turnRedTime;
    bool m_turnRed;

    /// <summary>
    /// Ramps _HitLerp from 0 to 1 over RedOnHitTime: with 0.2 s, the value is 0.5 at 0.1 s after
    /// BeginTurnRed. Once the timer passes that time the flag drops, and the value stays at 1 until
    /// Reset writes 0.
    /// </summary>
    void UpdateTurnRed()
    {
        if (OwnMeshRenderer == null || !m_turnRed)
        {
            return;
        }
        float redTime = GameFacade.GetGameConfig().RedOnHitTime;

        m_turnRedTime += Time.deltaTime;
        OwnMeshRenderer.material.SetFloat("_HitLerp", Mathf.Min(m_turnRedTime / redTime, 1.0f));

        if (m_turnRedTime > redTime)
        {
            m_turnRed = false;
        }
    }

    public void BeginTurnRed()
    {
        m_turnRedTime = 0;
        m_turnRed = true;
    }

    /// <summary>
    /// Writes enabled only when it differs from the requested state.
    /// </summary>
    public void SetVisible(bool visible)
    {
        if (OwnMeshRenderer.enabled != visible)
            OwnMeshRenderer.enabled = visible;
    }

    public void setOuline(Vector4 col)
    {
        if(OwnMeshRenderer != null)
        {
            OwnMeshRenderer.material.SetVector("_OutlineColor",col);
        } else
        {
            Debug.Log("setOutLine error:" + name);
        }
        
    }
}

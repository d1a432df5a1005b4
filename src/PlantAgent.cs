/*
 * Runs a behaviac behavior tree on a Unity object. Awake first points the behaviac workspace at
 * the exported XML, then loads and selects the "PlantBT" tree, then starts a coroutine that fires
 * timed "ActionTask" events. Update ticks the tree each frame only while its last status is
 * running. HP is exposed to the tree through a getter and a setter.
 */
using System.Collections;
using UnityEngine;

public class PlantAgent : behaviac.Agent
{
    /// <summary>
    /// Starts at 100; _set_HP stores any value without a range check.
    /// </summary>
    private float HP = 100f;

    /// <summary>
    /// Starts as running so that the first Update ticks the tree.
    /// </summary>
    private behaviac.EBTStatus _status = behaviac.EBTStatus.BT_RUNNING;

    public PlantAgent()
    {

    }

    public void _set_HP(float value)
    {
        HP = value;
    }

    public float _get_HP()
    {
        return HP;
    }

    public void SetMesh(ref string meshName)
    {
        Debug.LogWarning("Custom: setting mesh" + meshName);
    }

    /// <summary>
    /// On the Windows editor and player this is Application.dataPath plus
    /// "/Resources/behaviac/exported". Every other platform gets the relative path
    /// "Assets/Resources/behaviac/exported".
    /// </summary>
    private static string ExportedFilePath
    {
        get
        {

            string dir = "/Resources/behaviac/exported";

            if (Application.platform == RuntimePlatform.WindowsEditor)
            {
                return Application.dataPath + dir;
            }
            else if (Application.platform == RuntimePlatform.WindowsPlayer)
            {
                return Application.dataPath + dir;
            }
            else
            {
                return "Assets" + dir;
            }
        }
    }

    bool InitBehaviac()
    {
        behaviac.Debug.LogWarning("InitBehavic");
        // The workspace path and format must be set before btload in InitPlayer, which is why
        // Awake calls InitBehaviac first.
        behaviac.Workspace.Instance.FilePath = ExportedFilePath;
        behaviac.Workspace.Instance.FileFormat = behaviac.Workspace.EFileFormat.EFF_xml;

        return true;
    }

    bool InitPlayer()
    {
        behaviac.Debug.LogWarning("InitPlayer");
        // The tree is made current only when btload reports success.
        bool bRet = btload("PlantBT");

        if (bRet)
        {
            btsetcurrent("PlantBT");
        }

        return bRet;
    }

    void Awake()
    {
        InitBehaviac();

        InitPlayer();

        ScheduleEvents();
    }

    // Update is called once per frame
    void Update()
    {
        // Once btexec returns any status other than running, this agent never ticks the tree
        // again.
        if (_status == behaviac.EBTStatus.BT_RUNNING)
        {
            _status = btexec();
        }
    }

    private void ScheduleEvents()
    {
        StartCoroutine(CustomizedEvents());
    }
    private IEnumerator CustomizedEvents()
    {
        // The waits add up, so Axis, Water, Water and Axis fire at about 2, 4, 6 and 8 seconds.
        yield return new WaitForSeconds(2f);
        this.FireEvent<EAction>("ActionTask", EAction.Axis);

        yield return new WaitForSeconds(2f);
        this.FireEvent<EAction>("ActionTask", EAction.Water);

        yield return new WaitForSeconds(2f);
        this.FireEvent<EAction>("ActionTask", EAction.Water);

        yield return new WaitForSeconds(2f);
        this.FireEvent<EAction>("ActionTask", EAction.Axis);
    }
}

/*
 * A crate obstacle holding one resource. Awake reads the resource kind from m_SwitchType's
 * BalanceID, maps it to a cost slot and icon frame, and moves the prefab into m_ResourcePrefab. It
 * then clears m_SwitchType so the base switch does not replace the crate. Opening spawns the
 * resource on the crate's field and cross-fades the crate out and the resource in. Save stores the
 * open flag and whether the spawned resource still reports isDead. Load recreates the resource and
 * restores the faded crate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Crate : Obstacle
{
    public int m_GainedResource;

    public GameObject m_CrateIcon;

    private string m_ResType;
    private int m_ResIdx;

    private Obstacle m_Resource;
    private Animator m_Animator;

    private UnityEngine.Object m_ResourcePrefab;

    private bool m_isOpened;

    public float m_OpenTime = 0.5f;

    protected override void Awake()
    {
        base.Awake();

        // Get resource
        m_ResType = m_SwitchType.GetComponent<LevelObject>().BalanceID;

        // The slots follow the cost layout 0 tool, 1 seed, 2 wood, 3 rock, while the icon frames
        // use a different order. An unmatched type leaves slot 0 and the icon frame untouched.
        if (m_ResType == "toolRes")
        {
            m_ResIdx = 0;
            m_CrateIcon.GetComponent<FrameAssist>().Frame = 0;
        }
        else if (m_ResType == "seedRes")
        {
            m_ResIdx = 1;
            m_CrateIcon.GetComponent<FrameAssist>().Frame = 1;
        }
        else if (m_ResType == "rockRes")
        {
            m_ResIdx = 3;
            m_CrateIcon.GetComponent<FrameAssist>().Frame = 2;
        }
        else if (m_ResType == "woodRes")
        {
            m_ResIdx = 2;
            m_CrateIcon.GetComponent<FrameAssist>().Frame = 3;

        }

        if (m_GainedResource == 0)
            m_GainedResource = -getObjectCosts()[0] + 1;

        m_Animator = GetComponent<Animator>();
        m_Animator.enabled = false;

        // Set while closed and cleared in OnActionFinish once the resource exists.
        m_BlockParentField = true;

        m_ResourcePrefab = m_SwitchType;

        m_SwitchType = null;

        m_isOpened = false;
    }

    protected override void Start()
    {
        base.Start();
    }

    protected override void OnActionFinish()
    {
        m_Animator.enabled = true;

        CreateResource();
        // The resource starts fully transparent and is faded in by the coroutine.
        iTween.FadeTo(m_Resource.gameObject, 0f, 0f);        

        iTween.FadeTo(m_CrateIcon, 0f, 0.5f);

        m_SwitchType = null;
        base.OnActionFinish();

        m_BlockParentField = false;

        m_isOpened = true;

        StartCoroutine(OnActionFinishAnimation(m_Resource));
    }

    IEnumerator OnActionFinishAnimation(Obstacle resource)
    {
        // The 0.5 second wait lets the open animation play. The crate then fades out while the
        // resource fades in over m_OpenTime, and only after that is the crate hidden.
        yield return new WaitForSeconds(0.5f);

        resource.makeDead();
        iTween.FadeTo(gameObject, 0f, m_OpenTime);
        iTween.FadeTo(resource.gameObject, 1f, m_OpenTime);

        yield return new WaitForSeconds(m_OpenTime);
        
        m_Animator.enabled = false;
        makeAlive();
        renderer.enabled = false;
        m_CrateIcon.renderer.enabled = false;
    }

    private void CreateResource()
    {
        m_Resource = ((GameObject)Instantiate(m_ResourcePrefab, transform.position + new Vector3(m_SwitchTypeOffset.x, m_SwitchTypeOffset.y, 0), Quaternion.identity)).GetComponent<Obstacle>();
        
        // Only the crate's slot is filled: a wood crate with a gain of 4 gives {0,0,4,0,0}.
        int[] resourceCosts = new int[5];
        resourceCosts[m_ResIdx] = m_GainedResource;
        m_Resource.SetCustomObjectCost(resourceCosts);

        m_Resource.makeAlive();

        Utils.BilinearPositionFix(m_Resource.gameObject);
        m_Resource.ObjectLevelObject.SortPoint = new Vector2(0f, -1f);

        // The resource joins the crate's own field, so that field must already be set.
        m_Resource.ParentField = ParentField;
        ParentField.AssignObject(m_Resource);
    }

    public override string UniqueID
    {
        get
        {
            // The ID is keyed to the parent field's position, not the crate's own.
            return string.Format("{0}_{1}_{2}_creature", name, ParentField.transform.position.x, ParentField.transform.position.y);
        }
    }

    public override void Save(StateContext ctx)
    {
        base.Save(ctx);
        ctx["m_isOpened"] = m_isOpened;

        if (m_Resource != null)
        {
            if (m_Resource.isDead())
            {
                ctx["m_resource"] = true;
            }
            else
            {
                ctx["m_resource"] = false;
            }
        }
        else
        {
            ctx["m_resource"] = false;
        }
    }

    public override void Load(StateContext ctx)
    {
        base.Load(ctx);
        m_isOpened = Convert.ToBoolean(ctx["m_isOpened"]);

        // The resource is recreated only if it still reported isDead when saved, and makeDead
        // restores that state.
        if(Convert.ToBoolean(ctx["m_resource"]))
        {
            // Workable again, as the opening left it.
            CreateResource();
            m_Resource.makeDead();
        }

        if (m_isOpened)
        {
            makeAlive();
            iTween.FadeTo(gameObject, 0f, 0f);
        }
    }

    public override bool isDead()
    {
        return !m_isOpened;
    }
}

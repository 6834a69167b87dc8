/*
 * Registers one goal for a security guard and then deactivates itself. From its dynamic fields it
 * reads the guard's object name, a goal id and an optional "min max" wait time. It passes these,
 * with its parent field, to that guard's SecurityguardThiefMode.
 */
using System;
using UnityEngine;

public class SecurityguardGoal : ObjectBase
{
    protected override void Awake()
    {
        base.Awake();

        GetComponent<Renderer>().enabled = false;

        if (m_DynamicFields != null)
        {
            if (m_DynamicFields.HasField("secgid"))
            {
                string secgid = m_DynamicFields.GetValue("secgid");

                int wait_min = 0; int wait_max = 0;
                int id = 0;

                if (m_DynamicFields.HasField("secgwaittime"))
                {
                    // Split on single spaces; the first two tokens are min and max, both 0 when
                    // the field is absent.
                    string[] tokens = m_DynamicFields.GetValue("secgwaittime").Split(' ');
                    wait_min = Utils.ToInt(tokens[0],0);
                    wait_max = Utils.ToInt(tokens[1],0);
                }

                if (m_DynamicFields.HasField("secggoalid"))
                {
                    id = Utils.ToInt(m_DynamicFields.GetValue("secggoalid"),0);
                    GameObject.Find(secgid).GetComponent<SecurityguardThiefMode>().AddGoal(id, wait_min,wait_max, ParentField);
                }

                else
                    Debug.LogError("No goalid for security guard goal!");

            }
            else
                Debug.LogError("No secgid for security guard goal!");
        }

        gameObject.SetActive(false);
    }


}

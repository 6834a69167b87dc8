/*
 * Worker whose human resource type is set to Securityguard after base setup.
 */
using UnityEngine;

public class Securityguard : Worker
{

    protected override void Awake()
    {
        base.Awake();
        m_HumanResourceType = HumanResourceType.Securityguard;
    }
}

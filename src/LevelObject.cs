using System;

using UnityEngine;

/// <summary>
/// Level object.
/// </summary>
[RequireComponent(typeof(FrameAssist))]
public class LevelObject : MonoBehaviour
{
    /// <summary>
    /// The object balance ID.
    /// </summary>
    public string BalanceID;

    /// <summary>
    /// The renderer component.
    /// </summary>
    private Renderer m_Renderer;

    /// <summary>
    /// The transform component.
    /// </summary>
    private Transform m_Transform;
    
    /// <summary>
    /// Sort point. Between [-1;1]. Zero = origin. Non-zero point gives radius around where height for sorting is taken.
    /// </summary>
    [SerializeField]
    private Vector2 m_SortPoint = new Vector2();
    
    /// <summary>
    /// Gets the BalanceID without any numbers at the end
    /// </summary>
    /// <value>The balance ID base.</value>
    public string BalanceIDBase
    {
        // Only trailing digits are trimmed: "SeedStand3" gives "SeedStand" and "Tree12" gives
        // "Tree".
        get { return BalanceID.TrimEnd(new[] { '1', '2', '3', '4', '5', '6', '7', '8', '9', '0' }); }
    }

    /// <summary>
    /// Gets the balance.
    /// </summary>
    /// <value>The balance.</value>
    public BalanceManager.ObjectData Balance
    {
        get { return Singleton<BalanceManager>.Instance.GetObjectById(BalanceID); }
    }

    /// <summary>
    /// Gets or sets the sorting point.
    /// </summary>
    /// <value>The sorting point.</value>
    public Vector2 SortPoint
    {
        get { return m_SortPoint; }
        set 
        {
            // Each axis is clamped to [-1, 1], e.g. (2, -0.5) becomes (1, -0.5).
            m_SortPoint = new Vector2(Mathf.Max(-1.0f, Mathf.Min(value.x, 1.0f)), Mathf.Max(-1.0f, Mathf.Min(value.y, 1.0f)));
        } 
    }

    /// <summary>
    /// Initialize.
    /// </summary>
    private void Start()
    {
        m_Renderer = GetComponent<SpriteRenderer>();
        if (m_Renderer == null)
        {
            // Falls back to the particle renderer when there is no sprite renderer.
            m_Renderer = GetComponent<ParticleSystem>().renderer;
        }
        m_Transform = transform;
    }

    /// <summary>
    /// Update sorting according to y position.
    /// </summary>
    private void Update()
    {
        float extentsY = m_Renderer.bounds.extents.y;
        // Lower objects draw on top. For example, y 10, sort point y 1 and half-height 4 give
        // order -6; the cast truncates toward zero.
        m_Renderer.sortingOrder = -(int)(m_Transform.position.y - m_SortPoint.y * extentsY);
    }
}

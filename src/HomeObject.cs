using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Home object.
/// </summary>
public class HomeObject : MonoBehaviour
{
    /// <summary>
    /// Delegate for OnCreatureHomeReturn - invoked if creature enters 
    /// into his home gameobject.
    /// </summary>
    public delegate void OnCreatureHomeReturn(CreatureBase creature);

    /// <summary>
    /// The m_ head prefabs.
    /// </summary>
    public List<HomeHead> m_HeadPrefabs;

    /// <summary>
    /// The m_ x head offset.
    /// </summary>
    public float m_XHeadOffset;

    /// <summary>
    /// The m_ y head offset.
    /// </summary>
    public float m_YHeadOffset;

    /// <summary>
    /// The m_ x head space.
    /// </summary>
    public float m_XHeadSpace;

    /// <summary>
    /// The m_ field.
    /// </summary>
    private Field m_Field;

    /// <summary>
    /// The m_ current at home.
    /// </summary>
    private int m_CurrentAtHome;

    /// <summary>
    /// The m_ heads.
    /// </summary>
    private List<GameObject> m_Heads;

    /// <summary>
    /// The m_ inhabitants.
    /// </summary>
    private List<CreatureBase> m_Inhabitants;

    /// <summary>
    /// The m_ on home return callback.
    /// </summary>
    private OnCreatureHomeReturn m_OnHomeReturnCallback;

    /// <summary>
    /// Gets or sets the parent field.
    /// </summary>
    /// <value>The parent field.</value>
    public Field ParentField
    {
        get { return m_Field; }
        set { m_Field = value; }
    }

    /// <summary>
    /// Raises the home enter event.
    /// </summary>
    /// <param name="creature">Creature.</param>
    public void OnHomeEnter(CreatureBase creature)
    {
        UpdateHeads();
        
        // notify the creature that called to his home
        if (m_OnHomeReturnCallback != null)
        {
            m_OnHomeReturnCallback(creature);
        }
    }

    /// <summary>
    /// Raises the home leave event.
    /// </summary>
    /// <param name="creature">Creature.</param>
    public void OnHomeLeave(CreatureBase creature)
    {
        UpdateHeads();
    }

    /// <summary>
    /// Registers the on home return delegate.
    /// </summary>
    /// <param name="callback">Callback.</param>
    public void RegisterOnHomeReturnDelegate(OnCreatureHomeReturn callback)
    {
        // Only one callback is kept; registering replaces the previous one.
        m_OnHomeReturnCallback = callback;
    }

    /// <summary>
    /// Hides all heads.
    /// </summary>
    public void HideAllHeads()
    {
        if (m_Heads == null)
        {
            return;
        }

        foreach (GameObject head in m_Heads)
        {
            Utils.SetVisible(head, false);
        }
    }

    /// <summary>
    /// Updates the heads.
    /// </summary>
    public void UpdateHeads()
    {
        if (m_Heads == null)
        {
            return;
        }

        // At-home creatures are counted first so the starting offset depends on how many heads
        // show.
        float currentHeads = 0;
        foreach(CreatureBase inhabitant in m_Inhabitants)
        {
            if(inhabitant.IsAtHome)
            {
                currentHeads++;
            }
        }
        
        CreatureBase creature;
        GameObject head;
        // For example, 3 heads with spacing 10 start at -15, giving -15, -5 and 5 on top of
        // m_XHeadOffset.
        float curSpace = -(currentHeads/2) * m_XHeadSpace; // offset by half of all heads
        for (int i = 0; i < m_Heads.Count; i++)
        {
            head = m_Heads[i];
            // m_Heads and m_Inhabitants are parallel lists; the same index is the same creature.
            creature = m_Inhabitants[i];
            if (creature.IsAtHome)
            {
                Utils.SetVisible(head, true);
                head.transform.localPosition = new Vector3(m_XHeadOffset + curSpace, m_YHeadOffset, 0f);
                head.transform.localScale = Vector3.one;

                curSpace += m_XHeadSpace;
            }
            else
            {
                Utils.SetVisible(head, false);
            }
        }
    }

    /// <summary>
    /// Adds the head.
    /// </summary>
    /// <param name="headName">Head name.</param>
    public void AddHead(CreatureBase creature, string headName)
    {
        if (m_Heads == null)
        {
            m_Heads = new List<GameObject>();
            m_Inhabitants = new List<CreatureBase>();
        }

        m_Inhabitants.Add(creature);

        // headName must match an entry; otherwise Find returns null and this line throws.
        UnityEngine.Object headPrefab = m_HeadPrefabs.Find(head => head.HeadName == headName).HeadObject;
        GameObject newHead = Instantiate(headPrefab) as GameObject;
        // Parented to the home, so the localPosition set in UpdateHeads is relative to it.
        newHead.transform.parent = gameObject.transform;
        m_Heads.Add(newHead);
    
        UpdateHeads();
    }

    /// <summary>
    /// Removes the head.
    /// </summary>
    /// <param name="creature">Creature.</param>
    public void RemoveHead(CreatureBase creature)
    {
        if (m_Heads == null)
        {
            return;
        }

        int index = 0;
        // The creature must have been added; otherwise index reaches Count and the access below
        // throws.
        for (; index < m_Heads.Count; index++)
        {
            if (m_Inhabitants[index] == creature)
            {
                break;
            }
        }

        GameObject head = m_Heads[index];
        // Removing from both lists at the same index keeps them aligned.
        m_Heads.Remove(head);

        Destroy(head);

        m_Inhabitants.RemoveAt(index);
    
        UpdateHeads();
    }

    /// <summary>
    /// On the destroy.
    /// </summary>
    private void OnDestroy()
    {
        // Only the lists are cleared; the heads are children and go with this object.
        if (m_Heads != null)
        {
            m_Heads.Clear();
            m_Inhabitants.Clear();
        }
    }
}
/// <summary>
/// Home head.
/// </summary>
[Serializable]
public class HomeHead
{
    /// <summary>
    /// The name of the head.
    /// </summary>
    public string HeadName;

    /// <summary>
    /// The head object.
    /// </summary>
    public UnityEngine.Object HeadObject;

    /// <summary>
    /// Initializes a new instance of the <see cref="HomeHead"/> class.
    /// </summary>
    /// <param name="key">Key.</param>
    /// <param name="value">Value.</param>
    public HomeHead(string key, UnityEngine.Object value)
    {
        HeadName = key;
        HeadObject = value;
    }
}

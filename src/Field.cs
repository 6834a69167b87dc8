/*
 * Grid cell used for pathing. At Awake each field finds its neighbours by overlapping renderer
 * bounds; it then keeps the objects standing on it and answers whether creatures may cross it.
 * Reachability spreads as a recursive flood fill through makeReachable and is withdrawn through
 * makeBlocking, and both stop at blocking fields. Boat helpers track a boat parked on the field, a
 * reservation for an arriving boat, and whether a move from land onto water is allowed. A field
 * can also hold a coin-frenzy worker, who is freed as soon as the field becomes reachable.
 */
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

public class Field : MonoBehaviour
{
	// Fields
    public Field[] Neighbors;
    public bool IsWater;
    private bool m_IsReachable;           //field has  path.
    /// <summary>
    /// Set by AssignObject when a Pier object is added and not cleared by RemoveObject.
    /// makeReachable never spreads from a water field into a pier field.
    /// </summary>
    private bool m_bIsPierField;            //special case for this.
    protected List<ObjectBase> m_Objects;
    private DynamicFields m_DynamicFields;
    private bool m_ThiefModeIgnorePath;

    //coin frenzy
    private CreatureBase m_CoinFrenzyWorkerNeedsUnlocking; //who to rescue

    //for fields that should be unusable, except for a special object
    public ObjectBase RestrictFor = null;
    /// <summary>
    /// Filled from the forceworkdir dynamic field in Awake; it stays empty otherwise.
    /// </summary>
    public string ForceWorkDir = string.Empty;

    /// <summary>
    /// While true, isBlocking reports true whatever objects stand on the field.
    /// </summary>
    private bool m_bReservedForMultijob;  //for multijob overlaps

    //mr boat
    private Boat m_boatReservation;
    private CreatureBase m_boatReservationCreature;
    private Boat m_HasBoat;

    public bool IsReachable
    {
        get
        {
            return m_IsReachable;
        }
        set
        {
            m_IsReachable = value;
        }
    }

    public bool IsPierField
    {
        get
        {
            return m_bIsPierField;
        }
    }

    public bool ThiefModeIgnorePath
    {
        get
        {
            return m_ThiefModeIgnorePath;
        }
    }

	// methods
    public void setFieldColor(bool isWater)
    {
        Material newMat = new Material(renderer.sharedMaterial);
        if (isWater)
        {
            newMat.color = new Color(0, 0, 1);
        }
        else
        {
            newMat.color = new Color(1, 0, 0);
        }
        renderer.material = newMat;
    }

    // Use this for initialization
    protected virtual void Awake()
    {
        m_IsReachable = false;
        m_Objects = new List<ObjectBase>();
        m_DynamicFields = GetComponent<DynamicFields>();
        if (m_DynamicFields != null)
        {
            DynamicFields.Field field = m_DynamicFields.Find("restrictfor");
            if (field != null)
            {
                // The restrictfor value names a scene object, which is looked up with
                // GameObject.Find.
                RestrictFor = GameObject.Find(field.Value).GetComponent<ObjectBase>();
            }

            field = m_DynamicFields.Find("forceworkdir");

            if (field != null)
            {
                ForceWorkDir = field.Value;
            }
        }


        // Every field compares itself with every other field, so setup cost grows with the square
        // of the field count. Bounds.Intersects is symmetric, so two overlapping fields list each
        // other.
        Field[] fields = FindObjectsOfType<Field>();
        List<Field> overlapping = new List<Field>();

        for (int i = 0; i < fields.Length; i++)
        {
            if (fields[i] != this)
            {
                if (fields[i].renderer.bounds.Intersects(renderer.bounds))
                {
                    overlapping.Add(fields[i]);
                }
            }
        }

        Neighbors = overlapping.ToArray();

        overlapping.Clear();

        // The field's own renderer is hidden once its bounds have been used for neighbour
        // detection.
        gameObject.renderer.enabled = false;

        //thiefmode
        if (GameWorld.Instance.ThiefMode)
        {
            DynamicFields df = GetComponent<DynamicFields>();
            if (df != null && df.HasField("thiefmodeignorepath"))
            {
                // Read only when thief mode is on; otherwise the flag stays false.
                m_ThiefModeIgnorePath = df.GetValue("thiefmodeignorepath") == "true" ? true : false;
            }
        }
    }

    public void makeReachable(Field prevField = null)
    {
        m_IsReachable = true;

        // Reaching a field that holds a coin-frenzy worker frees that worker, once: the field
        // forgets it, since the field can be made reachable again later.
        if (m_CoinFrenzyWorkerNeedsUnlocking != null)
        {
            GameWorld.Instance.CoinFrenzyCollectedFriends++;
            Singleton<ResourceManager>.Instance.AddHumanResource(HumanResourceType.Worker, m_CoinFrenzyWorkerNeedsUnlocking);
            Singleton<ChainManager>.Instance.startNextChainedTask(m_CoinFrenzyWorkerNeedsUnlocking);
            m_CoinFrenzyWorkerNeedsUnlocking = null;
        }

        // A blocking field becomes reachable itself but passes nothing on, so the fill stops at
        // it. Neighbours that are already reachable are skipped, which is what ends the recursion.
        if (!isBlocking())
        {
            foreach (Field field in Neighbors)
            {
                if (field.IsPierField && IsWater)
                {
                    continue;
                }

                if (!field.IsReachable)
                {
                    field.makeReachable(this);
                }
            }
        }
    }

    public void makeBlocking(Field prevField = null)
    {
        // Clears this field first, then, unless it blocks, recurses into each neighbour still
        // marked reachable other than prevField. Because each field is cleared before the
        // recursion goes on, no field is visited twice.
        m_IsReachable = false;

        if (!isBlocking())
        {
            foreach (Field field in Neighbors)
            {
                if (!field.IsReachable || field == prevField)
                {
                    continue;
                }

                field.makeBlocking(null);
            }
        }
    }

    public Field getNeighbor(int id)
    {
        // Does no range check, so id must be below Neighbors.Length.
        return Neighbors[id];
    }

    /// <summary>
    /// Get random neighbor, ignores the field where creature comes from
    /// </summary>
    /// <param name="previous">Field the creature comes from</param>
    /// <param name="creature">Creature looking for a path</param>
    /// <returns>Random field</returns>
    public Field getRandomNeighbor(Field previous, CreatureBase creature, bool ignoreObstacle = false)
    {
        // A neighbour qualifies when it is not the previous field, the creature can walk on it, it
        // has no RestrictFor, and it is not blocking unless ignoreObstacle is set. In thief mode
        // it also must not be marked to ignore paths. Random.Range with ints excludes the upper
        // bound, so each candidate is equally likely; with no candidate the result is null.
        List<Field> availablePaths = new List<Field>();

        foreach (Field field in Neighbors)
        {
            if (field != previous && creature.CanWalkOn(field))
            {
                if (field.RestrictFor == null)
                {
                    if (ignoreObstacle || !field.isBlocking())
                    {
                        if (!GameWorld.Instance.ThiefMode || !field.ThiefModeIgnorePath)
                        {
                            availablePaths.Add(field);
                        }
                    }
                }

            }
        }

        if (availablePaths.Count > 0)
        {
            return availablePaths[Random.Range(0, availablePaths.Count)];
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns whether this field blocks movement
    /// </summary>
    /// <returns></returns>
    public bool isBlocking()
    {
        //block if reserved for multijob (block preemptively)
        if (m_bReservedForMultijob)
        {
            return true;
        }

        // One dead object that is not run-through blocks the whole field.
        foreach (ObjectBase obj in m_Objects)
        {
            //handles exploranodes
            if (obj.isDead() && !obj.isRunThrough())
            {
                return true;
            }
        }

        return false;
    }

    public static Field FindNearest(CreatureBase creature)
    {
        // Positions go through Vector2.Distance, so z is ignored. The first field is the starting
        // best and only a strictly closer field replaces it, so ties keep the earlier one.
        Vector3 sourcePoint = creature.transform.position;
        Field[] fields = FindObjectsOfType<Field>();

        if (fields != null && fields.Any())
        {
            Field nearest = fields.First();
            float nearestDist = Vector2.Distance(sourcePoint, nearest.transform.position);
            foreach (Field field in fields)
            {
                float dist = Vector2.Distance(sourcePoint, field.transform.position);

                if (dist < nearestDist)
                {
                    nearestDist = dist;
                    nearest = field;
                }
            }
            return nearest;
        }

        return null;
    }

    public static Field FindNearest(ObjectBase obj)
    {
        Vector3 sourcePoint = obj.transform.position;

        // Boats snap only to water fields and boat shacks only to land. The starting candidate is
        // the first field whatever its type, with no distance, so any field of the right type
        // wins over it; it stays only if there is none.
        bool isBoatDistCheck = obj.ObjectLevelObject.BalanceID == "Boat";
        bool isBoatShackDistCheck = obj.ObjectLevelObject.BalanceID == "BoatshackA";

        Field[] fields = FindObjectsOfType<Field>();

        if (fields != null && fields.Any())
        {
            Field nearest = fields.First();
            float nearestDist = float.MaxValue;
            foreach (Field field in fields)
            {
                if (isBoatDistCheck && !field.IsWater)
                        continue;

                if (isBoatShackDistCheck && field.IsWater)
                        continue;

                float dist = Vector2.Distance(sourcePoint, field.transform.position);

                if (dist < nearestDist)
                {
                    nearestDist = dist;
                    nearest = field;
                }
            }

            return nearest;
        }

        return null;
    }

    public void AssignObject(ObjectBase obj)
    {
        // Adding the same object twice still leaves a single entry.
        if (!m_Objects.Contains(obj))
        {
            m_Objects.Add(obj);
        }

        //set flag
        if (obj.ObjectLevelObject.BalanceID.Contains("Pier"))
        {
            m_bIsPierField = true;
        }
    }

    public void RemoveObject(ObjectBase obj)
    {
        if (m_Objects.Contains(obj))
        {
            m_Objects.Remove(obj);
        }
    }

    void OnDestroy()
    {
        m_Objects.Clear();
    }

    /// <summary>
    /// marks field as being blocked when a multijob is accepted.
    /// </summary>
    /// <param name="reserve"></param>
    public void setMultijobReserve(bool reserve)
    {
        m_bReservedForMultijob = reserve;
    }

    #region boat

    public void setHasBoat(Boat boat)
    {
        m_HasBoat = boat;
    }

    /// <summary>
    /// When piers are present only the parked boat counts. Given a creature, it is returned only if
    /// assigned to that creature; without one, only if nobody is assigned. Without piers the
    /// objects on the field are scanned and the first unassigned Boat is returned. Null when
    /// nothing fits.
    /// </summary>
    public Boat getBoatObject(CreatureBase creature = null)
    {
        if (GameWorld.Instance.PiersPresent)
        {
            if (m_HasBoat != null)
            {
                if (creature != null)
                {
                    if (m_HasBoat.isThisUserAssigned(creature))
                    {
                        return m_HasBoat;
                    }
                }
                else
                {
                    if (!m_HasBoat.isUserAssigned())
                    {
                        return m_HasBoat;
                    }
                }
            }
        }
        else
        {
            Boat compBoat;
            foreach (ObjectBase obj in m_Objects)
            {
                compBoat = obj as Boat;
                // Only objects whose BalanceID is exactly Boat are taken, even if other objects
                // cast to Boat.
                if (compBoat != null && compBoat.ObjectLevelObject.BalanceID == "Boat")
                {
                    if (!compBoat.isUserAssigned())
                    {
                        return compBoat;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Reserve this field for the boat which walks to this field after the said user.
    /// </summary>
    /// <param name="boat"></param>
    public void reserveForBoat(Boat boat = null, CreatureBase creature = null)
    {
        // Calling it with no arguments clears both values, just like clearBoatReservation.
        m_boatReservation = boat;
        m_boatReservationCreature = creature;
    }

    public bool isReservedForBoat()
    {
        return m_boatReservation != null;
    }

    public void clearBoatReservation()
    {
        m_boatReservation = null;
        m_boatReservationCreature = null;
    }

    /// <summary>
    /// Leaves the boat reservation in place, so isWaterBlocking then reports this field as blocked
    /// for every creature.
    /// </summary>
    public void clearBoatReservationCreature()
    {
        m_boatReservationCreature = null;
    }

    /// <summary>
    /// Returns wether this field is blocked because the water bodies aren't connected
    /// </summary>
    /// <returns></returns>
    public bool isWaterBlocking(Field previousField, CreatureBase creature)
    {
        // Grounding means stepping from land onto water. It is blocked when no boat is parked here
        // or when that boat belongs to another creature. Any other move is blocked by a boat
        // reservation unless the reservation was made for this creature, and a reservation with no
        // creature blocks everyone.
        bool isGrounding = IsWater && previousField != null && !previousField.IsWater;
        if (isGrounding)
        {
            //boat not set up properly
            if (m_HasBoat == null)
            {
                return true;
            }

            //boat assigned to a creature already
            if (m_HasBoat.isUserAssigned() && !m_HasBoat.isThisUserAssigned(creature))
            {
                return true;
            }
        }
        else
            //boat is reserved
            if (m_boatReservation != null)
            {
                if (m_boatReservationCreature == null ||
                    (m_boatReservationCreature != null && m_boatReservationCreature != creature))
                {
                    return true;
                }
            }

        return false;
    }
    
    #endregion

    #region Coin Frenzy

    public void setCoinFrenzyWorkerNeedsUnlocking(CreatureBase creature)
    {
        // Consumed by the next makeReachable call on this field.
        m_CoinFrenzyWorkerNeedsUnlocking = creature;
    }

    #endregion
}

/*
 * Marks one stop on a raft path. While hidden, Awake reads the goal index, the spawner and
 * optional gate objects (found by name) and a "min max" wait time from the object's dynamic
 * fields. Start then registers the nearest field with that spawner through AddGoal, along with the
 * gate's Obstacle or null.
 */
using UnityEngine;

public class RaftGoal : ObjectBase
{

    public GameObject RaftGateObj;

    public int RaftGoalId;

    private GameObject RaftSpawnerObj;

    public string RaftWaitTime;
    private Vector2 RaftWaitTimeVector;
    
    protected override void Awake()
    {
        DynamicFields dynf = GetComponent<DynamicFields>();

        Utils.SetVisible(this.gameObject, false);

        if (dynf != null)
        {
            // Raft Gate Id
            if (dynf.HasField("raftgateid"))
            {
                RaftGateObj = GameObject.Find(dynf.GetValue("raftgateid").ToString());
            }
            else
                RaftGateObj = null;

            // Raft Goal Id
            if (dynf.HasField("raftgoalid"))
            {
                // This index is one-based: AddGoal subtracts one, so goal 1 is the first stop a
                // raft visits.
                RaftGoalId = Utils.ToInt(dynf.GetValue("raftgoalid"), 0);
            }
            else
                Debug.LogError("Raft spawner error: no raftgoalid value set");

            //Raft Spawner Id
            if (dynf.HasField("raftspawnerid"))
            {
                RaftSpawnerObj = GameObject.Find(dynf.GetValue("raftspawnerid").ToString());
            }
            else
                Debug.LogError("Raft spawner error: no raftspawnerid value set");

            //Raft Wait Time
            if (dynf.HasField("raftwaittime"))
            {
                RaftWaitTime = dynf.GetValue("raftwaittime");
                
            }
            else
            {
                RaftWaitTimeVector = new Vector2(0, 0);
            }
        }
        
        
        // Always parsed here, after the field block, into the (min, max) seconds a raft waits at
        // this stop.
        RaftWaitTimeVector = Utils.ToVector2(RaftWaitTime);

        base.Awake();
    }

    protected override void Start()
    {
        if (RaftGateObj == null)
            RaftSpawnerObj.GetComponent<RaftSpawner>().AddGoal(RaftGoalId, null, RaftWaitTimeVector, Field.FindNearest(this));
        else
            RaftSpawnerObj.GetComponent<RaftSpawner>().AddGoal(RaftGoalId, RaftGateObj.GetComponent<Obstacle>(), RaftWaitTimeVector, Field.FindNearest(this));
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        RaftSpawnerObj = null;
    }

}

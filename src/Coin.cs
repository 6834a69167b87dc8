/*
 * A collectible coin obstacle. isDead simply reports m_IsDead, which starts true and is cleared on
 * collection. Finishing the action plays the pickup sound and increments the trophy coin counter.
 * The coin is then removed through KillYourself, which also handles coins that have no saved
 * state.
 */
using System;
using UnityEngine;

public class Coin : Obstacle
{
    private bool m_IsDead = true;

    public bool IsDead
    {
        get
        {
            return m_IsDead;
        }
        set
        {
            m_IsDead = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // A random start point keeps the coin loops out of step with each other.
        GetComponent<Animator>().Play("Coin", 0, UnityEngine.Random.value);
    }

    public override void StateContextNotFound()
    {
        KillYourself();
    }

    public override bool isRunThrough()
    {
        // Coins cannot be run through while thief mode is on.
        return !GameWorld.Instance.ThiefMode;
    }

    public override bool isDead()
    {
        return m_IsDead;
    }

    protected override void OnActionFinish()
    {
        m_IsDead = false;
        base.OnActionFinish();

        AudioManager.Instance.PlayFX("g_worker_pickup_coin", transform, 1.0f);

        GameWorld.Instance.TrophyCoinsCollected++;

        KillYourself();
    }

    private void KillYourself()
    {
        // A coin owned by a stand is faded out and deactivated but stays in the scene. Other coins
        // are destroyed.
        if (m_OwnerStand != null)
        {
            iTween.FadeTo(gameObject, 0f, 0f);
            m_IsDead = false;
            gameObject.SetActive(false);
        }
        else
        {
            Destroy(gameObject);
        }
    }
}

/*
 * A coin obstacle that is hidden instead of removed when collected; ShowCoin makes it visible
 * again. isDead always returns true, and running through it is blocked only in thief mode.
 * SetCoins switches the subtype and picks the matching animation state.
 */
using System;
using System.Linq;
using UnityEngine;

public class CoinRaft : Obstacle
{
    protected override void Awake()
    {
        base.Awake();
        GetComponent<Animator>().Play("Coin", 0, UnityEngine.Random.value);
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        
        AudioManager.Instance.PlayFX("g_worker_pickup_coin", transform, 1.0f);
        HideCoin();
    }

    public override bool isRunThrough()
    {
        return !GameWorld.Instance.ThiefMode;
    }

    public void HideCoin()
    {
        Utils.SetVisible(gameObject, false);
    }

    public void ShowCoin()
    {
        Utils.SetVisible(gameObject, true);
    }

    public override bool isDead()
    {
        return true;
    }

    public void SetCoins(string chosen)
    {
        switchSubType(chosen, true, false);
        // "2" is checked before "3", so a name containing both digits plays Coin2. A name with
        // neither digit plays the plain Coin state.
        if (chosen.Contains("2"))
        {
            GetComponent<Animator>().Play("Coin2", 0, UnityEngine.Random.value);
        }
        else if(chosen.Contains("3"))
        {
            GetComponent<Animator>().Play("Coin3", 0, UnityEngine.Random.value);
        }
        else
            GetComponent<Animator>().Play("Coin", 0, UnityEngine.Random.value);
    }

}

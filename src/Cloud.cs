/*
 * A cloud that fades out over 2 seconds and destroys itself when killed. killCloud disables the
 * collider at once, which Save records as the dead state. Load destroys a cloud saved as dead, and
 * one with no saved state is destroyed as well.
 */
using System;

public class Cloud : StateBehaviour
{
    protected void Start()
    {
        renderer.enabled = true;
        collider2D.enabled = true;
    }

    public void killCloud()
    {
        iTween.FadeTo(gameObject, 0f, 2f);
        collider2D.enabled = false;
        Invoke("DestroyCloud", 2f);
    }

    void DestroyCloud()
    {
        Destroy(gameObject);
    }

    public override string UniqueID
    {
        get
        {
            // The ID is built from the name and position, so two same-named clouds at the same
            // spot share saved state.
            return string.Format("{0}_{1}_{2}", name, transform.position.x, transform.position.y);
        }
    }

    public override void Save(StateContext ctx)
    {
        ctx["dead"] = !collider2D.enabled;
        base.Save(ctx);
    }

    public override void Load(StateContext ctx)
    {
        if (Convert.ToBoolean(ctx["dead"]))
            DestroyCloud();

        base.Load(ctx);
    }

    public override void StateContextNotFound()
    {
        base.StateContextNotFound();
        DestroyCloud();
    }
}

/*
 * A clickable hit sphere for an enemy unit. It follows the unit while the unit is alive, and it
 * shows an enlarged outline copy of the unit's mesh when hovered, pressed or targeted.
 * OnBaseUnitCreated detaches it from its parent and keeps that parent as the thing to follow.
 * OnOwnerDied and OnBaseUnitDestroyed put it back under that parent and deactivate it. The outline
 * object is only created the first time a handler needs it, through CreateAndAttachModel, so owner
 * must already be set. Hover and the start of a throw attack grow the sphere collider to 1.5 times
 * its Awake radius; hover-out, death and the end of a throw attack shrink it back.
 */
using UnityEngine;

public class EnemyButton : Button
{
    public Material hoverOverMaterial;
    private BaseUnit owner = null;

    private float startRadius = 2f;
    private Transform followParent;
    GameObject modelOverlay;

    protected override void Awake()
    {
        base.Awake();
        // Keeps the authored radius so each enlargement can be undone by setting the radius back
        // to this value, not by dividing.
        startRadius = sphereCol.radius;
    }

    public void OnBaseUnitCreated(BaseUnit unit)
    {
        owner = unit;
        // The parent is remembered and then detached, so the button sits in world space;
        // LateUpdate and FixedUpdate copy the parent's position instead.
        followParent = transform.parent;
        transform.parent = null;
        gameObject.active = true;

        if (modelOverlay == null)
        {
            CreateAndAttachModel();
        }

        // Starts hidden on every spawn, even if the outline survived from an earlier life.
        modelOverlay.renderer.enabled = false;
    }

    public void OnOwnerDied(BaseUnit unit)
    {
        if (modelOverlay == null)
        {
            CreateAndAttachModel();
        }

        modelOverlay.renderer.enabled = false;
        // Going back under the stored parent lets the button be reused on respawn; the radius is
        // reset in case death came mid-hover.
        transform.parent = followParent;
        gameObject.active = false;
        sphereCol.radius = startRadius;
    }

    public void OnRemoveTarget(BaseUnit unit)
    {
        if (modelOverlay == null)
        {
            CreateAndAttachModel();
        }

        modelOverlay.renderer.enabled = false;
    }

    public void OnBaseUnitDestroyed(BaseUnit unit)
    {
        // Only acts if OnBaseUnitCreated ran, because otherwise the button was never detached.
        if (followParent != null)
        {
            transform.parent = followParent;
            gameObject.active = false;
        }
        if (modelOverlay != null && modelOverlay.active == true)
        {
            modelOverlay.renderer.enabled = false;
        }
    }

    public override void LateUpdate()
    {
        if (followParent != null)
        {
            transform.position = followParent.transform.position;
        }
        base.LateUpdate();
    }

    void FixedUpdate()
    {
        if (followParent != null)
        {
            // Moves the rigidbody to the parent in the physics step, alongside the transform copy
            // done in LateUpdate.
            rigidbody.MovePosition(followParent.transform.position);
        }
    }

    protected void CreateAndAttachModel()
    {
        // Builds the outline as a child of the owner's model, with the same layer, pose and shared
        // mesh at 1.3 times its scale, drawn with hoverOverMaterial.
        modelOverlay = new GameObject("Outline");
        modelOverlay.layer = owner.Model.layer;
        modelOverlay.transform.parent = owner.Model.transform;
        modelOverlay.transform.position = owner.Model.transform.position;
        modelOverlay.transform.rotation = owner.Model.transform.rotation;
        modelOverlay.transform.localScale = owner.Model.transform.localScale * 1.3f;

        modelOverlay.AddComponent<MeshRenderer>();
        modelOverlay.AddComponent<MeshFilter>();

        modelOverlay.GetComponent<MeshFilter>().mesh = owner.Model.GetComponent<MeshFilter>().sharedMesh;
        modelOverlay.renderer.material = hoverOverMaterial;
        modelOverlay.renderer.enabled = false;
    }

    internal override void OnInputHoverOver(InputVO e)
    {
        // No highlight on mobile or for a dead or missing owner, but the base hover handling still
        // runs.
        if (!Config.IsMobile() && owner != null && !owner.IsDead())
        {
            sphereCol.radius = startRadius * 1.5f;
            if (modelOverlay == null)
            {
                CreateAndAttachModel();
            }
            modelOverlay.renderer.enabled = true;
        }

        base.OnInputHoverOver(e);
    }

    internal override void OnInputHoverOut(InputVO e)
    {
        sphereCol.radius = startRadius;
        if (modelOverlay == null)
        {
            CreateAndAttachModel();
        }
        // A targeted owner keeps its outline after the pointer leaves; otherwise the outline is
        // hidden.
        if (owner.IsTargetted())
        {
            modelOverlay.renderer.enabled = true;
        }
        else
        {
            modelOverlay.renderer.enabled = false;
        }

        base.OnInputHoverOut(e);
    }

    internal override void OnInputDown(InputVO e)
    {
        if (modelOverlay == null)
        {
            CreateAndAttachModel();
        }
        modelOverlay.renderer.enabled = true;

        // The press reaches the owning unit before the base button handling.
        owner.OnInputDown(e);
        base.OnInputDown(e);
    }

    internal void OnStartThrowAttack()
    {
        if (sphereCol != null)
        {
            sphereCol.radius = startRadius * 1.5f;
        }
    }

    internal void OnStopThrowAttack()
    {
        if (sphereCol != null)
        {
            sphereCol.radius = startRadius;
        }
    }

    void OnDrawGizmos()
    {
        if (sphereCol != null)
        {
            // Editor-only sphere showing the current, possibly enlarged, hit radius.
            Gizmos.DrawSphere(transform.position, sphereCol.radius);
        }
    }
}

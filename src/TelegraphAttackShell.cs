/*
 * Shows a flashing, enlarged copy of the owner's model mesh as a warning before a throw attack.
 * OnStartThrowAttack builds the overlay on first use, shows it, tweens its scale and starts the
 * Flash coroutine; OnEndTelegraph stops the flashing and hides it. LateUpdate keeps it on the
 * model, and OnEnable hides any overlay left from earlier use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TelegraphAttackShell : MonoBehaviour
{
    private BaseUnit owner;

    public Material TelegraphOutlineMaterial;

    private GameObject modelOverlay;

    void Awake()
    {
        owner = GetComponent<BaseUnit>();
    }

	void Start () 
    {
	  
    }


    void OnEnable()
    {
        if (modelOverlay != null)
        {
            modelOverlay.renderer .enabled = false;
        }
    }

    protected void CreateAndAttachModel()
    {
        // Built once and kept as a child of the model, so later telegraphs reuse it.
        modelOverlay = new GameObject("TelegraphOutline");
        modelOverlay.layer = LayerMask.NameToLayer("Smoke");

        //parent and update position
        modelOverlay.transform.parent = owner.Model.transform;
        modelOverlay.transform.position = owner.Model.transform.position;
        modelOverlay.transform.rotation = owner.Model.transform.rotation;
        modelOverlay.transform.localScale = owner.Model.transform.localScale * 1.2f;

        //add renderer
        modelOverlay.AddComponent<MeshRenderer>();
        //add filter
        modelOverlay.AddComponent<MeshFilter>();
        modelOverlay.GetComponent<MeshFilter>().mesh = owner.Model.GetComponent<MeshFilter>().sharedMesh;
        //set material
        modelOverlay.renderer.material = TelegraphOutlineMaterial;
        modelOverlay.renderer.enabled = false;
    }


	void Update () 
    {
	    
	}

    public void OnStartThrowAttack(float duration)
    {
        if (modelOverlay == null)
        {
            CreateAndAttachModel();
        }

        modelOverlay.renderer.enabled = true;
        // Reset to 1.2x before tweening; ScaleFrom starts at 2.5x over a quarter of the duration,
        // e.g. 0.5s for a 2s telegraph.
        modelOverlay.transform.localScale = owner.Model.transform.localScale * 1.2f;
        modelOverlay.gameObject.ScaleFrom(owner.Model.transform.localScale * 2.5f, duration *0.25f, 0f, EaseType.easeInCubic);


        // Started by name so OnEndTelegraph can stop it with StopCoroutine("Flash").
        StartCoroutine("Flash");
    }


    IEnumerator Flash()
    {
        // Waiting one frame keeps the overlay shown for the first frame; after that it is visible
        // every other frame until stopped.
        yield return null;

        while (true)
        {

            modelOverlay.renderer.enabled = !modelOverlay.renderer.enabled;
            yield return null;
        }
    }

    public void OnEndTelegraph()
    {
        StopCoroutine("Flash");

        if (modelOverlay != null)
        {
            modelOverlay.renderer.enabled = false;
        }
    }

    private void LateUpdate()
    {

        if (modelOverlay != null)
        {
            modelOverlay.transform.position = owner.Model.transform.position;
        }
    }
}

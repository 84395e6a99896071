/*
 * Swaps a pawn's model renderer, and any health-coat renderers from its Health, to a flash
 * material and back. FlashFor blinks for a set time and SolidFlashFor holds the flash for a set
 * time; each one stops both coroutines first, so only one runs at a time. StopFlashing puts back
 * the materials saved in Awake and runs on enable, on a clear-gameplay event, and when a flash is
 * asked for on an inactive object. OnSpawn and OnUnSpawn add and remove the reset listener and
 * must be called in pairs.
 */
using UnityEngine;
using System.Collections;

public class FlashModel : MonoBehaviour
{
	public Material FlashMaterial;
	
	private Renderer modelToFlash;
	private Renderer[] modelsToFlash;
	private Material originalMaterial;
	private Material[] originalMaterials;
	
	void Awake()
	{
		Pawn pawn = GetComponent<Pawn>();
		modelToFlash = pawn.Model.GetComponent<Renderer>();
		// Materials are captured once, so every restore writes back the materials the renderers
		// had at Awake.
		originalMaterial = modelToFlash.sharedMaterial;
		
		// With no health models both arrays stay null, and each loop below is skipped.
		if(pawn != null && pawn.health != null && pawn.health.GetHealthModels() != null)
		{
			modelsToFlash = GetComponent<Pawn>().health.GetHealthModels();
			originalMaterials = new Material[modelsToFlash.Length];
			for (int i = 0; i < modelsToFlash.Length; i++) 
			{
				originalMaterials[i] = modelsToFlash[i].sharedMaterial;
			}
		}
		else
		{
			modelsToFlash = null;
			originalMaterials = null;
		}
		Init();
	}
	
	void OnEnable()
	{
		Init();
	}	

	public virtual void OnSpawn()
	{
		Messenger<HighLevelEvents>.addListener(HighLevelEvents.OnClearGameplayElements, OnReset);
	}

	public virtual void OnUnSpawn()
	{
		Messenger<HighLevelEvents>.removeListener(HighLevelEvents.OnClearGameplayElements, OnReset);
	}

	private void OnReset()
	{
		Init();
	}
	
	
	
	private void Init()
	{
		StopFlashing();
	}
	public void SolidFlashFor(float flashFor)
	{
		if(gameObject.active)
		{
			StopCoroutine("SolidFlash");
			StopCoroutine("PainFlash");
			StartCoroutine("SolidFlash",flashFor);
		}
		else
		{
			StopFlashing();
		}
	}
	public void FlashFor(float flashFor)
	{
		if(gameObject.active)
		{
			StopCoroutine("SolidFlash");
			StopCoroutine("PainFlash");
			StartCoroutine("PainFlash",flashFor);
		}
		else
		{
			StopFlashing();
		}
	}
	
	public void StopFlashing()
	{
		StopCoroutine("SolidFlash");
		StopCoroutine("PainFlash");
		modelToFlash.material = originalMaterial;
		if(modelsToFlash != null)
		{
			for (int i = 0; i < modelsToFlash.Length; i++) 
			{
				modelsToFlash[i].material = originalMaterials[i];		
			}
		}
	}
	
	
	
	IEnumerator PainFlash(float flashFor)
	{
		float endDuration = flashFor + Time.time;
		bool flashOn = false;
		while(Time.time < endDuration)
		{
			// While paused the model keeps its current material, but the loop still waits on
			// Time.time.
			if(!MainGameScene.paused)
			{
				// Toggles once per frame, so the flash and the original material alternate on
				// every other frame.
				flashOn = !flashOn;
				if(flashOn)
				{
					modelToFlash.material = FlashMaterial;
					if(modelsToFlash != null)
					{
						for (int i = 0; i < modelsToFlash.Length; i++) 
						{
							modelsToFlash[i].material = FlashMaterial;		
						}
					}
				}
				else
				{				
					modelToFlash.material = originalMaterial;
					if(modelsToFlash != null)
					{
						for (int i = 0; i < modelsToFlash.Length; i++) 
						{
							modelsToFlash[i].material = originalMaterials[i];		
						}
					}
				}
			}
			yield return new WaitForEndOfFrame();
		}
		// Always ends on the original materials, even if the last frame showed the flash.
		modelToFlash.material = originalMaterial;
		if(modelsToFlash != null)
		{
			for (int i = 0; i < modelsToFlash.Length; i++) 
			{
				modelsToFlash[i].material = originalMaterials[i];		
			}
		}
	}
	
	IEnumerator SolidFlash(float flashFor)
	{
		modelToFlash.material = FlashMaterial;
		if(modelsToFlash != null)
		{
			for (int i = 0; i < modelsToFlash.Length; i++) 
			{
				modelsToFlash[i].material = FlashMaterial;		
			}
		}
		// The flash lasts flashFor seconds of scaled time before the originals return.
		yield return new WaitForSeconds(flashFor);
		modelToFlash.material = originalMaterial;
		if(modelsToFlash != null)
		{
			for (int i = 0; i < modelsToFlash.Length; i++) 
			{
				modelsToFlash[i].material = originalMaterials[i];		
			}
		}
		
	}
}

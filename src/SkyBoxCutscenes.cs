/*
 * A sky box holding three material slots and a method that puts any material on its renderer.
 */
using UnityEngine;

public class SkyBoxCutscenes : SkyBox 
{
	
	public Material lightworld;
	public Material darkworld;
    public Material clearsightworld;
	
    public void ChangeSkyMaterial(Material mat)
    {
        this.renderer.material = mat;
    }
}

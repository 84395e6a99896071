/*
 * Inspector-set per-arena values: camera color, arena name and beauty camera.
 */
using UnityEngine;

[AddComponentMenu("7Styles/Arena Settings")]
public class ArenaSettings : MonoBehaviour
{
    public Color cameraColor;

    public string ArenaName = "Dirty Pits";



    public Transform arenaBeautyCamera;
}

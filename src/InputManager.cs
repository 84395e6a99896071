/*
 * Per-camera component that turns queued InputVOs into calls on AbstractInput objects under the
 * pointer. Start registers it with InputCentral, which calls ProcessMousePosition for moves and
 * ProcessEvent for everything else. Mouse positions arrive in GUI coordinates and are flipped into
 * screen space before raycasting. ProcessEvent dispatches the hits on inputLayerMask nearest
 * first. When an object stops the chain it clears the event's valid flag, which hides the event
 * from cameras of lower depth.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


[RequireComponent(typeof(Camera))]
public class InputManager : MonoBehaviour {

    public LayerMask inputLayerMask;

    internal Camera cam { get; private set; }

    void Start()
    {
        cam = GetComponent<Camera>();
        InputCentral.Instance.Register(this);
    }

    public void ProcessMousePosition(InputVO e)
    {
        // Positions outside this camera's viewport are left to other managers. The check uses the
        // unflipped position.
        if (!cam.pixelRect.Contains(e.position)) return;


        Vector2 fixedPos = e.position;
        // GUI y counts from the top. For example, y 100 on a 600-pixel-high camera becomes 500.
        fixedPos = new Vector2(fixedPos.x, cam.pixelHeight - fixedPos.y);
        RaycastHit hitInfo;
        Ray ray = cam.ScreenPointToRay(fixedPos);
        // Hover uses only the nearest hit. Finding an AbstractInput marks the event invalid so
        // lower cameras do not retarget it.
        if (Physics.Raycast(ray, out hitInfo, cam.farClipPlane, inputLayerMask))
        {
            e.target = hitInfo.collider.GetComponent<AbstractInput>();
            if (e.target == null) Debug.Log("Target does not exist on '" + hitInfo.collider.gameObject.name + "'");
            else e.valid = false;// breaks the chain
        }
    }


    public void ProcessEvent(InputVO e)
    {
        List<InputVO> eventQueue = new List<InputVO>();
        if (!cam.pixelRect.Contains(e.position)) return;

        Vector2 fixedPos = e.position;
        // IDs up to Mouse7, None included, are mouse and need the flip. Touch positions already
        // count from the bottom.
        if (e.inputID <= InputVO.InputID.Mouse7 )
            fixedPos = new Vector2(fixedPos.x, cam.pixelHeight - fixedPos.y);
        RaycastHit[] hits = GetInputCollisions(fixedPos);
        if (hits.Length > 0)
        {
            for (int k = 0; k < hits.Length; k++)
            {
                RaycastHit hitInfo = hits[k];
                // Clone leaves hitInfo and target unset, so each hit gets its own copy filled
                // here.
                InputVO e_temp = e.Clone() as InputVO;
                e_temp.camera = cam;
                e_temp.position = fixedPos;
                e_temp.hitInfo = hitInfo;
                e_temp.target = hitInfo.collider.GetComponent<AbstractInput>();
                if (e_temp.target == null) Debug.Log("Target does not exist on '" + hitInfo.collider.gameObject.name + "'");
                else
                {
                      eventQueue.Add(e_temp);
                  
                }

            }

            // valid changes only when something was hit, so a miss leaves the event for the next
            // camera.
            e.valid = ProcessEventQueue(eventQueue);//check if chain was broken and continue


        }
    }

    private bool ProcessEventQueue(List<InputVO> eventQueue)
    {
        InputVO e = null;
        // Hits are sorted farthest first, so walking from the end visits the nearest first. The
        // first target with allowInputBehind false returns false and stops the walk.
        for (int i = eventQueue.Count - 1; i >= 0; i--)
        {
            e = eventQueue[i];
            if (e.target != null)
                 e.target.OnInputEvent(e);
            if (!e.target.allowInputBehind) return false;
        }
        return true;
    }

    private RaycastHit[] GetInputCollisions(Vector2 pos)
    {
        Ray ray = cam.ScreenPointToRay(pos);
        Debug.DrawRay(ray.origin, ray.direction * cam.farClipPlane, Color.red, 0.2f);
        RaycastHit[] raycastHits = Physics.RaycastAll(ray, cam.farClipPlane, inputLayerMask);
        if (raycastHits.Length > 0)
        {
            Array.Sort(raycastHits, CompareHits);
        }
        return raycastHits;
    }

    private int CompareHits(RaycastHit x, RaycastHit y)
    {
        // Sorts by descending distance. Hits at 2 and 5 become [5, 2].
        return y.distance.CompareTo(x.distance);
    }
} 

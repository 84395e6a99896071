/*
 * Singleton that collects Unity GUI mouse events and hands them to every registered InputManager.
 * Each OnGUI call turns the current event into an InputVO, queues it and sends the queue at once.
 * Managers are walked from highest camera depth down, and an event one manager marks invalid is
 * skipped by the managers after it. After that pass every InputUp is posted globally, so held
 * objects learn of releases off their collider. Mouse-move targets drive hover over and out on the
 * last hovered object. The queue is discarded after each send.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class InputCentral : MonoBehaviour {
    private static InputCentral _instance;

    public static InputCentral Instance
    {
        get
        {
            // Reuses an instance already in the scene and creates a new GameObject only when none
            // is found.
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(InputCentral)) as InputCentral;

                if (!_instance)
                {
                    var container = new GameObject("InputCentral");
                    _instance = container.AddComponent<InputCentral>();
                }
            }
            return _instance;
        }

    }

    List<InputManager> _managers = new List<InputManager>();

    List<InputVO> eventQueue;
    Vector2 currentMouseDelta = Vector2.zero;

    AbstractInput latestMouseOver;


    internal Event currentEvent
    {
        get;
        private set;
    }

    void Awake()
    {
        if (Config.IsMobile()) Screen.lockCursor = true;
    }

    UnityEngine.Event e = null;
    void OnGUI()
    {
        e = UnityEngine.Event.current;
        // Layout and Ignore passes are skipped so one input yields one queued event.
        if (e.type == EventType.Layout || e.type == EventType.Ignore) return;
        currentEvent = UnityEngine.Event.current;
        ConstructMouseEvents();
        SendEventQueue();

    }


    public void Register(InputManager man)
    {
        _managers.Add(man);
        // Every add or remove re-sorts, so dispatch stays front camera first.
        Refresh();
    }

    public void UnRegister(InputManager man)
    {
        _managers.Remove(man);
        Refresh();
    }


    public void Refresh()
    {
        // Higher depth renders on top, so a camera at depth 1 is asked before one at depth 0.
        _managers = _managers.OrderByDescending(n => n.cam.depth).ToList();
    }


    private void ConstructTouchEvents()
    {
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            InputVO e = new InputVO();
            switch (t.phase)
            {
                // Stationary touches count as drags so held fingers keep producing events. Any
                // other phase stays None and is dropped.
                case TouchPhase.Began: e.inputType = InputVO.InputType.InputDown; break;
                case TouchPhase.Ended: e.inputType = InputVO.InputType.InputUp; break;
                case TouchPhase.Moved: e.inputType = InputVO.InputType.InputDrag; break;
                case TouchPhase.Canceled: e.inputType = InputVO.InputType.TouchCancel; break;
                case TouchPhase.Stationary: e.inputType = InputVO.InputType.InputDrag; break;
            }
            if (e.inputType != InputVO.InputType.None)
            {
                e.inputID = InputVO.TouchIDToInputID(t.fingerId);
                e.touchInfo = t;
                e.position = t.position;
                e.deltaPosition = t.deltaPosition;
                QueueInputEvent(e);
            }
        }
    }

    private void ConstructMouseEvents()
    {
        InputVO e = new InputVO();
        switch (currentEvent.type)
        {
            case EventType.MouseDown: e.inputType = InputVO.InputType.InputDown; break;
            case EventType.MouseUp: e.inputType = InputVO.InputType.InputUp; break;
            case EventType.MouseDrag: e.inputType = InputVO.InputType.InputDrag; break;
            case EventType.MouseMove: e.inputType = InputVO.InputType.MouseMove; break;
            // Repaint is treated as a move so hover refreshes on every repaint, not only on real
            // mouse motion.
            case EventType.Repaint: e.inputType = InputVO.InputType.MouseMove; break;
            
        }

        if (currentEvent.type == EventType.MouseDrag)
        {
            // The delta persists between events, so non-drag events carry the last drag delta.
            currentMouseDelta = currentEvent.delta;
        }


        if (e.inputType != InputVO.InputType.None)
        {
            // Move events keep inputID None, which IsMouse still counts as mouse in the hover pass
            // below.
            if (e.inputType != InputVO.InputType.MouseMove)
                e.inputID = InputVO.MouseButtonToInputID(currentEvent.button);
            

            e.position = currentEvent.mousePosition;
            // GUI y grows downward, so the delta's y is negated.
            e.deltaPosition = new Vector2(currentMouseDelta.x, -currentMouseDelta.y);
            QueueInputEvent(e);
        }
    }

    private void QueueInputEvent(InputVO e)
    {
        if (eventQueue == null) eventQueue = new List<InputVO>();
        eventQueue.Add(e);
    }

    private void SendEventQueue()
    {
        if (eventQueue == null) return;
        for (int i = 0; i < _managers.Count; i++)
        {
            InputManager man = _managers[i];
            // Managers of disabled cameras neither see nor block events.
            if (man.cam.enabled)
            {
                for (int k = 0; k < eventQueue.Count; k++)
                {
                    InputVO e = eventQueue[k];
                    // An event that a higher-depth manager has invalidated is skipped by the
                    // remaining ones.
                    if (e.valid)
                    {
                        if (e.inputType == InputVO.InputType.MouseMove) man.ProcessMousePosition(e);
                        else man.ProcessEvent(e);
                    }
                }

            }
        }
        for (int i = 0; i < eventQueue.Count; i++)
        {
            InputVO e = eventQueue[i];
            // Posted whether or not the event is still valid, so an object whose collider the
            // release missed can still unregister.
            if (e.inputType == InputVO.InputType.InputUp) Messenger<InputMessage, InputVO>.postMessage(InputMessage.InputUp, e);


            if (e.inputType == InputVO.InputType.MouseMove && e.IsMouse())
            {
                if (e.target == null)
                {//left the hover target
                    if (latestMouseOver != null) latestMouseOver.OnInputHoverOut(e);
                    latestMouseOver = null;

                }
                else if (e.target != latestMouseOver)
                {
                    // Switching targets sends hover out to the old object before hover over to the
                    // new one.
                    if (latestMouseOver != null) latestMouseOver.OnInputHoverOut(e);
                    latestMouseOver = e.target;
                    latestMouseOver.OnInputHoverOver(e);
                }

            }
        }
        eventQueue = null;
    }


}

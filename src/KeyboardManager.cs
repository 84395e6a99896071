/*
 * Opens and closes the on-screen keyboard in response to the KeyboardEvent Open and Close messages
 * and reports the typed text. Opening starts an empty keyboard and posts Opened. While the
 * keyboard is active, Update copies its text each frame and posts Closed with that text once the
 * user finishes. A Close request posts Closed after deactivating it.
 */
using UnityEngine;

public class KeyboardManager : MonoBehaviour {

    TouchScreenKeyboard _keyboard;

    private string _keyboardText;

    void Awake()
    {
        Messenger<KeyboardEvent>.addListener(KeyboardEvent.Open, OnOpenKeyboard);
        Messenger<KeyboardEvent>.addListener(KeyboardEvent.Close, OnCloseKeyboard);
    }

    void Update()
    {
        if(!KeyboardActive()) return;
        _keyboardText = _keyboard.text;


        if (_keyboard.done)
            Messenger<KeyboardEvent, string>.postMessage(KeyboardEvent.Closed, _keyboardText);
    }

    void OnOpenKeyboard()
    {
        _keyboardText = string.Empty;
        _keyboard = TouchScreenKeyboard.Open(_keyboardText);

        Messenger<KeyboardEvent>.postMessage(KeyboardEvent.Opened);
    }

    void OnCloseKeyboard()
    {
        if (!KeyboardActive()) return;

        // The text is read before deactivating so the final input is included.
        _keyboardText = _keyboard.text;

        _keyboard.active = false;
        Messenger<KeyboardEvent, string>.postMessage(KeyboardEvent.Closed, _keyboardText);
    }

    private bool KeyboardActive()
    {
        return _keyboard != null && _keyboard.active;
    }


}

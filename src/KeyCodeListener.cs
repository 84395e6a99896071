/*
 * Persistent singleton that watches typed characters for registered key sequences. Each pattern
 * maps to how many of its characters have been matched in a row. On KeyDown the character is
 * remembered, and on KeyUp every pattern either advances or restarts. A pattern that reaches its
 * full length restarts and posts a Match message with its text. Check posts Match for a registered
 * pattern directly.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class KeyCodeListener : MonoBehaviour
{
    private static KeyCodeListener _instance;

    Dictionary<string, int> _patterns = new Dictionary<string, int>();

    public static KeyCodeListener Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(KeyCodeListener)) as KeyCodeListener;

                if (!_instance)
                {
                    var container = new GameObject("KeyCodeListener");
                    _instance = container.AddComponent<KeyCodeListener>();
                    // Only a container created here is kept across scene loads. An instance found
                    // in the scene is not marked.
                    DontDestroyOnLoad(container);
                }
            }
            return _instance;
        }

    }
   
    private char _latest;

    void OnGUI()
    {
        int curIndex = 0;
        bool foundMatch = false;

        Event e = Event.current;
        if (e.isKey)
        {
            if (e.type == EventType.KeyDown) _latest = e.character;
            else if (e.type == EventType.KeyUp)
            {
                // Keys are copied first because values are written inside the loop, which
                // enumerating the dictionary itself would not allow.
                string[] patterns = _patterns.Keys.ToArray();
                foreach (string pattern in patterns)
                {
                    curIndex = _patterns[pattern];
                    // With pattern "abc", after a and b the index is 2. Typing c makes it 3, equal
                    // to the length, so it resets to 0 and posts Match.
                    if (pattern[curIndex] == _latest)
                    {//match
                        foundMatch = true;
                        curIndex++;
                        if (curIndex >= pattern.Length)
                        {//success 
                            _patterns[pattern] = 0;
                            Messenger<KeyCodeEvent, string>.postMessage(KeyCodeEvent.Match, pattern);
                        }
                        else
                        {
                            _patterns[pattern] = curIndex;
                        }

                    }
                    else _patterns[pattern] = 0;
                }
                if (!foundMatch)
                {
                    foreach (string pattern in patterns) _patterns[pattern] = 0;
                }
                // A later KeyUp without a new KeyDown then compares against a space instead of the
                // previous key.
                _latest = ' ';
            }
        }
    }

    public void Add(string pattern) {
        // Dictionary.Add throws for a pattern that is already registered. A new pattern starts
        // with nothing matched.
        _patterns.Add(pattern, 0);
    }
    public void Remove(string pattern)
    {
        _patterns.Remove(pattern);
    }   
    /// <summary>
    /// Posts Match only if the pattern is registered, whatever its progress.
    /// </summary>
    public void Check(string pattern)
    {
        string[] patterns = _patterns.Keys.ToArray();
        foreach (string s in patterns)
        {
            if (s == pattern) Messenger<KeyCodeEvent, string>.postMessage(KeyCodeEvent.Match, s);
        }
    }
}

// The start: does what the engine does when it loads the first scene (one GameObject holding AppStartupScene and
// ApplicationMain), then steps the frame loop; each line typed on standard input becomes key presses and typed
// characters. The log goes to standard output. Ends at the end of input.
using System;
using UnityEngine;

static class Program
{
	static void Main ()
	{
		Engine.RegisterScene ("AppStartup", () =>
		{
			var go = new GameObject ("AppStartup");
			go.AddComponent<AppStartupScene> ();
			go.AddComponent<ApplicationMain> ();
		});
		Engine.LoadScene ("AppStartup");
		Engine.Step (60);
		string line;
		while ((line = Console.ReadLine ()) != null)
		{
			Engine.Type (line);
			Engine.Step (30);
		}
		Engine.Step (30);
		Engine.SendToAll ("OnApplicationQuit");
	}
}

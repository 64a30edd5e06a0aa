// The start: plays Unity's part and no more. It creates the GameController, runs frames for N seconds
// of game time (the argument, 10 by default), then quits like a closed app.
using System.Globalization;
using UnityEngine;

float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;
new GameObject("GameController").AddComponent<GameController>();
Engine.Run(seconds);
Engine.Quit();

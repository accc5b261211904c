using System;

// The host: builds the scene, starts it, then plays the commands typed on standard input.
new PlannerScene();
Console.WriteLine("Land-use planner. Commands: press, mouse, click, type, show (see README).");
new Player(Console.In).Run();

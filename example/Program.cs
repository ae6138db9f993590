// The host: does the Unity player's part. It registers the builder of the Game scene, sets the screen,
// loads the scene and runs the stand-in player on standard input (see README for the commands).
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;

public static class Program
{
	public static void Main(string[] args)
	{
		int width = args.Length > 1 ? int.Parse(args[0]) : 1280;
		int height = args.Length > 1 ? int.Parse(args[1]) : 720;
		GameScene.Start(width, height);
		Device.Run(Console.In, Console.Out);
	}
}

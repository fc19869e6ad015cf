using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;

/// <summary>
/// Each test runs in its own load of the game, as a new start of the program would: the game's
/// singletons and the stand-ins' static state begin empty, with a new data folder.
/// </summary>
public static class Fresh
{
	sealed class Context : AssemblyLoadContext
	{
		public Context() : base(isCollectible: true) { }
		protected override Assembly Load(AssemblyName name)
		{
			if (name.Name != "Game" && name.Name != "Start" && name.Name != "Tests") return null;
			return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
		}
	}

	/// <summary>Outside a fresh load, runs the calling test in one and answers true (the caller
	/// returns); inside it, starts the engine on a new data folder and answers false.</summary>
	public static bool Rerun(object test, [CallerMemberName] string method = "")
	{
		if (AssemblyLoadContext.GetLoadContext(typeof(Fresh).Assembly) != AssemblyLoadContext.Default)
		{
			string data = dataOfRun ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
			Engine.Reset(data);
			Debug.echo = false;
			return false;
		}
		Run(test, method, null);
		return true;
	}

	static string dataOfRun;

	/// <summary>Starts the program again on the same data folder: runs the named method of the test in
	/// a new load of the game.</summary>
	public static void Restart(object test, string method)
	{
		Run(test, method, Application.persistentDataPath);
	}

	static void Run(object test, string method, string data)
	{
		var context = new Context();
		try
		{
			var tests = context.LoadFromAssemblyName(new AssemblyName("Tests"));
			tests.GetType("Fresh").GetField("dataOfRun", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, data);
			var type = tests.GetType(test.GetType().FullName);
			type.GetMethod(method).Invoke(Activator.CreateInstance(type), null);
		}
		catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
		finally { context.Unload(); }
	}
}

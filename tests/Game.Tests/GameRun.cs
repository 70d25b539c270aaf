// Test helper: starts the game through the start (Player.Host) in a data folder of its own, as a
// fresh program would, and runs the start's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests {
	public class GameRun : IDisposable {
		// The game's static fields as a fresh program has them, taken before any test runs.
		static readonly List<(FieldInfo field, object value)> statics = TakeStatics();

		public readonly string data = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		readonly TextWriter stdout = Console.Out, stderr = Console.Error;
		readonly StringWriter output = new StringWriter(), log = new StringWriter();

		public GameRun(string url = null) {
			Directory.CreateDirectory(data);
			Environment.SetEnvironmentVariable("GAME_DATA", data);
			Console.SetOut(output);
			Console.SetError(log);
			Start(url);
		}

		// Starts the program again on the same data, as a second launch.
		public void Start(string url = null) {
			foreach (var (field, value) in statics) {
				field.SetValue(null, value is Array a ? a.Clone() : value);
			}
			Host.Start(url);
		}

		// Runs the start's commands, one a line.
		public GameRun Do(string script) {
			foreach (string line in script.Split('\n')) {
				Host.Run(line);
			}
			return this;
		}

		public string Screen => Host.Show();

		// What the program printed (OpenURL, Analytics, notifications...).
		public string Output => output.ToString();

		// A script that throws is logged and the frame goes on, as in Unity; a test fails on it.
		public void Dispose() {
			Console.SetOut(stdout);
			Console.SetError(stderr);
			try {
				Directory.Delete(data, true);
			} catch (IOException) {
			}
			Assert.DoesNotContain("Exception:", log.ToString());
		}

		static List<(FieldInfo, object)> TakeStatics() {
			var list = new List<(FieldInfo, object)>();
			foreach (Type t in typeof(Game).Assembly.GetTypes()) {
				if (t.IsGenericTypeDefinition) {
					continue;
				}
				RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!f.IsLiteral && !f.IsInitOnly) {
						object v = f.GetValue(null);
						list.Add((f, v is Array a ? a.Clone() : v));
					}
				}
			}
			return list;
		}
	}
}

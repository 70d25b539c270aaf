// The start (host) program: stands in for Unity starting the game. It starts at TitleScene and runs
// the commands of a script file, or of standard input, one a line (see Host for the commands).
//   dotnet run --project player [-- --url URL] [SCRIPT]
using System;
using System.IO;

namespace Player {
	static class Program {
		static int Main(string[] args) {
			string url = null;
			string script = null;
			for (int i = 0; i < args.Length; i++) {
				if (args[i] == "--url" && i + 1 < args.Length) {
					url = args[++i];
				} else {
					script = args[i];
				}
			}
			TextReader input = script != null ? new StreamReader(script) : Console.In;
			Host.Start(url);
			string line;
			while ((line = input.ReadLine()) != null) {
				try {
					Host.Run(line);
				} catch (Exception e) {
					// A command that cannot be carried out is told of and the script goes on.
					Console.Out.WriteLine("! " + line.Trim() + ": " + e.Message);
				}
			}
			return 0;
		}
	}
}

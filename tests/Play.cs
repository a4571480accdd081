using System;
using System.Diagnostics;
using System.IO;

/// <summary>Runs the start in a process of its own, as README says, feeding it a player's commands.</summary>
static class Play {
	/// <summary>A fresh device data folder.</summary>
	public static string NewDevice() {
		string dir = Path.Combine(Path.GetTempPath(), "quiz-test-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dir);
		return dir;
	}

	/// <summary>Runs the start on a device folder with the commands (one a line) and returns all it printed; an option NAME=VALUE is a setting.</summary>
	public static string Run(string device, string commands, params string[] options) {
		ProcessStartInfo start = new ProcessStartInfo("dotnet") {
			RedirectStandardInput = true,
			RedirectStandardOutput = true,
			RedirectStandardError = true,
			WorkingDirectory = AppContext.BaseDirectory
		};
		start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "example.dll"));
		start.ArgumentList.Add("--data");
		start.ArgumentList.Add(device);
		foreach(string o in options)
			if(o.Contains('='))
				start.Environment[o.Split('=')[0]] = o.Split('=')[1];
			else
				start.ArgumentList.Add(o);
		using(Process p = Process.Start(start)) {
			var error = p.StandardError.ReadToEndAsync();
			var output = p.StandardOutput.ReadToEndAsync();
			p.StandardInput.Write(commands.Replace("; ", "\n") + "\nquit\n");
			p.StandardInput.Close();
			if(!p.WaitForExit(180000)) {
				p.Kill(true);
				throw new TimeoutException(output.Result);
			}
			return output.Result + error.Result;
		}
	}

	/// <summary>The commands that register a new player with the name and bring up the menu.</summary>
	public const string Register = "wait 5; press Screens/Login/Main/Start; type Screens/Login/Register/Name Alice; press Screens/Login/Register/OK; wait 8";
}

using System;
using System.Diagnostics;
using System.IO;
using System.Text.Json.Nodes;

namespace Tests
{
	/// <summary>Starts the game through the host, in its own process, fed commands as a user types them.</summary>
	public static class HostRun
	{
		public static string NewDataFolder()
		{
			var dir = Path.Combine(Path.GetTempPath(), "dropnup-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		/// <summary>A data folder of a player who has played before: the game's own save of a first start, with games played and the tutorial done.</summary>
		public static string ReturningPlayer(int last = 17, int best = 42)
		{
			var data = NewDataFolder();
			Run(data, "wait 1", "quit");
			EditSave(data, player =>
			{
				player["score"] = new JsonObject { ["first"] = last, ["last"] = last, ["best"] = best, ["average"] = last, ["count"] = 2 };
				player["hasCompletedTutorial"] = true;
			});
			return data;
		}

		/// <summary>The player's save in a data folder, as the game wrote it.</summary>
		public static JsonNode Save(string data) => JsonNode.Parse(File.ReadAllText(Path.Combine(data, "Player.ins")));

		/// <summary>Changes the player's save in a data folder.</summary>
		public static void EditSave(string data, Action<JsonNode> edit)
		{
			var player = Save(data);
			edit(player);
			File.WriteAllText(Path.Combine(data, "Player.ins"), player.ToJsonString());
		}

		public static string Run(string data, params string[] commands) => RunWith(data, "", commands);

		/// <summary>The host in a time zone (TZ) where the local hour is <paramref name="hour"/>; the tests' own process keeps its zone.</summary>
		public static string RunAtHour(int hour, string data, params string[] commands)
		{
			// Etc/GMT-N is N hours east of UTC.
			int offset = ((hour - DateTime.UtcNow.Hour) % 24 + 24) % 24;
			offset = offset > 12 ? offset - 24 : offset;
			return RunWith(data, "", offset == 0 ? "UTC" : $"Etc/GMT{(offset > 0 ? "-" : "+")}{Math.Abs(offset)}", commands);
		}

		public static string RunWith(string data, string options, params string[] commands) => RunWith(data, options, null, commands);

		static string RunWith(string data, string options, string zone, string[] commands)
		{
			var host = typeof(Host.Program).Assembly.Location;
			var info = new ProcessStartInfo("dotnet", $"\"{host}\" --data \"{data}\" {options}")
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			if (zone != null)
			{
				info.Environment["TZ"] = zone;
			}
			using var process = Process.Start(info);
			var error = process.StandardError.ReadToEndAsync();
			var output = process.StandardOutput.ReadToEndAsync();
			foreach (var command in commands)
			{
				process.StandardInput.WriteLine(command);
			}
			process.StandardInput.Close();
			if (!process.WaitForExit(300000))
			{
				process.Kill(true);
				throw new TimeoutException("the host did not finish: " + output.Result);
			}
			return output.Result + error.Result;
		}
	}
}

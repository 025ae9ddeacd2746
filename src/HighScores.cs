using System;
using System.Collections.Generic;
using System.Net.Http;

namespace ConqueringOneself
{
	/// <summary>
	/// The online score client, plain text over HTTP. The server's address comes from the
	/// CONQUERINGONESELF_SCORE_SERVER environment variable and ends with "/".
	/// </summary>
	public static class HighScores
	{
		public static string server = Environment.GetEnvironmentVariable("CONQUERINGONESELF_SCORE_SERVER") ?? "http://localhost:8765/";
		
		// the list shown by VIEW HIGH SCORES, highest level first
		public static List<Score> scores = new List<Score>();
		
		private static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
		
		// asks the server for a new user id; -1 when the server can't be reached or answers wrongly
		public static int GetID()
		{
			try {
				return Convert.ToInt32(client.GetStringAsync(server + "id").Result.Trim());
			} catch (Exception) {
				return -1;
			}
		}
		
		public static void SubmitScore(int uid, string name, int level)
		{
			try {
				client.PostAsync(server + "score", new StringContent(uid + " " + level + " " + name)).Result.EnsureSuccessStatusCode();
			} catch (Exception) {
				// the title screen works without the server; the next visit to it submits again
			}
		}
		
		// each line of the server's list is "uid level name"
		public static void UpdateScores()
		{
			try {
				List<Score> fetched = new List<Score>();
				foreach (string line in client.GetStringAsync(server + "scores").Result.Split('\n', StringSplitOptions.RemoveEmptyEntries)) {
					string[] split = line.Split(' ', 3);
					fetched.Add(new Score(Convert.ToInt32(split[0]), split[2], Convert.ToInt32(split[1])));
				}
				scores = fetched;
			} catch (Exception) {
				// keeps the last list that was fetched
			}
		}
	}
}

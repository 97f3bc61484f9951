// Stand-in for the iOS Game Center plugin bindings (sign-in, achievements, leaderboard). Sign-in is a
// service; this is not the real plugin: the player comes from the settings "GameCenterPlayerId" and
// "GameCenterAlias", and achievements and scores are kept in memory by this process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public enum GameCenterLeaderboardTimeScope { Today, Week, AllTime }

public class GameCenterAchievement
{
	public string identifier;
	public bool completed;

	public GameCenterAchievement(Hashtable ht)
	{
		identifier = (string)ht["identifier"];
		completed = (bool)ht["completed"];
	}
}

public class GameCenterAchievementMetadata
{
	public string identifier, title;

	public GameCenterAchievementMetadata(string identifier, string title)
	{
		this.identifier = identifier;
		this.title = title;
	}
}

public static class GameCenterBinding
{
	static bool authenticated;
	static readonly Dictionary<string, float> achieved = new Dictionary<string, float>();
	static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
	static readonly string[] known = { "First_computer_win", "Three_move_checkmate", "Two_move_checkmate", "Win_with_Bishop", "Win_with_Knight", "Win_with_Pawn", "Win_with_Rook", "Outmanned_but_not_outgunned", "The_elitists" };

	public static bool isGameCenterAvailable() { return PeerLink.Pref("GameCenterPlayerId") != string.Empty; }

	public static void authenticateLocalPlayer()
	{
		authenticated = isGameCenterAvailable();
		if (authenticated)
			PeerLink.Post(GameCenterManager.PlayerAuthenticated);
		else
			PeerLink.Post(() => GameCenterManager.PlayerFailedToAuthenticate("No Game Center player is signed in."));
	}

	public static string playerIdentifier() { return authenticated ? PeerLink.Pref("GameCenterPlayerId") : null; }

	public static string playerAlias() { return authenticated ? PeerLink.Pref("GameCenterAlias") : null; }

	public static void reportAchievement(string id, float percent)
	{
		if (!authenticated) {
			PeerLink.Post(GameCenterManager.ReportAchievementFailed);
			return;
		}
		float old;
		achieved[id] = achieved.TryGetValue(id, out old) ? Math.Max(old, percent) : percent;
		PeerLink.Post(GameCenterManager.ReportAchievementFinished);
	}

	public static void getAchievements()
	{
		PeerLink.Post(() => GameCenterManager.AchievementsLoaded(achieved.Select(p => new GameCenterAchievement(new Hashtable { { "identifier", p.Key }, { "completed", p.Value >= 100 } })).ToList()));
	}

	public static void retrieveAchievementMetadata()
	{
		PeerLink.Post(() => GameCenterManager.AchievementMetadataLoaded(known.Union(achieved.Keys).Select(k => new GameCenterAchievementMetadata(k, k.Replace('_', ' '))).ToList()));
	}

	public static void resetAchievements()
	{
		achieved.Clear();
		Debug.Log("Game Center: achievements reset");
	}

	public static void reportScore(long score, string leaderboardId)
	{
		if (!authenticated)
			return;
		long old;
		scores[leaderboardId] = scores.TryGetValue(leaderboardId, out old) ? Math.Max(old, score) : score;
		Debug.Log("Game Center: score " + score + " reported to " + leaderboardId);
	}

	public static void showAchievements()
	{
		// Writes the stored achievements to the log, where the real binding presents the Game
		// Center achievements view; no view opens here.
		Debug.Log("Game Center achievements: " + (achieved.Count == 0 ? "none" : string.Join(", ", achieved.Select(p => p.Key.Replace('_', ' ') + " " + p.Value + "%"))));
	}

	public static void showLeaderboardWithTimeScope(GameCenterLeaderboardTimeScope scope)
	{
		// Logs instead of presenting the leaderboard view, and the scope only labels the line:
		// every kept score shows whatever the scope, one best score per leaderboard, under the
		// local player's alias.
		Debug.Log("Game Center leaderboard (" + scope + "): " + (scores.Count == 0 ? "no scores" : string.Join(", ", scores.Select(p => p.Key + " " + playerAlias() + " " + p.Value))));
	}
}

public static class GameCenterManager
{
	public static event Action playerAuthenticated, reportAchievementFinished, reportAchievementFailed;
	public static event Action<string> playerFailedToAuthenticate;
#pragma warning disable 67 // the stand-in's player never signs out
	public static event Action playerLoggedOut;
#pragma warning restore 67
	public static event Action<List<GameCenterAchievementMetadata>> achievementMetadataLoaded;
	public static event Action<List<GameCenterAchievement>> achievementsLoaded;

	internal static void PlayerAuthenticated() { playerAuthenticated?.Invoke(); }
	internal static void PlayerFailedToAuthenticate(string error) { playerFailedToAuthenticate?.Invoke(error); }
	internal static void ReportAchievementFinished() { reportAchievementFinished?.Invoke(); }
	internal static void ReportAchievementFailed() { reportAchievementFailed?.Invoke(); }
	internal static void AchievementMetadataLoaded(List<GameCenterAchievementMetadata> m) { achievementMetadataLoaded?.Invoke(m); }
	internal static void AchievementsLoaded(List<GameCenterAchievement> a) { achievementsLoaded?.Invoke(a); }
}

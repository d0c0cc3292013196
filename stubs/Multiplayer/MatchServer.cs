// Stand-in for the game's multiplayer server (users and turn-based matches): it keeps them in a
// folder on this machine (GAME_SERVER_PATH, default game_server in the temp folder), so both
// players of a match can play here one after the other; GAME_PLAYER is the user playing (a name,
// default Player). It works on strings: ids, names and the match text the game encodes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public static class MatchServer
{
    public static string player => Setting("GAME_PLAYER", "Player");

    static string Setting(string name, string fallback)
    {
        var v = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(v) ? fallback : v;
    }

    static string Folder(string sub)
    {
        var p = Path.Combine(Setting("GAME_SERVER_PATH", Path.Combine(Path.GetTempPath(), "game_server")), sub);
        Directory.CreateDirectory(p);
        return p;
    }

    // users.txt: "objectId name", one user a line.
    static string UsersFile => Path.Combine(Folder(""), "users.txt");

    static string[][] Users() => File.Exists(UsersFile) ? File.ReadAllLines(UsersFile).Select(l => l.Split(' ', 2)).ToArray() : new string[0][];

    /// <summary>The user's objectId; a new name becomes a new user.</summary>
    public static string SignIn(string userName)
    {
        var user = Users().FirstOrDefault(u => u[1] == userName);
        if (user != null) return user[0];
        var id = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
        File.AppendAllLines(UsersFile, new[] { id + " " + userName });
        return id;
    }

    public static string GetUserName(string objectId) => Users().FirstOrDefault(u => u[0] == objectId)?[1];

    /// <summary>Another known user's objectId, or null.</summary>
    public static string FindOpponent(string objectId) => Users().FirstOrDefault(u => u[0] != objectId)?[0];

    // matches/<id>.txt: the two users' objectIds on the first line, then the game's match text.
    static string MatchFile(string id) => Path.Combine(Folder("matches"), id + ".txt");

    /// <summary>A new match's id, in the order matches are opened.</summary>
    public static string OpenMatch(string user0, string user1)
    {
        var id = "match" + (Directory.GetFiles(Folder("matches")).Length + 1).ToString("D4");
        File.WriteAllText(MatchFile(id), user0 + " " + user1 + "\n");
        return id;
    }

    /// <summary>The texts of the user's matches, oldest first.</summary>
    public static List<string> GetMatches(string objectId) => Directory.GetFiles(Folder("matches")).OrderBy(f => f)
        .Select(File.ReadAllText).Where(t => t.Split('\n')[0].Split(' ').Contains(objectId))
        .Select(t => t.Substring(t.IndexOf('\n') + 1)).ToList();

    public static void StoreMatch(string matchId, string data)
    {
        var text = File.ReadAllText(MatchFile(matchId));
        File.WriteAllText(MatchFile(matchId), text.Substring(0, text.IndexOf('\n') + 1) + data);
    }
}

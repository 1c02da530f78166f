// Stand-in for the game's own service registry and rich presence service, which do not run here.
using Steamworks;
using System;
using System.Collections.Generic;

public static class GameHandler
{
    private static readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

    /// <summary>The host registers the game's service; null removes it.</summary>
    public static void RegisterService<T>(T service) where T : class
    {
        _services[typeof(T)] = service;
    }

    public static T GetService<T>() where T : class
    {
        return _services.TryGetValue(typeof(T), out object service) ? service as T : null;
    }
}

/// <summary>Holds the game's own rich presence keys and sends them through SteamFriends.</summary>
public class RichPresenceService
{
    private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

    public void SetRichPresence(string key, string value)
    {
        _values[key] = value;
        SteamFriends.SetRichPresence(key, value);
    }

    /// <summary>Resends every stored key at once, where the game would on its next update.</summary>
    public void Dirty()
    {
        foreach (var pair in _values) SteamFriends.SetRichPresence(pair.Key, pair.Value);
    }
}

using System.Linq;
using HardCrash;
using MoreMountains.HighroadEngine;
using UnityEngine;
using Xunit;

public class RaceTests
{
    public RaceTests() => PlayerLoop.Reset();

    [Fact]
    public void LocalLobbyHoldsTwisterPlayerAndThreeBots()
    {
        new GameObject("lobby").AddComponent<LocalLobbyManagerHC>();

        var players = LocalLobbyManager.Instance.Players().Values.OrderBy(p => p.Position).ToList();

        Assert.Equal(new[] { "player1", "bot2", "bot3", "bot4" }, players.Select(p => p.Name));
        Assert.Equal(new[] { 0, 1, 2, 3 }, players.Select(p => p.VehicleSelectedIndex));
        Assert.Equal(new[] { false, true, true, true }, players.Select(p => p.IsBot));
        Assert.Equal("Twister", players[0].VehicleName);
    }
}

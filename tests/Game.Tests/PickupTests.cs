/*
 * Checks that pickups made from the prefabs in Protos credit what they carry. PickupProtos must
 * run after CastleFixture.Build and before anything drops or is made with Pickup.Create. Credits
 * are read from Game.shekels through Decryptionnum, from Game.screams and from
 * PowerupStocks.stocks, after a tap, OnPress messages or the sweep that Game.Lose runs.
 */
using UnityEngine;
using Xunit;

// Job 8: pickups dropped by heroes and traps are tapped or swept and credit what they carry.
public class PickupTests
{
    // The pickup prefabs Protos holds (shekel, scream, powerup with its three models).
    public static void PickupProtos()
    {
        Host.BuildScene(() =>
        {
            Protos.shekel = Proto("Shekel");
            // Scream pickups carry the ScreamPickup tag, which PlacementTests counts after using
            // the garbage can.
            Protos.scream = Proto("Scream", "ScreamPickup");
            Protos.powerupPickup = Proto("PowerupPickup");
            // The powerup prefab also gets a PowerupPickup with three child models.
            PowerupPickup models = Protos.powerupPickup.gameObject.AddComponent<PowerupPickup>();
            models.doomsday = CastleFixture.New("Doomsday", Protos.powerupPickup).transform;
            models.megaScream = CastleFixture.New("MegaScream", Protos.powerupPickup).transform;
            models.shield = CastleFixture.New("Shield", Protos.powerupPickup).transform;
        });
    }

    /// <summary>
    /// Each prototype is a Rigidbody and a Pickup, turned into a prefab.
    /// </summary>
    static Transform Proto(string name, string tag = null)
    {
        GameObject go = CastleFixture.New(name, null, tag);
        go.AddComponent<Rigidbody>();
        go.AddComponent<Pickup>();
        return Host.MakePrefab(go).transform;
    }

    [Fact]
    public void AKilledHeroDropsAShekelThatATapCredits()
    {
        CastleFixture f = CastleFixture.Build();
        PickupProtos();
        Character hero = HeroTests.Hero(new Coords(5, 3));
        // A chance of 1 makes the kill always drop a shekel.
        hero.doomShekelChance = 1;
        Host.Step();
        // 1000 damage is well over the hero's default health of 100, so one hit kills him.
        hero.attackable.Hit(1000, f.game.gameObject);
        Pickup drop = Object.FindObjectOfType(typeof(Pickup)) as Pickup;
        Assert.Equal(PickupType.doomShekel, drop.type);

        int shekels = globalData.Decryptionnum(Game.shekels);
        // Two presses in the same frame, before the step, must still credit the pickup only once.
        Host.SendMessageTo(drop.gameObject, "OnPress", true);
        Host.SendMessageTo(drop.gameObject, "OnPress", true);
        Host.Step();
        Assert.Equal(shekels + 2, globalData.Decryptionnum(Game.shekels));   // doubled, once
        // After the step the pickup is destroyed, so the Unity object tests false.
        Assert.False(drop);
    }

    [Fact]
    public void ScreamAndPowerupPickupsCreditTheirKind()
    {
        CastleFixture.Build();
        PickupProtos();
        // Screams start at 10, so one scream pickup gives 11.
        Game.screams = 10;
        Pickup.Create(Vector3.zero, PickupType.scream).GetComponent<Pickup>().OnTap();
        Assert.Equal(11, Game.screams);

        Transform power = Pickup.Create(Vector3.zero, PickupType.powerup);
        // The kind is set before the tap, and the tap adds one to that powerup's stock.
        power.GetComponent<PowerupPickup>().type = Powerup.shield;
        int stock = PowerupStocks.stocks[(int)Powerup.shield];
        power.GetComponent<Pickup>().OnTap();
        Assert.Equal(stock + 1, PowerupStocks.stocks[(int)Powerup.shield]);
    }

    [Fact]
    public void TheNightsEndCollectsShekelsAndPowerupsAndDropsScreams()
    {
        CastleFixture f = CastleFixture.Build();
        NightTests.NightScene(f);
        HeroTests.PrincessAtMachine(f);
        PickupProtos();
        f.game.state = Game.State.playing;
        Transform shekel = Pickup.Create(Vector3.zero, PickupType.doomShekel);
        Transform scream = Pickup.Create(Vector3.zero, PickupType.scream);
        // One frame runs so both pickups are in the scene before the sweep.
        Host.Step();
        int shekels = globalData.Decryptionnum(Game.shekels);
        // Losing sweeps the pickups: after a frame both are gone, and shekels have risen by 2.
        Game.Lose();
        Host.Step();
        Assert.False(shekel);
        Assert.False(scream);
        Assert.Equal(shekels + 2, globalData.Decryptionnum(Game.shekels));
    }
}

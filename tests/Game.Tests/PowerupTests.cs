/*
 * Drives the powerup, buy and recapture buttons through a built castle scene by sending OnClick
 * and stepping frames. It then checks stock counts in PowerupStocks.stocks, evilness through
 * globalData.Decryptionnum, and the state of heroes, the shield and the princesses. Each test
 * calls CastleFixture.Build first, because Button and the HeroTests helpers add their objects into
 * that scene. Static flags such as PowerupButton.tutorialMode, PrincessShield.activated and
 * Game.evilness live across tests, so each one is set just before the click it affects.
 */
using UnityEngine;
using Xunit;

// Job 9: powerups from stock (doomsday, princess shield, mega scream), stock bought with
// evilness, and the flying monkey's recapture of the princess.
public class PowerupTests
{
    /// <summary>
    /// Sets the stock before the scene is built, so the button's first frame already sees it. It
    /// builds a PowerupButton with a count label, a small sprite and inactive intro and store
    /// children, plus a Doomsday object. It then clears tutorialMode, sets activeGroup and steps
    /// one frame, so the button has updated before the test clicks it.
    /// </summary>
    static PowerupButton Button(Powerup powerup, int stock)
    {
        PowerupStocks.stocks[(int)powerup] = stock;
        PowerupButton button = null;
        Host.BuildScene(() =>
        {
            button = CastleFixture.Add<PowerupButton>("Btn" + powerup);
            button.gameObject.AddComponent<UISprite>();
            button.powerup = powerup;
            button.count = CastleFixture.Add<UILabel>("Count", button.transform);
            button.smallButton = CastleFixture.Add<UISprite>("Small", button.transform);
            button.intro = CastleFixture.New("Intro", button.transform);
            button.intro.SetActive(false);
            button.powerupStore = CastleFixture.New("Store", button.transform);
            button.powerupStore.SetActive(false);
            Doomsday d = CastleFixture.Add<Doomsday>("Doomsday", null, "Doomsday");
            // The half-second delay is shorter than the RunFor(1f) in the doomsday test, so the
            // heroes are dead by the time it checks.
            d.delay = 0.5f;
        });
        PowerupButton.tutorialMode = false;
        PowerupButton.activeGroup = true;
        Host.Step();
        return button;
    }

    [Fact]
    public void DoomsdayFromStockKillsTheHeroesInTheCastle()
    {
        CastleFixture f = CastleFixture.Build();
        HeroTests.PrincessAtMachine(f);
        Character hero = HeroTests.Hero(new Coords(6, 3));
        PowerupButton button = Button(Powerup.doomsday, 1);
        Host.SendMessageTo(button.gameObject, "OnClick");
        // The click takes the stock from 1 to 0 at once, before the doomsday delay has passed.
        Assert.Equal(0, PowerupStocks.stocks[(int)Powerup.doomsday]);
        Host.RunFor(1f);
        Assert.True(hero.attackable.isDead);

        Host.SendMessageTo(button.gameObject, "OnClick");   // used this wave, and out of stock
        // A second click with no stock left keeps the count at 0 and does not take it below zero.
        Assert.Equal(0, PowerupStocks.stocks[(int)Powerup.doomsday]);
    }

    [Fact]
    public void TheStockCountShowsAgainAfterTheTutorial()
    {
        CastleFixture.Build();
        PowerupButton button = Button(Powerup.doomsday, 2);
        // Tutorial mode is on for one frame and off for the next; after that the label must be
        // enabled again and show the stock of 2.
        PowerupButton.tutorialMode = true;
        Host.Step();
        PowerupButton.tutorialMode = false;
        Host.Step();
        Assert.True(button.count.enabled);
        Assert.Equal("2", button.count.text);
    }

    [Fact]
    public void TheShieldGuardsTheMachineUntilItBreaks()
    {
        CastleFixture f = CastleFixture.Build();
        HeroTests.PrincessAtMachine(f);
        PrincessShield shield = null;
        Host.BuildScene(() =>
        {
            shield = CastleFixture.Add<PrincessShield>("PrincessShield", f.screamMachine.transform, "PrincessShield");
            // The shield has 50 health, so the 60-point hit further down is enough to break it;
            // Effects gets an empty renderer array so it has something to iterate.
            shield.gameObject.AddComponent<Attackable>().health = 50;
            shield.gameObject.AddComponent<Effects>().renderers = new Renderer[0];
            f.screamMachine.princessShield = shield;
        });
        // Cleared by hand because the flag is static and may still be set from an earlier test.
        PrincessShield.activated = false;
        PowerupButton button = Button(Powerup.shield, 1);
        Host.SendMessageTo(button.gameObject, "OnClick");
        Coords machine = f.screamMachine.GetOrigin();
        Assert.True(PrincessShield.activated);
        // The shield covers only the machine's section at the machine's row; one row up (y + 1) is
        // not covered.
        Assert.True(PrincessShield.activeForCoords(Castle.GetSection(machine), machine.y));
        Assert.False(PrincessShield.activeForCoords(Castle.GetSection(machine), machine.y + 1));

        // 60 damage against 50 health breaks the shield, which clears the static flag and
        // deactivates the component.
        shield.GetComponent<Attackable>().Hit(60, f.game.gameObject);
        Assert.False(PrincessShield.activated);
        Assert.False(shield.active);
    }

    [Fact]
    public void MegaScreamAndStockBoughtWithEvilness()
    {
        CastleFixture f = CastleFixture.Build();
        HeroTests.PrincessAtMachine(f);
        // Starts with zero mega-scream stock, so the later button click can only work with stock
        // that was bought.
        PowerupButton button = Button(Powerup.megaScream, 0);
        Game.evilness = globalData.Encryptnum(1);
        PowerupBuyButton buy = CastleFixture.Add<PowerupBuyButton>("Buy");
        buy.powerup = Powerup.megaScream;
        buy.count = 3;
        buy.cost = 5;
        Host.BuildScene(() =>
        {
            PowerupStoreCloseButton close = CastleFixture.Add<PowerupStoreCloseButton>("Close", null, "PowerupStoreCloseButton");
            close.purchasedSpinner = CastleFixture.New("Spinner");
        });
        // Worked purchase: 6 evilness minus the cost of 5 leaves 1, and the count of 3 added to a
        // stock of 0 gives 3.
        Game.evilness = globalData.Encryptnum(6);
        Host.SendMessageTo(buy.gameObject, "OnClick");
        Assert.Equal(3, PowerupStocks.stocks[(int)Powerup.megaScream]);
        Assert.Equal(1, globalData.Decryptionnum(Game.evilness));

        Host.SendMessageTo(button.gameObject, "OnClick");
        Assert.True(MegaScream.megaScream.active);
        // Using the powerup takes one from the bought stock: 3 becomes 2.
        Assert.Equal(2, PowerupStocks.stocks[(int)Powerup.megaScream]);
    }

    [Fact]
    public void TheFlyingMonkeyTakesThePrincessFromHerCarrierBackToTheMachine()
    {
        CastleFixture f = CastleFixture.Build();
        NightTests.NightScene(f);
        Princess p = HeroTests.PrincessAtMachine(f);
        f.game.state = Game.State.playing;
        Host.BuildScene(CastleFixture.FlyingMonkeyProto);
        Character hero = HeroTests.Hero(new Coords(6, 2));
        // The hero grabs the princess, so she is carried when the recapture starts.
        p.GetComponent<Goal>().Grab(hero);
        Game.evilness = globalData.Encryptnum(5);
        RecaptureButton button = Object.FindObjectOfType(typeof(RecaptureButton)) as RecaptureButton;
        Host.SendMessageTo(button.gameObject, "OnClick");
        // Evilness goes from 5 to 0, so the recapture spends all 5.
        Assert.Equal(0, globalData.Decryptionnum(Game.evilness));

        // The monkey flies (the engine moves it by its velocity): past her, off screen, back to the machine.
        FlyingMonkey monkey = Object.FindObjectOfType(typeof(FlyingMonkey)) as FlyingMonkey;
        Host.RunFor(0.3f);
        // From x = 40 at 60 units a second, after 0.3 s the expected x is 40 - 18 = 22. The
        // accepted range runs from 20.7 to 22.1, so the monkey may be up to 1.3 further along or
        // 0.1 behind.
        Assert.InRange(monkey.transform.position.x, 40 - 60 * 0.3f - 1.3f, 40 - 60 * 0.3f + 0.1f);
        // Waits at most 600 frames and stops as soon as she is back in the machine.
        for (int i = 0; i < 600 && !p.inMachine; i++)
            Host.Step();
        Assert.True(p.inMachine);
        // No parent means she is attached to neither the carrier nor the monkey.
        Assert.Null(p.transform.parent);
    }

    [Fact]
    public void ARescueDuringARecaptureReturnsTheCarriedSecondPrincess()
    {
        CastleFixture f = CastleFixture.Build(45);   // chapter 4: two princesses
        NightTests.NightScene(f);
        Princess p = HeroTests.PrincessAtMachine(f);
        // Both princesses are placed at the machine and then assigned as the game's first and
        // second princess; only the second one is grabbed.
        Princess p2 = HeroTests.PrincessAtMachine(f);
        f.game.princess = p;
        f.game.princess2 = p2;
        f.game.state = Game.State.playing;
        Host.BuildScene(CastleFixture.FlyingMonkeyProto);
        p2.GetComponent<Goal>().Grab(HeroTests.Hero(new Coords(6, 2)));
        Game.evilness = globalData.Encryptnum(5);
        Host.SendMessageTo((Object.FindObjectOfType(typeof(RecaptureButton)) as RecaptureButton).gameObject, "OnClick");
        FlyingMonkey monkey = Object.FindObjectOfType(typeof(FlyingMonkey)) as FlyingMonkey;
        // Steps until the monkey has taken p2, so that the rescue below happens in the middle of
        // the recapture.
        for (int i = 0; i < 600 && p2.transform.parent != monkey.transform; i++)
            Host.Step();
        Assert.Equal(monkey.transform, p2.transform.parent);

        FlyingMonkey.Go(false);   // a floor added: the rescue overrides the recapture
        // Uses the Unity object's bool conversion: p2 must still exist and not have been
        // destroyed.
        Assert.True(p2);
        Assert.Null(p2.transform.parent);
        Assert.True(p2.inMachine && p.inMachine);
    }
}

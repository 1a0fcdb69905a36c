/*
 * Drives Challenge through its static tables: each test puts the id under test first of three in
 * challengeActive, clears that id's complete flag and progress, then feeds reports until the
 * challenge completes or the night ends. Popup builds the challenge popup, the EvilnessReward
 * prototype and the named FlyTo and ParticlePop objects. It runs inside a scene build, so each
 * test calls it after CastleFixture.Build and before any report is sent.
 */
using UnityEngine;
using Xunit;

// Job 12: a challenge completes from its reports (here the stomper's), shows its popup, and the
// results debrief swaps it for a new one and flies its evilness reward in.
public class ChallengeTests
{
    static Challenge Popup()
    {
        Challenge popup = null;
        Host.BuildScene(() =>
        {
            popup = CastleFixture.ChallengePopup();
            EvilnessReward reward = CastleFixture.Add<EvilnessReward>("EvilnessReward");
            // Speed and acceleration of 50 let the reward finish its flight within the first
            // test's 4 s run.
            reward.speed = 50;
            reward.acceleration = 50;
            // The instance is turned into a prefab and stored as Protos.evilnessReward, the
            // prototype the debrief's reward comes from.
            Protos.evilnessReward = Host.MakePrefab(reward.gameObject).transform;
            CastleFixture.New("FlyTo", null, "TRPickupsFlyTo");
            CastleFixture.New("Particle", CastleFixture.New("ParticlePop", null, "EvilnessParticlePop").transform);
        });
        return popup;
    }

    [Fact]
    public void TenStomperSmashesCompleteTheChallengeAndTheDebriefReplacesIt()
    {
        CastleFixture f = CastleFixture.Build();
        Results results = NightTests.NightScene(f);
        Challenge popup = Popup();
        HeroTests.PrincessAtMachine(f);
        // Health of 100000 keeps the hero alive through ten 1-damage smashes, so the stomper
        // always has a target under it at (6,3).
        Character hero = HeroTests.Hero(new Coords(6, 3), 100000);
        hero.Go();
        Stomper stomper = TrapTests.Place<Stomper>(new Coords(6, 3), VerticalPlacement.ceiling);
        stomper.damage = 1;
        stomper.cooldown = 0.1f;
        // These statics carry over from earlier tests, so id 7's flag and progress are reset here.
        Challenge.challengeActive = new[] { 7, 1, 2 };
        Challenge.challengeComplete[7] = false;
        Challenge.challengeProg[7] = 0;
        Host.Step();

        Pickable tap = stomper.GetComponent<Pickable>();
        // Each pass presses and releases the stomper, then runs 0.4 s, four times its 0.1 s
        // cooldown, so every tap fires and ten passes give ten smashes.
        for (int i = 0; i < 10; i++)
        {
            tap.Pick(false);
            tap.Pick(true);
            Host.RunFor(0.4f);
        }
        Assert.True(Challenge.challengeComplete[7]);
        Assert.True(popup.animation.IsPlaying("show"));

        // Setting floorsAtEnd equal to floorsPlayable makes the reported wave the last one.
        f.game.state = Game.State.playing;
        f.game.floorsAtEnd = Game.floorsPlayable;
        // Game.evilness is kept encoded, so it is compared through Decryptionnum before and after
        // the debrief.
        int evilness = globalData.Decryptionnum(Game.evilness);
        Game.ReportWaveComplete();   // the last wave: the night is won and the debrief plays
        Host.RunFor(4f);
        // Once the debrief is over, id 7 is gone from the active list and from the first bar, and
        // the reward of 2 evilness has been paid.
        Assert.DoesNotContain(7, Challenge.challengeActive);
        Assert.NotEqual(7, results.challenge.bars[0].c);
        Assert.Equal(evilness + 2, globalData.Decryptionnum(Game.evilness));
    }

    [Fact]
    public void FeedingTheMinionCompletesAtTheCountItsDescriptionStates()
    {
        CastleFixture.Build();
        Challenge popup = Popup();
        Challenge.challengeActive = new[] { 6, 1, 2 };
        Challenge.challengeComplete[6] = false;
        Challenge.challengeProg[6] = 0;
        // The count is the first run of digits in challenge 6's description, so the test follows
        // whatever number that text states.
        int stated = int.Parse(System.Text.RegularExpressions.Regex.Match(Challenge.challengeView[6].description, "[0-9]+").Value);
        for (int i = 0; i < stated; i++)
            Challenge.ReportLittleMinionAttack();   // a basic minion's hit (Minion.Attack)
        Assert.True(Challenge.challengeComplete[6]);
        // On completion the popup's label shows challenge 6's description.
        Assert.Equal(Challenge.challengeView[6].description, popup.description.text);
    }

    [Fact]
    public void AGrabbedPrincessFailsTheKeepHerSafeChallengeAtTheNightsEnd()
    {
        CastleFixture f = CastleFixture.Build();
        NightTests.NightScene(f);
        Popup();
        Princess p = HeroTests.PrincessAtMachine(f);
        Challenge.challengeActive = new[] { 4, 1, 2 };
        Challenge.challengeComplete[4] = false;
        Challenge.challengeProg[4] = 0;
        Challenge.Initialize();
        // A hero grabs the princess before the last wave, so challenge 4 is still incomplete when
        // ReportWaveComplete wins the night.
        p.GetComponent<Goal>().Grab(HeroTests.Hero(new Coords(4, 2)));
        f.game.state = Game.State.playing;
        f.game.floorsAtEnd = Game.floorsPlayable;
        Game.ReportWaveComplete();
        Assert.False(Challenge.challengeComplete[4]);
    }
}

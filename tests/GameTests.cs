/*
 * Runs the game end to end through a host that boots it, takes text commands such as "start",
 * "tap", "wait N", "life", "menu", "restart" and "choose N", and steps the engine one frame at a
 * time. Helpers find the hero and foes by tag and advance frames until a condition holds. Tests
 * run one at a time because they share the host, GameController.Instance and the console. Each
 * test gets its own save folder and a finished ad result before booting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets.HeroEditor.Common.CharacterScripts;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the program anew through the host, with its saved data in a temporary folder.
public class GameTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a new random save folder. The
    /// folder and ad result are set before Host.Boot, so the booted game already sees them.
    /// </summary>
    public GameTests()
    {
        Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        // Finished is the default; ASkippedOrFailedVideoGrantsNothing overrides it before asking
        // for a revive.
        Advertisement.testResult = ShowResult.Finished;
        Host.Boot();
    }

    private static GameObject Hero => GameObject.FindGameObjectWithTag("Player");
    private static float HeroX => Hero.transform.position.x;
    private static GameObject[] Foes => GameObject.FindGameObjectsWithTag("Enemy");
    /// <summary>
    /// A foe counts as dead once its animator's "DieBack" flag is set, before its body is removed.
    /// </summary>
    private static bool Dying(GameObject foe) => foe.GetComponent<Animator>().GetBool("DieBack");
    private static float Distance(GameObject foe) => Vector2.Distance(foe.transform.position, Hero.transform.position);
    private static string Scene => SceneManager.GetActiveScene().name;
    private static GameObject Effect => GameController.Instance.gameOverPanel.GetComponent<GameOverPanel>().historyHitImage;

    private static void StepUntil(Func<bool> done)
    {
        // Stops after 2000 frames, so a condition that never holds fails the assert instead of
        // looping forever.
        for (int i = 0; i < 2000 && !done(); i++)
        {
            Engine.Step(Host.FrameTime);
        }
        Assert.True(done());
    }

    // Taps when the nearest living foe is 4.8 away, so the slash's hit lands within 4; returns its look.
    private static string Kill()
    {
        StepUntil(() => Foes.Any(f => !Dying(f) && Distance(f) <= 4.8f));
        // Picks the nearest living foe before tapping, so the same foe can be checked after the
        // slash.
        GameObject foe = Foes.Where(f => !Dying(f)).OrderBy(Distance).First();
        Host.Do("tap");
        Host.Do("wait 0.3");
        Assert.True(Dying(foe));
        // Returns the foe's look as JSON so callers can match it against the saved list.
        return foe.GetComponent<Character>().ToJson();
    }

    /// <summary>
    /// Steps frames without tapping until the game reports game over.
    /// </summary>
    private static void Die() => StepUntil(() => GameController.Instance.IsGameOver);

    private static GameObject Place(GameObject foe, float distance)
    {
        // Stops the foe so the chosen gap holds while the test taps.
        foe.GetComponent<Enemy>().SetMoveSpeed(0);
        foe.transform.position = new Vector3(HeroX + distance, 0);
        return foe;
    }

    [Fact]
    public void StartButtonOpensTheGame()
    {
        Assert.Equal("StartScene", Scene);
        Host.Do("start");
        Assert.Equal("GameScene", Scene);
    }

    [Fact]
    public void HeroRunsAndTheCameraKeepsItsOffset()
    {
        Host.Do("start");
        float x = HeroX;
        Host.Do("wait 1");
        // The hero runs 4 units per second, checked to two decimals.
        Assert.Equal(x + 4, HeroX, 2);
        // The camera follows in FixedUpdate, before the hero's Update moves it on.
        Assert.Equal(6 - 4 * Host.FrameTime, Camera.main.transform.position.x - HeroX, 2);
    }

    [Fact]
    public void FoesComeWithARandomLookAndWalkLeft()
    {
        Host.Do("start");
        GameObject foe = Assert.Single(Foes);
        float distance = Distance(foe);
        Host.Do("wait 1");
        // The gap closes by 7 in a second: the hero's 4 plus the foe's 3.
        Assert.Equal(distance - 7, Distance(foe), 1);
        Assert.Contains("\"WeaponType\"", foe.GetComponent<Character>().ToJson());
    }

    [Fact]
    public void SlashKillsScoresAndTheBodyIsRemoved()
    {
        Host.Do("start");
        Kill();
        Assert.True(GameController.Instance.Score > 0);
        Assert.Equal(GameController.Instance.Score.ToString(), GameController.Instance.scoreText.text);
        Host.Do("wait 2");
        // After two seconds no dying foe is left, so the body has been removed.
        Assert.DoesNotContain(Foes, Dying);
    }

    [Fact]
    public void GameOverStopsAllAndSavesTheKilledLooks()
    {
        // Console output is captured to find the ad log line. It is restored before the asserts,
        // so a failed assert cannot leave the console redirected.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Host.Do("start");
        string look = Kill();
        Die();
        float x = HeroX;
        Host.Do("wait 1");
        Console.SetOut(console);
        // The hero has not moved in the second after game over.
        Assert.Equal(x, HeroX);
        Assert.True(GameController.Instance.gameOverPanel.activeSelf);
        // The saved list holds exactly the one look that was killed.
        Assert.Equal(new[] { look }, EnemyData.GetEnemy().enemyList);
        Assert.Contains("[ad] interstitial shown", output.ToString());
    }

    [Fact]
    public void AHigherScoreBecomesTheBestWithTheRecordEffect()
    {
        Host.Do("start");
        Kill();
        Die();
        Assert.Equal(GameController.Instance.Score, PlayerPrefsUtils.GetHistoryScore());
        // Host.Do returns the text the game shows, which here includes the best-score line.
        Assert.Contains(", best " + GameController.Instance.Score + ", new record!", Host.Do("wait 1"));
        // The record effect is at full scale after one second and has shrunk to 0 three seconds
        // later.
        Assert.Equal(1, Effect.transform.localScale.x, 2);
        Host.Do("wait 3");
        Assert.Equal(0, Effect.transform.localScale.x, 2);
    }

    [Fact]
    public void ATieWithTheBestIsNoRecord()
    {
        Host.Do("start");
        // Dying with score 0 only ties the starting best of 0, so no record is set and the effect
        // stays hidden.
        Die();
        Host.Do("wait 1");
        Assert.Equal(0, PlayerPrefsUtils.GetHistoryScore());
        Assert.False(Effect.activeSelf);
    }

    [Fact]
    public void PlayAgainStartsAnew()
    {
        Host.Do("start");
        Kill();
        Die();
        Host.Do("restart");
        Assert.Equal("0", GameController.Instance.scoreText.text);
        Assert.False(GameController.Instance.IsGameOver);
        // A restart leaves one foe 20 ahead, the same offset CreateNomarl uses.
        Assert.Equal(20, Distance(Assert.Single(Foes)), 1);
    }

    [Fact]
    public void AFinishedVideoRevivesWithTheScoreKept()
    {
        Host.Do("start");
        Kill();
        Die();
        int score = GameController.Instance.Score;
        Host.Do("life");
        // The kept ad helper holds no revive handler once the video is over.
        Assert.Null(typeof(AdmobHelper).GetField("rewardCallbackEvent", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AdmobHelper.Instance));
        Assert.Empty(Foes);
        Assert.False(GameController.Instance.gameOverPanel.activeSelf);
        float x = HeroX;
        Host.Do("wait 1");
        // After the revive the hero covers 5 units in a second, against 4 at the start.
        Assert.Equal(x + 5, HeroX, 2);
        Assert.Equal(score, GameController.Instance.Score);
    }

    [Theory]
    [InlineData(ShowResult.Skipped)]
    [InlineData(ShowResult.Failed)]
    public void ASkippedOrFailedVideoGrantsNothing(ShowResult result)
    {
        Host.Do("start");
        Die();
        // Set after Die, so only the revive video gets this result.
        Advertisement.testResult = result;
        Host.Do("life");
        Assert.True(GameController.Instance.IsGameOver);
        Assert.True(GameController.Instance.gameOverPanel.activeSelf);
    }

    [Fact]
    public void MenuOpensTheStartScene()
    {
        Host.Do("start");
        Die();
        Host.Do("menu");
        Assert.Equal("StartScene", Scene);
    }

    [Fact]
    public void TheAtlasListsTheSavedLooksAndTheChosenOneDressesTheHero()
    {
        // The save folder is new, so the atlas starts empty.
        Assert.Contains("atlas: empty", Host.Screen());
        Host.Do("start");
        Assert.Contains("default look", Host.Screen());
        Kill();
        Kill();
        Die();
        Host.Do("menu");
        List<string> saved = EnemyData.GetEnemy().enemyList;
        Assert.True(saved.Count >= 2);
        Assert.Contains("atlas: " + saved.Count + " looks", Host.Screen());
        // "choose 2" picks the second saved look, which is why it is compared with saved[1].
        Host.Do("choose 2");
        Host.Do("start");
        Assert.Equal(saved[1], Hero.GetComponent<Character>().ToJson());
    }

    [Fact]
    public void AdsShowTheBannerAndReloadTheInterstitialAfterEachClose()
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // Boots a second time, on top of the constructor's boot, with the console already
        // captured.
        Host.Boot();
        Host.Do("start");
        Die();
        Host.Do("life");
        Die();
        Console.SetOut(console);
        Assert.Contains("[ad] banner shown", output.ToString());
        // Splitting on the log line gives one more piece than it has matches, so 3 pieces mean two
        // interstitials, one for each game over.
        Assert.Equal(2, output.ToString().Split("[ad] interstitial shown").Length - 1);
    }

    [Fact]
    public void SpawnPatternsPlaceAndSpeedTheirFoes()
    {
        Host.Do("start");
        GameController game = GameController.Instance;
        // Each entry holds a spawn method, the x offsets of its foes ahead of the hero, and their
        // speeds.
        var patterns = new (Action create, float[] offsets, float[] speeds)[]
        {
            (game.CreateNomarl, new[] { 20f }, new[] { 3f }),
            (game.CreateContinuous, new[] { 20f, 24.5f, 29f }, new[] { 3f, 3f, 3f }),
            (game.CreateCatchUp, new[] { 20f, 25f }, new[] { 2f, 6f }),
            (game.CreateSpeed, new[] { 20f }, new[] { 8.5f }),
        };
        foreach (var pattern in patterns)
        {
            // Clears all foes first, so only the pattern's own foes are measured.
            Array.ForEach(Foes, UnityEngine.Object.Destroy);
            pattern.create();
            float[] x = Foes.Select(f => f.transform.position.x).ToArray();
            Assert.Equal(pattern.offsets, x.Select(v => (float)Math.Round(v - HeroX, 2)));
            Engine.Step(Host.FrameTime);
            // Speed is the distance moved in one frame divided by the frame time. For CatchUp the
            // two foes give 2 and 6.
            Assert.Equal(pattern.speeds, Foes.Select((f, i) => (float)Math.Round((x[i] - f.transform.position.x) / Host.FrameTime, 2)));
        }
    }

    [Fact]
    public void FoeSpeedRisesATenthEachSecond()
    {
        Host.Do("start");
        // Steps 5.5 seconds of frames and removes foes every frame, so nothing reaches the hero.
        for (int i = 0; i < 5.5f / Host.FrameTime; i++)
        {
            Array.ForEach(Foes, UnityEngine.Object.Destroy);
            Engine.Step(Host.FrameTime);
        }
        Array.ForEach(Foes, UnityEngine.Object.Destroy);
        GameController.Instance.CreateNomarl();
        float x = Foes[0].transform.position.x;
        Engine.Step(Host.FrameTime);
        // Five whole seconds have passed, so the speed is 3 + 5 × 0.1 = 3.5. The extra half second
        // adds nothing.
        Assert.Equal(3.5f, (x - Foes[0].transform.position.x) / Host.FrameTime, 2);
    }

    [Fact]
    public void ASlashKillsWithinFourUnitsAndScoresByTheDistanceLeft()
    {
        Host.Do("start");
        // Cutting 4 from the hero's speed of 4 leaves him still, so the placed gaps stay fixed.
        Hero.GetComponent<PlayerController>().AddMoveSpeed(-4);
        // A gap of 4.01 is just out of reach; 3.99 below is just inside it.
        GameObject foe = Place(Foes[0], 4.01f);
        Host.Do("tap");
        Host.Do("wait 0.5");
        Assert.False(Dying(foe));
        Place(foe, 3.99f);
        Host.Do("tap");
        Host.Do("wait 0.5");
        Assert.True(Dying(foe));
        // A kill at 3.99 leaves almost no distance and scores 0. The kill at 1.45 below scores 25.
        Assert.Equal(0, GameController.Instance.Score);
        GameController.Instance.CreateNomarl();
        Place(Foes.Last(), 1.45f);
        Host.Do("tap");
        Host.Do("wait 0.5");
        Assert.Equal(25, GameController.Instance.Score);
    }

    [Fact]
    public void TheFloorLeapsByWholeSpans()
    {
        Host.Do("start");
        // After one frame the three floors sit on whole spans of 15.36: 6, 7 and 8 spans give
        // 92.16, 107.52 and 122.88.
        Hero.transform.position = new Vector3(100, 0);
        Engine.Step(Host.FrameTime);
        float[] floors = Enumerable.Range(0, 3).Select(i => GameObject.Find("Floor" + i).transform.position.x).ToArray();
        Assert.Equal(new[] { 92.16f, 107.52f, 122.88f }, floors.Select(x => (float)Math.Round(x, 2)));
    }

    [Fact]
    public void TheKilledListKeepsEachLookOnce()
    {
        KilledEnemy killed = new KilledEnemy();
        killed.Add("a");
        killed.Add("b");
        // The repeated "a" is dropped and the first order is kept.
        killed.Add("a");
        Assert.Equal(new[] { "a", "b" }, killed.enemyList);
    }

    [Fact]
    public void TheSavedListReadsBackWholeAndNothingSavedReadsAsNull()
    {
        // Nothing has been saved in the new folder, so the read gives null.
        Assert.Null(EnemyData.GetEnemy());
        KilledEnemy killed = new KilledEnemy();
        // The looks hold quotes and '#', and must read back exactly as written.
        killed.Add("{\"Head\":\"Head1#FFBE78FF\"}");
        killed.Add("{\"Head\":\"Head2\"}");
        EnemyData.SaveEnemy(killed);
        Assert.Equal(killed.enemyList, EnemyData.GetEnemy().enemyList);
    }
}

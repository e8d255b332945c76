/*
 * Drives the game as a player would, one test per feature. Tests queue timed commands with Play,
 * advance game time with To or Until, and then check Main's static fields, which UI objects are
 * shown, animation frames, PlayerPrefs and the log. The tests count 50 frames to a second
 * (PlayerLoop.Step is 0.02 s), so scene.Frame / 50.0 + 0.2 means ten frames past the current one.
 * Before each test, Hra restores Main's statics and gives PlayerPrefs a fresh temp file. Hra's
 * Dispose fails any test whose log holds a line beginning with Exception, and its assembly
 * attribute makes the tests run one at a time.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Algorithms;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of the game, played as the player plays it.</summary>
public class JobTests : Hra
{
    [Fact]
    public void StartShowsTheMenuWithStoredScoresAndTheEnemyCircling()
    {
        // Written before Play so the new scene finds them in this test's own prefs file; the menu
        // texts must then show 7 and 3.
        PlayerPrefs.SetInt("BestScore", 7);
        PlayerPrefs.SetInt("YourScore", 3);
        Play();
        To(1);
        // Taken at 1 s and compared at 4 s, to show that the enemy keeps moving while the menu is
        // up.
        Vector2 enemy = Main.Enemy_poloha;
        To(4);
        Assert.Equal(-10, Main.stav_game);
        Assert.True(Shown("gamemenu"));
        Assert.False(Shown("playmenu"));
        Assert.Equal("7", Find("tm_best").GetComponent<TextMeshProUGUI>().text);
        Assert.Equal("3", Find("tm_your").GetComponent<TextMeshProUGUI>().text);
        Assert.NotEqual(enemy, Main.Enemy_poloha);
        Assert.True(scene.main.GetComponents<AudioSource>()[5].isPlaying);
    }

    [Fact]
    public void MenuKeysToggleSoundMusicAndHelpAndStartTheGame()
    {
        Play("1 Y", "2 X", "3 Alpha1");
        To(3.5);
        // GetInt defaults to 1 here, so reading 0 proves that Y and X wrote the SOUND and MUSIC
        // keys rather than leaving them out.
        Assert.Equal(0, PlayerPrefs.GetInt("SOUND", 1));
        Assert.Equal(0, PlayerPrefs.GetInt("MUSIC", 1));
        Assert.False(Main.SETTING_Sound);
        Assert.True(Shown("WindowHelp"));
        Play("4 B", "5 A");
        To(5.5);
        Assert.False(Shown("WindowHelp"));
        Assert.Equal(1, Main.stav_game);
        Assert.True(Shown("playmenu"));
    }

    [Fact]
    public void WandTriggerClicksWhatTheBeamPointsAtOncePerPull()
    {
        // The first pull is held a full second (50 frames) yet must open help only once; the
        // second pull at 3 s closes it again.
        Play("1 aim help", "1.5 trigger 1", "3 trigger 0.5");
        To(2);
        LineRenderer beam = scene.wand.GetComponent<LineRenderer>();
        Assert.Equal(Find("help").transform.position - Vector3.forward * 0.5f, beam.GetPosition(1));
        Assert.True(Shown("WindowHelp"));
        To(4);
        Assert.False(Shown("WindowHelp"));
        Play("5 aim StartButton", "5.5 trigger");
        To(6);
        Assert.Equal(1, Main.stav_game);
    }

    [Fact]
    public void ToggleKeepsItsPressedColourWhileOn()
    {
        Play("1 Y");
        To(2);
        Image image = Find("sound").GetComponent<Image>();
        Assert.Equal(Color.green, image.color);
        Play("2 Y");
        To(3);
        Assert.Equal(Color.white, image.color);
    }

    [Fact]
    public void RoundStartsWithRailsCoinsTrainsAndCountdown()
    {
        Play("1 A");
        To(1.5);
        Assert.Equal(1, Main.stav_game);
        Assert.True(Find("VlakOk") && Find("Enemy"));
        Assert.Equal(Main.kolaje2.Cast<int>().Count(k => k != 10), GameObject.FindGameObjectsWithTag("Kolaje").Length);
        Assert.Equal(Main.ostava_minci, GameObject.FindGameObjectsWithTag("Mince").Length);
        Assert.True(Main.ostava_minci > 0);
        Assert.Equal((3, 0, 1), (Frame("odpocitavanie"), Frame("level0"), Frame("level1")));
        To(4.3);
        Assert.True(Shown("odpocitavanie_go"));
        Assert.Equal(1, Main.stav_game);
        To(4.6);
        Assert.Equal(2, Main.stav_game);
        To(5.2);
        Assert.False(Shown("stagemenu"));
    }

    [Fact]
    public void TrainMovesCellByCellAtItsSpeed()
    {
        Play("1 A");
        // The count starts at the first frame past x 12; reaching x 13 must take 69 to 71 frames,
        // about 70 × 0.02 = 1.4 s per cell, while y stays 20.
        Until(() => Main.Train_poloha.x > 12, 5);
        int start = scene.Frame;
        Until(() => Main.Train_poloha.x >= 13, 7);
        Assert.InRange(scene.Frame - start, 69, 71);
        Assert.Equal(20, Main.Train_poloha.y);
    }

    [Fact]
    public void HeldKeySwitchesTheJunctionAheadShowsTheArrowAndTurnsTheTrain()
    {
        Play("1 A", "6.5 W 2.5");
        Until(() => Cell.x == 14, 9);
        To(8);
        // kolaje is indexed row first: [20, 16] is the cell at x 16 on the train's row y 20, the
        // same cell as the object kolaj_16_20, and it must read 290 and turn green.
        Assert.Equal(290, Main.kolaje[20, 16]);
        Assert.Equal(Color.green, Find("kolaj_16_20").GetComponent<Renderer>().material.color);
        Transform sipka = Find("Smerova_sipka").transform;
        Assert.True(sipka.GetComponent<Renderer>().enabled);
        Assert.Equal(Find("VlakOk").transform.position.x, sipka.position.x);
        Until(() => Cell.y == 19, 14);
        Assert.Equal(16, Cell.x);
        Assert.Equal(1, Main.Train_natocenie);
        Assert.False(sipka.GetComponent<Renderer>().enabled);
    }

    [Fact]
    public void CoinScoresIsCountedOffAndTheLastOneCompletesTheStage()
    {
        Play("1 A");
        To(4.6);
        int coins = Main.ostava_minci;
        Until(() => scene.Get("score") == 1, 12);
        Assert.Equal("1", Find("tm_score").GetComponent<TextMeshProUGUI>().text);
        Assert.True(scene.main.GetComponents<AudioSource>()[2].isPlaying);
        To(scene.Frame / 50.0 + 0.2);
        Assert.Equal(coins - 1, Main.ostava_minci);
        Assert.Null(Find("goldik_17_20"));

        // The other coins are removed straight through DestroyGoldik, using the two numbers in
        // each coin's name, instead of driving over them; removing the last one must end the
        // stage.
        foreach (GameObject coin in GameObject.FindGameObjectsWithTag("Mince"))
        {
            string[] cell = coin.name.Split('_');
            scene.main.DestroyGoldik(int.Parse(cell[1]), int.Parse(cell[2]));
        }
        To(scene.Frame / 50.0 + 0.2);
        Assert.Equal(5, Main.stav_game);
        Assert.True(Shown("uistagecompleted"));
        To(scene.Frame / 50.0 + 3);
        Assert.Equal(2, scene.Get("level"));
        Assert.Equal(1, Main.rychlost);
        Assert.Equal(coins, Main.ostava_minci);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void PassingTheSpawnerAddsAWagonBehindTheTrain(bool turnedOnTheWay)
    {
        Play("10 A");
        if (turnedOnTheWay)
        {
            Until(() => Main.limitSpeedForSpawning && Main.pocitadlo == 0, 22);
            Until(() => Main.pocitadlo == 1, 22);
            // Turning the train 90° about y once pocitadlo reaches 1 must not change where the
            // wagon appears: both cases expect the same position.
            Find("VlakOk").transform.rotation = Quaternion.Euler(0, 90, 0);
        }
        Until(() => Main.pocet_vagonov == 1, 22);
        GameObject wagon = Find("Vagon_1");
        Assert.Equal("Vagon", wagon.tag);
        Assert.Equal(new Vector3(-4, 2.6f, -14), wagon.transform.position);
        Assert.False(Main.limitSpeedForSpawning);
        To(scene.Frame / 50.0 + 0.1);
        Assert.True(Shown("vagon_nasobitel"));
        Assert.True(scene.main.GetComponents<AudioSource>()[1].isPlaying);
        Assert.Equal(0, Frame("vagon_nasobitel"));
    }

    [Fact]
    public void EnemyHuntsThePlayerAfterTheHuntTime()
    {
        Play("1 A");
        // Until 55 s the state stays 2 with no Natocenie line logged; the state is 3 by 58 s, and
        // a Natocenie line must follow by 70 s.
        To(55);
        Assert.Equal(2, Main.stav_game);
        Assert.DoesNotContain(log, l => l.StartsWith("Natocenie"));
        To(58);
        Assert.Equal(3, Main.stav_game);
        Until(() => log.Any(l => l.StartsWith("Natocenie")), 70);
        Assert.DoesNotContain(log, l => l.Contains("Path not found"));
    }

    [Fact]
    public void EnemyCrashCostsALifeAndRestartsTheLevel()
    {
        Play("1 A");
        Until(() => Main.stav_game == 4, 130);
        Assert.Single(GameObject.FindGameObjectsWithTag("Untagged"), g => g.name.StartsWith("CFXM_GroundExplosion"));
        // 3.1 s after the crash the round restarts in state 1 with 2 lives, lif3 hidden and the
        // train back at x 12, y 20.
        To(scene.Frame / 50.0 + 3.1);
        Assert.Equal(2, scene.Get("lives"));
        Assert.Equal(1, Main.stav_game);
        Assert.False(Shown("lif3"));
        Assert.Equal(new Vector2(12, 20), Cell);
    }

    [Fact]
    public void ChargesFillAndBoostAndSlowDownSpendThem()
    {
        Play("1 A");
        To(19);
        Assert.Equal(7, Frame("speedprogres"));
        Assert.Equal(1, Frame("speedbutton"));
        // B spends the whole of nabite on a boost that must be over by 22.5 s.
        Play("19 B");
        To(19.5);
        Assert.True(Main.kratke_zrychlenie);
        Assert.Equal(0, Main.nabite);
        Assert.Equal(2, Frame("rucicka"));
        To(22.5);
        Assert.False(Main.kratke_zrychlenie);
        To(38);
        Assert.Equal(1, Main.rychlost);
        Play("38 A");
        To(38.5);
        Assert.Equal(0, Main.rychlost);
        Assert.Equal(0, Main.nabite2);
    }

    [Fact]
    public void EscapePausesAndTheKeysOfThePauseMenuAct()
    {
        Play("1 A", "8 Escape");
        To(8.5);
        Vector2 cell = Main.Train_poloha;
        Assert.Equal(10, Main.stav_game);
        Assert.True(Shown("pausemenu"));
        Play("9 A");
        // A is planned for 9 s, so at 8.95 s the game is still paused and the train must be where
        // it was at 8.5 s.
        To(8.95);
        Assert.Equal(cell, Main.Train_poloha);
        To(9.5);
        Assert.Equal(2, Main.stav_game);
        Assert.False(Shown("pausemenu"));
        Play("10 Escape", "11 Escape");
        To(11.5);
        Assert.Equal(2, Main.stav_game);
        Assert.False(Shown("pausemenu"));
        Play("12 Escape", "13 X");
        To(13.5);
        Assert.Equal(1, Main.stav_game);
        Assert.Equal(new Vector2(12, 20), Main.Train_poloha);
        Play("18 Escape", "19 B");
        To(19.5);
        Assert.Equal(-10, Main.stav_game);
        Assert.True(Shown("gamemenu"));
    }

    [Fact]
    public void ScoreServerTakesTheScoreAndAHigherBestIsTakenOver()
    {
        PlayerPrefs.SetInt("YourScore", 40);
        Play();
        // The game posts YourScore 40, and the score server keeps 40 as its best and answers with
        // it. The wait runs on the wall clock because the answer comes over HTTP.
        UntilAnswered(() => Find("tm_best").GetComponent<TextMeshProUGUI>().text == "40");
        PlayerPrefs.SetInt("YourScore", 0);
        PlayerPrefs.SetInt("BestScore", 0);
        // A new scene with both stored scores at 0 must still get 40 from the same server and
        // store it as BestScore.
        scene = null;
        Play();
        UntilAnswered(() => Find("tm_best").GetComponent<TextMeshProUGUI>().text == "40");
        Assert.Equal(40, PlayerPrefs.GetInt("BestScore", 0));
    }

    [Fact]
    public void MissingGlassesShowTheirPromptAndFreezeTime()
    {
        Play("1 A", "6 glasses.off", "8 glasses.on", "9 wand.off");
        To(7);
        float time = Time.time;
        Vector2 cell = Main.Train_poloha;
        Assert.True(Shown("glasses_prompt"));
        // Time.time can only stand still if timeScale is 0, since each frame adds 0.02 × timeScale
        // to it; the train must not move meanwhile.
        To(7.9);
        Assert.Equal(time, Time.time);
        Assert.Equal(cell, Main.Train_poloha);
        To(9.5);
        Assert.False(Shown("glasses_prompt"));
        Assert.True(Shown("wand_prompt"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void FrameCounterShowsTheFramesPerSecond()
    {
        Play();
        To(1.1);
        Assert.Matches(new Regex("^[1-9][0-9]* fps$"), Find("FPSCounter").GetComponent<GUIText>().text);
    }

    [Fact]
    public void EscapeInTheMenuQuits()
    {
        Play("1 Escape");
        // To(2) would run to frame 100, but the run is expected to end at frame 51, one frame
        // after Escape at 1 s (frame 50).
        To(2);
        Assert.True(Application.quitRequested);
        Assert.Equal(51, scene.Frame);
    }

    [Fact]
    public void ErrorImageAndMd5()
    {
        Assert.True(Main.isErrorImage(new Texture2D(8, 8)));
        Assert.False(Main.isErrorImage(new Texture2D(8, 8) { name = "rail" }));
        Assert.False(Main.isErrorImage(new Texture2D(16, 8)));
        Assert.False(Main.isErrorImage(null));
        // Md5Sum is an instance method, so a scene is built first; the digest is expected as 32
        // lowercase hex digits.
        Play();
        Assert.Equal("900150983cd24fb0d6963f7d28e17f72", scene.main.Md5Sum("abc"));
    }
}

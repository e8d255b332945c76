/*
 * Checks the game rules through small scenarios built on the Hra base class: track codes and
 * headings, speed levels, junction switching, coin scores, crashes, controls and pause, and the
 * score server. The first tests drive a bare Pohyb_script directly; the scene tests use Play, To
 * and Find to advance a scene to fixed times and then read Main's static state. The last two tests
 * check PathFinder on grids spelled out as rows of digits.
 */
using System;
using System.Linq;
using System.Reflection;
using Algorithms;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The rules the jobs rest on: moves, junctions, coins, crashes, controls, scores, paths.</summary>
public class RuleTests : Hra
{
    /// <summary>
    /// Writes a private instance field by reflection, so a test can set a heading, lives or score
    /// directly.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Builds a train at cell (5,5) with one track code in the cell ahead. kolaje is indexed [y,
    /// x], so heading 1 writes to [4,5] (up) and heading 3 writes to [6,5]. The grid is cleared
    /// first so no track from an earlier test can steer the train.
    /// </summary>
    static Pohyb_script Train(int heading, int code)
    {
        Array.Clear(Main.kolaje);
        int[] dx = { 1, 0, -1, 0 }, dy = { 0, -1, 0, 1 };
        Main.kolaje[5 + dy[heading], 5 + dx[heading]] = code;
        Main.stav_game = 2;
        Main.jepauza = false;
        Pohyb_script train = new GameObject("VlakOk").AddComponent<Pohyb_script>();
        train.Typ_Vlaku = 1;
        train.Train_poloha = new Vector2(5, 5);
        // Sets both heading fields, so the two can't start out of step.
        Set(train, "Train_natocenie", heading);
        Set(train, "Train_natoc", heading);
        return train;
    }

    [Theory]
    [InlineData(0, 11, 6, 5, 0)]
    [InlineData(0, 70, 6, 5, 3)]
    [InlineData(0, 290, 6, 5, 1)]
    [InlineData(1, 412, 5, 4, 1)]
    [InlineData(1, 160, 5, 4, 0)]
    [InlineData(1, 470, 5, 4, 2)]
    [InlineData(2, 211, 4, 5, 2)]
    [InlineData(2, 380, 4, 5, 1)]
    [InlineData(2, 60, 4, 5, 3)]
    [InlineData(3, 90, 5, 6, 2)]
    [InlineData(3, 280, 5, 6, 0)]
    [InlineData(0, 12, 5, 5, 0)]
    public void TrainFollowsStraightAndCurveCodesPerHeading(int heading, int code, int x, int y, int newHeading)
    {
        Pohyb_script train = Train(heading, code);
        // The 80 calls are enough steps to finish one cell. For example, heading 0 on code 70 ends
        // at (6,5) facing 3. Code 12 is the case where the train stays at (5,5).
        for (int i = 0; i < 80; i++) train.initSpawned();
        Assert.Equal(new Vector2(x, y), Main.Train_poloha);
        Assert.Equal(newHeading, Main.Train_natocenie);
    }

    [Theory]
    [InlineData(0, false, false, 70)]
    [InlineData(3, false, false, 41)]
    [InlineData(7, true, false, 4)]
    [InlineData(7, false, true, 10)]
    public void SpeedLevelSetsTheStepsPerCell(int rychlost, bool boost, bool spawning, int steps)
    {
        Pohyb_script train = Train(0, 11);
        Main.rychlost = rychlost;
        Main.kratke_zrychlenie = boost;
        Main.limitSpeedForSpawning = spawning;
        train.initSpawned();
        // n counts the initSpawned call plus each train_move, up to the step where pocitadlo first
        // turns nonzero. For example, level 0 takes 70 steps and level 3 takes 41. The cap of 100
        // ends the loop if the counter never moves.
        int n = 1;
        while (Main.pocitadlo == 0 && n < 100)
        {
            train.train_move();
            n++;
        }
        Assert.Equal(steps, n);
    }

    [Theory]
    [InlineData(0, 211, 1, 290)]
    [InlineData(0, 211, -1, 211)]
    [InlineData(0, 280, -1, 211)]
    [InlineData(1, 111, -1, 160)]
    [InlineData(1, 111, 2, 170)]
    [InlineData(2, 312, 3, 360)]
    [InlineData(2, 312, -1, 380)]
    [InlineData(3, 470, 2, 490)]
    [InlineData(3, 470, -1, 412)]
    [InlineData(3, 312, 0, 380)]
    public void JunctionTwoCellsAheadIsSwitchedByTheDirection(int heading, int code, int ovladanie, int expected)
    {
        Play();
        int[] dx = { 2, 0, -2, 0 }, dy = { 0, -2, 0, 2 };
        // The junction sits two cells ahead of (10,10) in the current heading. This matches the 2
        // passed to train_test_zmeny.
        Main.kolaje[10 + dy[heading], 10 + dx[heading]] = code;
        Main.Train_natocenie = heading;
        Main.ovladanie = ovladanie;
        // train_test_zmeny is private, so it is called by reflection on the scene's Main.
        typeof(Main).GetMethod("train_test_zmeny", BindingFlags.Instance | BindingFlags.NonPublic)
            .Invoke(scene.main, new object[] { 10, 10, 2 });
        Assert.Equal(expected, Main.kolaje[10 + dy[heading], 10 + dx[heading]]);
    }

    [Theory]
    [InlineData(0, 1)]
    [InlineData(3, 6)]
    [InlineData(20, 32)]
    public void CoinScoresTwiceTheWagonsAtMostSixteen(int wagons, int score)
    {
        Play();
        To(0.1);
        Main.pocet_vagonov = wagons;
        scene.main.SpawnGoldik(11, 20, 17);
        scene.main.DestroyGoldik(17, 20);
        Assert.Equal(score, scene.Get("score"));
    }

    [Fact]
    public void LastLifeLostEndsTheGameStoresTheScoreAndShowsTheBestBadge()
    {
        Play("1 A");
        To(6);
        Set(scene.main, "lives", 0);
        Set(scene.main, "score", 5);
        // Moving the enemy onto the train with no lives left triggers the end of the game within
        // 0.1 s.
        Find("Enemy").transform.position = Find("VlakOk").transform.position;
        To(6.1);
        Assert.Equal(6, Main.stav_game);
        Assert.True(Shown("uigameover") && Shown("uibestscore"));
        Assert.Equal(5, PlayerPrefs.GetInt("YourScore", 0));
        Assert.Equal(5, PlayerPrefs.GetInt("BestScore", 0));
        Assert.Equal("5", scene.main.tm_your.text);
        // Four seconds later the game state reaches -10 and the menu is shown.
        To(10.2);
        Assert.Equal(-10, Main.stav_game);
        Assert.True(Shown("gamemenu"));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void TrainRunningIntoItsOwnWagonCrashesOnceEvenWithTheEnemyThere(bool enemyThere)
    {
        Play("1 A");
        To(6);
        Find("Vagon_script").GetComponent<Vagon_script>().SpawnVagon();
        To(6.5);
        Assert.Equal(3, Main.stav_game);
        Find("Vagon_1").transform.position = Find("VlakOk").transform.position;
        // Both cases must end with lives at 2 and no wagons. This shows the wagon and enemy hits
        // on the same frame are counted as one crash.
        if (enemyThere) Find("Enemy").transform.position = Find("VlakOk").transform.position;
        To(6.52);
        Assert.Equal(4, Main.stav_game);
        To(9.6);
        Assert.Equal(2, scene.Get("lives"));
        Assert.Equal(0, Main.pocet_vagonov);
    }

    [Theory]
    [InlineData("click Ovladanie1")]
    [InlineData("stick.up")]
    [InlineData("swipe up")]
    public void HeldOnScreenButtonStickOrSwipeSteersUntilReleased(string input)
    {
        // The input starts at 6.5 and lasts 2.5, so it is still held at 8.5 and released by 9.1.
        Play("1 A", "6.5 " + input + " 2.5");
        To(8.5);
        Assert.Equal(290, Main.kolaje[20, 16]);
        Assert.Equal(1, Main.ovladanie);
        Assert.True(Find("Smerova_sipka").GetComponent<Renderer>().enabled);
        To(9.1);
        Assert.Equal(-1, Main.ovladanie);
    }

    [Fact]
    public void PauseButtonsClickOnlyWhilePaused()
    {
        // The click at 6 comes while the game is unpaused, so it must leave the state at 2. The
        // same click at 8, after Escape, returns the game to 2.
        Play("1 A", "6 click Odomykac6", "7 Escape", "8 click Odomykac6");
        To(6.5);
        Assert.Equal(2, Main.stav_game);
        Assert.False(Main.jepauza);
        To(7.5);
        Assert.Equal(10, Main.stav_game);
        To(8.5);
        Assert.Equal(2, Main.stav_game);
        Assert.False(Main.jepauza);
        Play("9 Escape", "9.5 click Odomykac4", "10 click Odomykac5");
        To(9.8);
        Assert.True(Main.kratke_zrychlenie);
        To(10.5);
        Assert.Equal(1, Main.stav_game);
        Assert.Equal(new Vector2(12, 20), Main.Train_poloha);
    }

    [Fact]
    public void ScoreServerMissingLeavesTheBestScoreAndLogsTheError()
    {
        server.Stop();
        PlayerPrefs.SetInt("BestScore", 4);
        Play();
        // Waits for the refused connection to be logged, so the best-score label is read only
        // after the failed request.
        UntilAnswered(() => log.Any(l => l.Contains("refused")));
        Assert.Equal("4", Find("tm_best").GetComponent<TextMeshProUGUI>().text);
    }

    static byte[,] Grid(params string[] rows)
    {
        // The width comes from the first row. The array is indexed [x, y], and each digit becomes
        // that cell's byte.
        byte[,] grid = new byte[rows[0].Length, rows.Length];
        for (int y = 0; y < rows.Length; y++)
            for (int x = 0; x < rows[y].Length; x++)
                grid[x, y] = (byte)(rows[y][x] - '0');
        return grid;
    }

    static PathFinder Finder(byte[,] grid) =>
        new PathFinder(grid) { Formula = HeuristicFormula.Euclidean, HeuristicEstimate = 2, SearchLimit = 2000 };

    [Fact]
    public void PathFinderGoesAroundBlockedCellsFromStartToEnd()
    {
        // Column 2 is blocked except in the bottom row. The shortest route goes down 3, across 4
        // and up 3: 10 moves, or 11 nodes.
        var path = Finder(Grid("11011", "11011", "11011", "11111")).FindPath(new Point(0, 0), new Point(4, 0));
        Assert.Equal((0, 0), (path[0].X, path[0].Y));
        Assert.Equal((4, 0), (path[^1].X, path[^1].Y));
        Assert.Equal(11, path.Count);
        Assert.Contains(path, n => n.X == 2 && n.Y == 3);
        // Every step changes x or y by exactly one, so the path makes no diagonal moves.
        for (int i = 1; i < path.Count; i++)
            Assert.Equal(1, Math.Abs(path[i].X - path[i - 1].X) + Math.Abs(path[i].Y - path[i - 1].Y));
    }

    [Fact]
    public void PathFinderGivesNullWithoutAPathOrPastTheSearchLimit()
    {
        byte[,] walled = Grid("11011", "11011", "11011");
        // Column 2 is blocked in every row, so no path exists.
        Assert.Null(Finder(walled).FindPath(new Point(0, 0), new Point(4, 0)));
        PathFinder limited = Finder(Grid("11111", "11111"));
        // The open grid does have a path, but a limit of 2 stops the search first, so the result
        // is null.
        limited.SearchLimit = 2;
        Assert.Null(limited.FindPath(new Point(0, 0), new Point(4, 1)));
    }
}

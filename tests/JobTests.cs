/*
 * Plays the Menu and Main scenes headlessly and checks what the game scripts do. Each test starts
 * a scene with Game.Start and seed 7, then advances it frame by frame with Game.Run or fakes
 * clicks and hovers. Input goes in through the static Input fields, and the checks read back
 * transforms, panels, sounds and component state. Input, Time, the active scene and the engine's
 * object list are static and shared, so the assembly attribute runs these tests one at a time.
 */
using System.Collections.Generic;
using System.Linq;
using Script;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
    /// <summary>
    /// The two warm-up frames count toward later frame arithmetic, such as the 92 frames behind the
    /// timePlay value of 1.53.
    /// </summary>
    private static Player StartMain()
    {
        Game.Start(7, "Main");
        Game.Run(2);
        return GameObject.Find("Player").GetComponent<Player>();
    }

    /// <summary>
    /// Cast is needed because the stub Transform implements only the non-generic IEnumerable. A
    /// null name keeps every child. The list is a snapshot, so it keeps its transforms after they
    /// are destroyed or reparented.
    /// </summary>
    private static List<Transform> Children(GameObject _obj, string _name = null) =>
        _obj.transform.Cast<Transform>().Where(_t => _name == null || _t.name == _name).ToList();

    /// <summary>
    /// Reads the opacity of the first child of fieldOfView. The luciole and boost tests expect 0.25
    /// and 1 from it.
    /// </summary>
    private static float Fov(Player _player) =>
        _player.fieldOfView.transform.GetChild(0).GetComponent<SpriteRenderer>().color.a;

    /// <summary>
    /// Sets the first root's speed to 10 and runs 60 frames per wanted body plus one, e.g. 181
    /// frames for three bodies. After that the growth test expects exactly three Body children.
    /// </summary>
    private static Root GrownRoot(Player _player, int _bodies)
    {
        var _root = Children(_player.allRoots)[0].GetComponent<Root>();
        _root.speed = 10;
        Game.Run(60 * _bodies + 1);
        return _root;
    }

    private static string[] Panels() => Game.OpenPanels().Select(_p => _p.name).ToArray();

    /// <summary>
    /// Children without a Text component, or with null text, are dropped, so only the panel's
    /// strings remain, in child order.
    /// </summary>
    private static string[] Texts(string _panel) =>
        Children(GameObject.Find(_panel)).Select(_t => _t.GetComponent<UnityEngine.UI.Text>()?.text).Where(_t => _t != null).ToArray();

    [Fact]
    public void MenuOpensPanelsPlaysAndQuits()
    {
        Game.Start(7, "Menu");
        Game.Click("Tutorial");
        Assert.Equal(new[] { "Tutorial" }, Panels());
        // A second panel button replaces the first one, so after Credits only Credits is open.
        Game.Click("Credits");
        Assert.Equal(new[] { "Credits" }, Panels());
        // Quit only sets Application.quitting, so clicking Play afterwards still loads Main.
        Game.Click("Quit");
        Assert.True(Application.quitting);
        Game.Click("Play");
        Assert.Equal("Main", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void CloseHidesItsPanel()
    {
        Game.Start(7, "Menu");
        Game.Click("Credits");
        Game.Click("Close");
        Assert.Empty(Panels());
    }

    [Fact]
    public void HoverPlaysTheButtonSoundOnce()
    {
        Game.Start(7, "Menu");
        Game.Hover("Play");
        Assert.Equal(1, GameObject.Find("Play").GetComponent<AudioSource>().plays);
    }

    [Fact]
    public void MouseSteersTheSoulAndCameraFollows()
    {
        var _player = StartMain();
        // Without mouse input, the soul stays exactly at the origin for 30 frames.
        Game.Run(30);
        Assert.Equal(Vector3.zero, _player.transform.position);
        Input.mouseX = -1;
        Game.Run(60);
        Assert.Equal(-10, _player.transform.position.x, 0.01);
        Assert.Equal(0, _player.transform.position.y, 0.01);
        Assert.True(Camera.main.transform.position.x < 0);
        // 1.53 is the 92 frames run since the start (2 + 30 + 60) divided by 60.
        Assert.Equal(1.53, _player.timePlay, 0.01);
    }

    [Fact]
    public void BoostDoublesSpeedAndDarkensTheFieldOfView()
    {
        var _player = StartMain();
        Input.mouseY = 1;
        Input.fire1 = true;
        Game.Run(60);
        // The same 60 frames as in the steering test reach y = 20 instead of 10, so holding fire1
        // doubles the speed.
        Assert.Equal(20, _player.transform.position.y, 0.01);
        Assert.True(_player.GetComponent<FxScript>().fxDejaVous.activeSelf);
        Assert.Equal(1, Fov(_player), 0.01);
        Assert.Equal(3, _player.fieldOfView.transform.localScale.x, 0.01);
        Input.fire1 = false;
        // One frame after fire1 is released, the boost effect object is already inactive.
        Game.Run(1);
        Assert.False(_player.GetComponent<FxScript>().fxDejaVous.activeSelf);
    }

    [Fact]
    public void TouchingALucioleCollectsItAndSpawnsTheNext()
    {
        var _player = StartMain();
        var _luciole = Children(_player.allLuciole)[0];
        _luciole.position = _player.transform.position;
        Game.Run(1);
        Assert.Equal(1, _player.lucioleCollect);
        Assert.Equal(0.25, Fov(_player), 0.001);
        // This holds because the stub's == treats a destroyed Object as null, even though _luciole
        // still references it.
        Assert.True(_luciole == null);
        // One child remains: the next luciole, spawned in place of the collected one.
        Assert.Single(Children(_player.allLuciole));
        Assert.Equal(1, _player.GetComponent<FxScript>().fxSongLuciole.plays);
    }

    [Fact]
    public void CollectingTheLastLucioleWins()
    {
        var _player = StartMain();
        // With the goal lowered to 2, collecting one luciole leaves the last one. That luciole is
        // then moved to (0, 0, -5) and scaled to 20.
        _player.nbLucioleVictory = 2;
        Game.Run(300);
        Children(_player.allLuciole)[0].position = _player.transform.position;
        Game.Run(1);
        var _last = Children(_player.allLuciole).Single();
        Assert.Equal(new Vector3(0, 0, -5), _last.localPosition);
        Assert.Equal(new Vector3(20, 20, 20), _last.localScale);
        // The Victory panel appears only one frame after the last luciole was placed.
        Game.Run(1);
        Assert.Equal(new[] { "Victory" }, Panels());
        Assert.Equal(new[] { "0 min 5 sec survived", "2/2 souls recover" }, Texts("Victory"));
        // Winning freezes time, unlocks the cursor, removes every root and switches the music to
        // the victory clip.
        Assert.Equal(0, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.Empty(Children(_player.allRoots));
        Assert.Same(_player.victoryClip, _player.songGame.clip);
    }

    [Fact]
    public void RootsSpawnOnTheirRingAndGrowTowardsTheSoul()
    {
        var _player = StartMain();
        var _roots = _player.allRoots.GetComponent<SpawnSystem>();
        var _root = Children(_player.allRoots)[0].GetComponent<Root>();
        // Assert.InRange is inclusive, so both 5 and 59 are accepted as speeds.
        Assert.InRange(_root.speed, 5, 59);
        for (var _i = 0; _i < 20; _i++)
            Assert.InRange(_roots.Spawn().transform.position.magnitude, _roots.minRange, _roots.maxRange);
        var _start = _root.transform.position.magnitude;
        GrownRoot(_player, 3);
        Assert.Equal(3, Children(_root.gameObject, "Body").Count);
        // Each of the three bodies brings the head 1.3 units closer to the origin, e.g. a start of
        // 40 ends at 36.1.
        Assert.Equal(_start - 3 * 1.3f, Children(_root.gameObject, "Head")[0].position.magnitude, 0.01);
        Assert.Empty(Children(_root.gameObject, "Branch"));
        // With branchChance at 1, a further 60 frames must grow a branch that is half scale, has
        // its collider off and has a partly transparent sprite.
        _root.branchChance = 1;
        Game.Run(60);
        var _branch = Children(_root.gameObject, "Branch")[0];
        Assert.Equal(0.5, _branch.localScale.x);
        Assert.False(_branch.GetChild(0).GetComponent<Collider2D>().enabled);
        Assert.True(_branch.GetChild(0).GetComponent<SpriteRenderer>().color.a < 1);
    }

    [Fact]
    public void TouchingABodyCutsTheRoot()
    {
        var _player = StartMain();
        var _root = GrownRoot(_player, 8);
        var _bodies = Children(_root.gameObject, "Body");
        var _sound = _player.GetComponent<FxScript>().fxSongDestroyRoot;
        var _plays = _sound.plays;
        // Placing the soul on the eighth body cuts the root. Only two bodies keep their colliders,
        // the third takes deadColor's green, the head moves to the second body and the cut sound
        // plays once more.
        _player.transform.position = _bodies[7].position;
        Game.Run(1);
        Assert.Equal(2, _bodies.Count(_b => _b.GetChild(0).GetComponent<Collider2D>().enabled));
        Assert.Equal(_root.deadColor.g, _bodies[2].GetChild(0).GetComponent<SpriteRenderer>().color.g);
        Assert.Equal(_bodies[1].position, Children(_root.gameObject, "Head")[0].position);
        Assert.Equal(_plays + 1, _sound.plays);
    }

    [Fact]
    public void CutRules()
    {
        var _root = GrownRoot(StartMain(), 6);
        var _bodies = Children(_root.gameObject, "Body");
        // Cutting the fifth of six bodies leaves the first body's collider on. Cutting the sixth
        // turns it off and returns the head to the root's own position.
        _root.Cut(_bodies[4].GetChild(0).GetComponent<Collider2D>());
        Assert.True(_bodies[0].GetChild(0).GetComponent<Collider2D>().enabled);
        _root.Cut(_bodies[5].GetChild(0).GetComponent<Collider2D>());
        Assert.False(_bodies[0].GetChild(0).GetComponent<Collider2D>().enabled);
        Assert.Equal(_root.transform.position, Children(_root.gameObject, "Head")[0].position);
    }

    [Fact]
    public void TouchingAHeadKillsAndOpensRetry()
    {
        var _player = StartMain();
        Children(Children(_player.allRoots)[0].gameObject, "Head")[0].position = _player.transform.position;
        Game.Run(1);
        Assert.False(_player.isAlive);
        Assert.Equal(0, _player.GetComponent<SpriteRenderer>().color.a);
        // Retry is not open 170 frames after death but is open after 185, so its delay falls
        // between these counts.
        Game.Run(170);
        Assert.Empty(Panels());
        Game.Run(15);
        Assert.Equal(new[] { "Retry" }, Panels());
        // With nbLucioleVictory left unchanged, the total reads 50.
        Assert.Equal(new[] { "0 min 0 sec survived", "0/50 souls recover" }, Texts("Retry"));
        Assert.Equal(0, Time.timeScale);
    }

    [Fact]
    public void ImmortalSoulSurvivesLeavingTheArena()
    {
        var _player = StartMain();
        _player.immortal = true;
        // At the steering test's rate of 10 units per 60 frames, two frames carry the soul from
        // 49.9 to about 50.23. Immortal keeps it alive there, and one frame without it is fatal.
        _player.transform.position = new Vector3(49.9f, 0, 0);
        Input.mouseX = 1;
        Game.Run(2);
        Assert.True(_player.isAlive);
        _player.immortal = false;
        Game.Run(1);
        Assert.False(_player.isAlive);
    }

    [Fact]
    public void RetryButtonsPlayAgainOrGoToTheMenu()
    {
        foreach (var (_button, _scene) in new[] { ("Play", "Main"), ("Quit", "Menu") })
        {
            // Each pass restarts Main, puts the soul 60 units up and runs 200 frames. After that,
            // Play reloads Main and Quit loads Menu, and both restore timeScale to 1.
            StartMain().transform.position = new Vector3(0, 60, 0);
            Game.Run(200);
            Game.Click(_button);
            Assert.Equal(_scene, SceneManager.GetActiveScene().name);
            Assert.Equal(1, Time.timeScale);
        }
    }

    [Fact]
    public void LucioleSoundFadesWithDistance()
    {
        var _player = StartMain();
        var _luciole = Children(_player.allLuciole)[0];
        // With the soul at the origin, a luciole 10 units away plays at half volume and one 30
        // units away is silent.
        _luciole.position = new Vector3(10, 0, 0);
        Game.Run(1);
        Assert.Equal(0.5, _luciole.GetComponent<AudioSource>().volume, 0.01);
        _luciole.position = new Vector3(30, 0, 0);
        Game.Run(1);
        Assert.Equal(0, _luciole.GetComponent<AudioSource>().volume);
    }
}

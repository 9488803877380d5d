/*
 * Registers builders for the "Menu" and "Main" scenes, resets the engine's input, time scale,
 * random seed and quit flag, then loads the chosen scene and plays one frame, at whose end the
 * scene is built. Every later command becomes one or more calls to Engine.Frame. Run plays empty
 * frames, while Click and Hover find an object by name and fire its button or hover handler inside
 * the frame, after collisions and before Update. The builders create objects through Make, and
 * Panel records panels in a static list that OpenPanels filters for the printed state.
 */
using System.Collections.Generic;
using System.Linq;
using Script;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part: the "Menu" and "Main" scenes that Unity's scene files would hold, built from the project's own
// components with blank placeholder art, and the pointer's clicks and hovers.
public static class Game
{
    /// <summary>
    /// Each frame is 1/60 s of unscaled time, and Engine.Frame multiplies it by Time.timeScale, so
    /// with timeScale 0 frames pass without Time.time moving.
    /// </summary>
    public const float FrameLength = 1f / 60;
    /// <summary>
    /// Panels from every scene built so far are added here and never removed, so OpenPanels must
    /// skip null and inactive entries.
    /// </summary>
    private static readonly List<GameObject> panels = new List<GameObject>();

    public static void Start(int _seed, string _scene)
    {
        SceneManager.scenes["Menu"] = BuildMenu;
        SceneManager.scenes["Main"] = BuildMain;
        Random.InitState(_seed);
        Time.timeScale = 1;
        Input.mouseX = Input.mouseY = 0;
        Input.fire1 = false;
        Application.quitting = false;
        SceneManager.LoadScene(_scene);
        // LoadScene only records the name, so this frame builds the scene at its end, and the new
        // scene's Start methods run on the following frame.
        Run(1);
    }

    public static void Run(int _frames)
    {
        for (var _i = 0; _i < _frames; _i++)
            Engine.Frame(FrameLength);
    }

    /// <summary>
    /// If no Button has the name, FirstOrDefault gives null and the frame still runs with nothing
    /// clicked. Names repeat (each menu panel has a "Close" button, and each end panel has a "Play"
    /// and a "Quit"), so the first one FindObjectsOfType returns is the one clicked.
    /// </summary>
    public static void Click(string _name) => Engine.Frame(FrameLength,
        () => Object.FindObjectsOfType<Button>().FirstOrDefault(_b => _b.name == _name)?.onClick.Invoke());

    /// <summary>
    /// Only MenuButton adds an AudioButton, so hovering reaches only the four main menu buttons.
    /// </summary>
    public static void Hover(string _name) => Engine.Frame(FrameLength,
        () => Object.FindObjectsOfType<AudioButton>().FirstOrDefault(_b => _b.name == _name)?.MouseHover());

    public static IEnumerable<GameObject> OpenPanels() => panels.Where(_p => _p != null && _p.activeInHierarchy);

    private static GameObject Make(string _name, Transform _parent = null, bool _active = true)
    {
        var _obj = new GameObject(_name) { activeSelf = _active };
        _obj.transform.parent = _parent;
        return _obj;
    }

    private static T Make<T>(string _name, Transform _parent = null) where T : Component, new() =>
        Make(_name, _parent).AddComponent<T>();

    private static Text Label(string _name, Transform _parent, string _text = "")
    {
        var _label = Make<Text>(_name, _parent);
        _label.text = _text;
        return _label;
    }

    private static GameObject Panel(string _name, Transform _parent)
    {
        // Panels start inactive and are registered, so they appear in the printed state once a
        // script activates them.
        var _panel = Make(_name, _parent, false);
        panels.Add(_panel);
        return _panel;
    }

    private static Button MenuButton(string _name, Transform _parent)
    {
        var _button = Make<Button>(_name, _parent);
        // The AudioButton's soundEffect is an AudioSource on the button itself, so any sound it
        // plays is printed under the button's name.
        _button.gameObject.AddComponent<AudioButton>().soundEffect = _button.gameObject.AddComponent<AudioSource>();
        return _button;
    }

    private static void BuildMenu()
    {
        var _canvas = Make("Canvas");
        var _menu = _canvas.AddComponent<Menu>();
        _menu.play = MenuButton("Play", _canvas.transform);
        _menu.tutorial = MenuButton("Tutorial", _canvas.transform);
        _menu.credits = MenuButton("Credits", _canvas.transform);
        _menu.quit = MenuButton("Quit", _canvas.transform);
        _menu.tutorialPanel = Panel("Tutorial", _canvas.transform);
        Label("Text", _menu.tutorialPanel.transform, "Steer the soul with the mouse, hold Fire1 to rush, cut the roots");
        _menu.creditsPanel = Panel("Credits", _canvas.transform);
        Label("Text", _menu.creditsPanel.transform, "Roots");
        // Each panel gets its own Close button, and that button's CloseButton targets that panel.
        foreach (var _panel in new[] { _menu.tutorialPanel, _menu.creditsPanel })
            Make<Button>("Close", _panel.transform).gameObject.AddComponent<CloseButton>().toClose = _panel;
    }

    private static GameObject Sprite(string _name, Transform _parent, float _alpha = 1)
    {
        var _obj = Make(_name, _parent);
        // The colour is white with the given alpha, and only the field-of-view sprite passes a
        // value other than 1 (0.5), which Program prints as fov.
        _obj.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, _alpha);
        return _obj;
    }

    private static GameObject Piece(string _name, Transform _prefabs)
    {
        var _piece = Make(_name, _prefabs);
        // The collider sits on the child "Sprite", not on the piece, which is why Program reads
        // GetChild(0)'s Collider2D to count live body pieces.
        Sprite("Sprite", _piece.transform).AddComponent<Collider2D>();
        return _piece;
    }

    private static GameObject Fx(string _name, Transform _prefabs)
    {
        var _fx = Sprite(_name, _prefabs);
        _fx.AddComponent<Animator>();
        return _fx;
    }

    /// <summary>
    /// Spawners are created active at the top level of the scene with spawnOnStart set, so spawning
    /// is left to SpawnSystem from its Start onward. spawnEvents gets a fresh UnityEvent so callers
    /// can add listeners.
    /// </summary>
    private static SpawnSystem Spawner(string _name, GameObject _prefab, float _minRange, float _maxRange, float _time)
    {
        var _spawner = Make<SpawnSystem>(_name);
        _spawner.spawnObject = _prefab;
        _spawner.minRange = _minRange;
        _spawner.maxRange = _maxRange;
        _spawner.spawnTime = _time;
        _spawner.spawnOnStart = true;
        _spawner.spawnEvents = new UnityEvent();
        return _spawner;
    }

    /// <summary>
    /// The two labels come back through out parameters, so one call fills both the time and
    /// nbLucioles fields of Retry or Victory.
    /// </summary>
    private static GameObject EndPanel(string _name, Transform _canvas, out Text _time, out Text _lucioles)
    {
        var _panel = Panel(_name, _canvas);
        var _menu = _panel.AddComponent<Menu1>();
        _menu.play = Make<Button>("Play", _panel.transform);
        _menu.quit = Make<Button>("Quit", _panel.transform);
        _time = Label("Time", _panel.transform);
        _lucioles = Label("Lucioles", _panel.transform);
        return _panel;
    }

    private static void BuildMain()
    {
        var _camera = Make<Camera>("Main Camera");
        _camera.gameObject.tag = "MainCamera";
        _camera.transform.position = new Vector3(0, 0, -20);
        // The templates under this inactive holder (Luciole, Root with Body and Head, and the
        // effects) are handed to the spawners, Root and FxScript.
        var _prefabs = Make("Prefabs", null, false).transform;

        var _luciole = Sprite("Luciole", _prefabs);
        // Program lists lucioles by this tag.
        _luciole.tag = "Luciole";
        _luciole.AddComponent<Collider2D>();
        _luciole.AddComponent<AudioSource>();
        _luciole.AddComponent<SongByDistance>().maxDistance = 20;
        var _root = Make<Root>("Root", _prefabs);
        _root.bodyPrefab = Piece("Body", _prefabs);
        _root.headPrefab = Piece("Head", _prefabs);

        var _player = Sprite("Player", null);
        var _fx = _player.AddComponent<FxScript>();
        _fx.fxDestruct = Fx("Destruct", _prefabs);
        _fx.fxLuciole = Fx("LucioleFx", _prefabs);
        _fx.fxDeathPlayer = Fx("DeathPlayer", _prefabs);
        _fx.fxDejaVous = Sprite("DejaVous", _player.transform);
        // The boost sprite is a hidden child of the player, and Program prints its activeSelf as
        // boost.
        _fx.fxDejaVous.SetActive(false);
        _fx.fxSongLuciole = Make<AudioSource>("LucioleSound", _player.transform);
        _fx.fxSongDestroyRoot = Make<AudioSource>("DestroyRootSound", _player.transform);
        _fx.fxSongDeath = Make<AudioSource>("DeathSound", _player.transform);
        _player.AddComponent<Collider2D>();
        var _soul = _player.AddComponent<Player>();
        _soul.songGame = _player.AddComponent<AudioSource>();
        _soul.victoryClip = new AudioClip { name = "Victory" };
        _soul.speed = 10;
        _soul.mouse = Sprite("Mouse", null);
        _soul.fieldOfView = Make("FieldOfView");
        Sprite("Sprite", _soul.fieldOfView.transform, 0.5f);
        _soul.allLuciole = Spawner("Lucioles", _luciole, 3, 40, 4).gameObject;
        var _roots = Spawner("Roots", _root.gameObject, 40, 48, 10);
        // SetRandomSpeed is added only to the roots spawner, not to the lucioles one.
        _roots.spawnEvents.AddListener(_roots.SetRandomSpeed);
        _soul.allRoots = _roots.gameObject;

        var _canvas = Make("Canvas");
        var _retry = _canvas.AddComponent<Retry>();
        _retry.player = _player;
        _retry.pauseBackground = EndPanel("Retry", _canvas.transform, out _retry.time, out _retry.nbLucioles);
        // restart is the whole canvas, which also holds Victory and both end panels.
        _soul.restart = _canvas;
        _soul.victory = _canvas.AddComponent<Victory>();
        _soul.victory.player = _player;
        _soul.victory.pauseBackground = EndPanel("Victory", _canvas.transform, out _soul.victory.time, out _soul.victory.nbLucioles);
    }
}

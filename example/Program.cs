/*
 * Reads commands from standard input, one per line, turns each into input changes or game frames,
 * and prints the resulting state after every line. The seed comes from the first argument, or from
 * the tick count if there is none, so passing the same number gives the same random sequence. The
 * loop ends at the end of input or once Application.quitting is set, and the last printed state
 * then shows "quit".
 */
using System;
using System.Globalization;
using System.Linq;
using Script;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

// The start: builds the scenes, loads "Menu" and plays the frames that the typed commands ask for.
CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
Game.Start(args.Length > 0 ? int.Parse(args[0]) : Environment.TickCount, "Menu");
string _line;
while (!Application.quitting && (_line = Console.ReadLine()) != null)
{
    var _words = _line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // A blank line gives no words, so FirstOrDefault yields null, no case matches, and only the
    // state is printed, as for an unknown command.
    switch (_words.FirstOrDefault())
    {
        case "click":
            Game.Click(_words[1]);
            break;
        case "hover":
            Game.Hover(_words[1]);
            break;
        case "mouse":
            // The values stay in place for every following frame until the next mouse command, and
            // the scripts read them through Input.GetAxis.
            Input.mouseX = float.Parse(_words[1]);
            Input.mouseY = float.Parse(_words[2]);
            break;
        case "fire":
            Input.fire1 = _words[1] == "1";
            break;
        case "run":
            Game.Run(int.Parse(_words[1]));
            break;
        case "set":
            // This writes a public field by name on every component of the named object,
            // converting the text to the field's type. For example, "set Player speed 20" gives
            // the Player component's float speed the value 20. Components without the field are
            // skipped, and an unknown object does nothing.
            foreach (var _component in GameObject.Find(_words[1])?.GetComponents<Component>() ?? new Component[0])
            {
                var _field = _component.GetType().GetField(_words[2]);
                _field?.SetValue(_component, Convert.ChangeType(_words[3], _field.FieldType));
            }
            break;
    }
    PrintState();
}

void PrintState()
{
    Console.WriteLine($"scene={SceneManager.GetActiveScene().name} timeScale={Time.timeScale} cursor={Cursor.lockState}");
    var _player = GameObject.Find("Player")?.GetComponent<Player>();
    if (_player != null)
    {
        var _fov = _player.fieldOfView.transform.GetChild(0).GetComponent<SpriteRenderer>().color.a;
        var _boost = _player.GetComponent<FxScript>().fxDejaVous.activeSelf;
        Console.WriteLine($"player {Place(_player.transform.position)} alive={_player.isAlive} " +
                          $"lucioles={_player.lucioleCollect}/{_player.nbLucioleVictory} played={_player.timePlay:F2} fov={_fov:F2} boost={_boost}");
    }
    foreach (var _luciole in Object.FindObjectsOfType<Transform>().Where(_t => _t.CompareTag("Luciole")))
        Console.WriteLine($"luciole {Place(_luciole.position)}");
    foreach (var _root in Object.FindObjectsOfType<Root>())
    {
        var _pieces = _root.transform.Cast<Transform>().ToList();
        var _head = _pieces.FirstOrDefault(_t => _t.name == "Head");
        // A body piece counts only while the collider on its Sprite child is enabled.
        var _bodies = _pieces.Count(_t => _t.name == "Body" && _t.GetChild(0).GetComponent<Collider2D>().enabled);
        Console.WriteLine($"root {Place(_root.transform.position)}" +
                          (_head == null ? "" : $" head={_head.position.x:F2},{_head.position.y:F2}") + $" bodies={_bodies}");
    }
    foreach (var _panel in Game.OpenPanels())
        Console.WriteLine($"panel {_panel.name}: " + string.Join(" | ",
            _panel.transform.Cast<Transform>().Select(_t => _t.GetComponent<UnityEngine.UI.Text>()?.text).Where(_t => _t != null)));
    foreach (var _sound in Object.FindObjectsOfType<AudioSource>().Where(_s => _s.plays > 0))
    {
        Console.WriteLine($"sound {_sound.name}");
        // Clearing plays makes each sound line report only plays since the previous printout.
        _sound.plays = 0;
    }
    if (Application.quitting)
        Console.WriteLine("quit");
}

string Place(Vector3 _position) => $"x={_position.x:F2} y={_position.y:F2}";

// Stand-in for the Unity engine, which cannot run here: the frame loop that the example and the tests drive
// (time, Start and Update, circle collisions, coroutines, deferred Destroy, scene loading), Time and Application.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroying = new List<Object>();
        private static List<Coroutine> coroutines = new List<Coroutine>();
        private static HashSet<(Collider2D, Collider2D)> contacts = new HashSet<(Collider2D, Collider2D)>();
        private static int frame;

        internal sealed class Coroutine
        {
            public MonoBehaviour owner;
            public IEnumerator routine;
            public int frame;
            public float resumeAt;
        }

        public static void Frame(float _length, Action _events = null)
        {
            frame++;
            Time.deltaTime = _length * Time.timeScale;
            Time.time += Time.deltaTime;
            var _behaviours = objects.SelectMany(_o => _o.GetComponents<MonoBehaviour>()).ToList();
            foreach (var _behaviour in _behaviours.Where(_b => !_b.started && _b.isActiveAndEnabled))
            {
                _behaviour.started = true;
                _behaviour.Call("Start");
            }
            Collide();
            _events?.Invoke();
            foreach (var _behaviour in _behaviours.Where(_b => _b.started && _b.isActiveAndEnabled))
                _behaviour.Call("Update");

            var _waiting = coroutines;
            coroutines = new List<Coroutine>();
            foreach (var _c in _waiting.Where(_c => _c.owner != null && _c.owner.gameObject.activeInHierarchy))
            {
                if (_c.frame == frame || Time.time < _c.resumeAt)
                    coroutines.Add(_c);
                else
                    Step(_c);
            }

            foreach (var _obj in destroying.OfType<GameObject>())
            {
                _obj.transform.parent = null;
                Kill(_obj);
            }
            destroying.Clear();
            if (SceneManager.loading != null)
            {
                objects.ForEach(Kill);
                coroutines.Clear();
                SceneManager.active = SceneManager.loading;
                SceneManager.loading = null;
                SceneManager.scenes[SceneManager.active]();
            }
            objects.RemoveAll(_o => _o.destroyed);
        }

        internal static void Step(Coroutine _c)
        {
            if (!_c.routine.MoveNext())
                return;
            _c.frame = frame;
            _c.resumeAt = Time.time + (_c.routine.Current is WaitForSeconds _wait ? _wait.seconds : 0);
            coroutines.Add(_c);
        }

        private static void Kill(GameObject _obj)
        {
            _obj.destroyed = true;
            _obj.components.ForEach(_c => _c.destroyed = true);
            foreach (Transform _child in _obj.transform)
                Kill(_child.gameObject);
        }

        private static void Collide()
        {
            var _colliders = Object.FindObjectsOfType<Collider2D>().Where(_c => _c.enabled).ToList();
            var _touching = new HashSet<(Collider2D, Collider2D)>();
            // Unlike Unity, which needs a Rigidbody2D for contact events, any two enabled
            // colliders whose circles overlap touch here, provided one of them has a
            // MonoBehaviour.
            foreach (var _a in _colliders.Where(_c => _c.GetComponent<MonoBehaviour>() != null))
            foreach (var _b in _colliders.Where(_b => _b != _a && !_touching.Contains((_b, _a))))
            {
                if (((Vector2)(_a.transform.position - _b.transform.position)).magnitude < _a.Radius + _b.Radius)
                    _touching.Add((_a, _b));
            }
            foreach (var (_a, _b) in _touching.Where(_p => !contacts.Contains(_p) && !contacts.Contains((_p.Item2, _p.Item1))))
            {
                Send(_a, _b);
                Send(_b, _a);
            }
            contacts = _touching;
        }

        private static void Send(Collider2D _to, Collider2D _other)
        {
            var _collision = new Collision2D { gameObject = _other.gameObject, collider = _other };
            // Disabled behaviours are skipped here, whereas Unity also sends OnCollisionEnter2D to
            // disabled MonoBehaviours.
            foreach (var _behaviour in _to.gameObject.GetComponents<MonoBehaviour>().Where(_b => _b.isActiveAndEnabled))
                _behaviour.Call("OnCollisionEnter2D", _collision);
        }
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static float timeScale = 1;
    }

    public static class Application
    {
        public static bool quitting;
        /// <summary>
        /// Here Quit only sets a flag, which Program's loop checks, whereas Unity closes the
        /// player.
        /// </summary>
        public static void Quit() => quitting = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static string loading;
        internal static string active;
        public static Scene GetActiveScene() => new Scene { name = active };
        public static void LoadScene(string _name) => loading = _name;
    }
}

// Stand-in for the Unity engine, which cannot run here: the components, input and UI that the scripts use.
// Nothing is drawn and nothing sounds: there is no renderer and no sound device.
using System;
using System.Linq;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        public static Camera main =>
            Object.FindObjectsOfType<Camera>().FirstOrDefault(_c => _c.CompareTag("MainCamera"));
    }

    /// <summary>
    /// Unlike Unity, where Collider2D is abstract and only CircleCollider2D has a radius, every
    /// collider here is a circle of radius 0.5 scaled by the absolute x scale.
    /// </summary>
    public sealed class Collider2D : Behaviour
    {
        public float radius = 0.5f;
        internal float Radius => radius * Math.Abs(transform.lossyScale.x);
    }

    public sealed class Collision2D
    {
        public GameObject gameObject;
        public Collider2D collider;
        public Transform transform => gameObject.transform;
    }

    public sealed class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public sealed class AudioClip : Object
    {
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public bool isPlaying;
        public int plays;

        public void Play()
        {
            isPlaying = true;
            plays++;
        }

        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip _clip, float _volumeScale) => plays++;
    }

    public sealed class Animator : Behaviour
    {
        public float speed = 1;
        public float length = 1;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int _layer) => new AnimatorStateInfo { length = length };
    }

    public struct AnimatorStateInfo
    {
        public float length;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float _seconds) => seconds = _seconds;
    }

    public static class Input
    {
        public static float mouseX;
        public static float mouseY;
        public static bool fire1;
        /// <summary>
        /// An unknown axis gives 0 here, while Unity throws for an axis that is not set up.
        /// </summary>
        public static float GetAxis(string _axis) => _axis == "Mouse X" ? mouseX : _axis == "Mouse Y" ? mouseY : 0;
        public static bool GetButton(string _button) => _button == "Fire1" && fire1;
    }

    public enum CursorLockMode
    {
        None,
        Locked,
        Confined
    }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Gizmos
    {
        public static Color color;

        public static void DrawWireSphere(Vector3 _center, float _radius)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public sealed class Button : Behaviour
    {
        public Events.UnityEvent onClick = new Events.UnityEvent();
    }

    public sealed class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Events
{
    public sealed class UnityEvent
    {
        private Action listeners;
        public void AddListener(Action _call) => listeners += _call;
        public void Invoke() => listeners?.Invoke();
    }
}

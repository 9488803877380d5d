/*
 * Steers the player each frame from accumulated mouse motion and moves the camera, the
 * field-of-view object and a "mouse" marker with it. Holding Fire1 boosts speed and darkens and
 * shrinks the field of view, while touching a Luciole restores it. Hitting a Root head kills the
 * player and hitting its body cuts it. Each Luciole collected counts toward nbLucioleVictory. One
 * short of it, a single large final Luciole appears. Reaching it stops the roots and calls
 * Victory.Win.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Script
{

    public sealed class Player : MonoBehaviour
    {

        public AudioSource songGame;
        public AudioClip victoryClip;

        public float speed ;
        public float boost = 2f;

        public GameObject mouse ;
        public GameObject fieldOfView ;
        public float arenaRadius = 50f;
        /// <summary>
        /// Seconds of holding Fire1 needed to raise the field-of-view alpha by a full 1.
        /// </summary>
        public float reduceSpeed = 2;
        /// <summary>
        /// Share of the current alpha removed per Luciole: 0.5 turns 0.8 into 0.4.
        /// </summary>
        public float lucioleRecovery = 0.5f;

        public float timePlay;
        public int lucioleCollect;
        
        public int nbLucioleVictory = 50;
        
        public bool isAlive = true;
        public bool immortal;
        
        public GameObject allLuciole;
        public GameObject allRoots;
        
        public GameObject restart;
        public Victory victory;
        
        private Camera cam;
        private Vector3 _dir = Vector3.zero;
        private GameObject luciole;

        private void Start()
        {
            cam = Camera.main;
            Cursor.lockState = CursorLockMode.Confined;
            var _fieldOfViewRenderer = fieldOfView.transform.GetChild(0).GetComponent<SpriteRenderer>();
            var _c = _fieldOfViewRenderer.color;
            // Scale goes linearly from (7,6,5) at alpha 0 to (3,2,1) at alpha 1. For example,
            // alpha 0.5 gives (5,4,3).
            fieldOfView.transform.localScale = Vector3.one * ((1 - _c.a) * 4) + new Vector3(3, 2, 1);   
            GetComponent<FxScript>().DestructRootFx();
        }

        private void Update()
        {
            // Nothing runs while paused (timeScale set to 0 by the retry or victory screens) or
            // after death.
            if (Time.timeScale < 0.1 || !this.isAlive) return;
            timePlay += Time.deltaTime;
            var _boostValue = Input.GetButton("Fire1") ? boost : 1;
            var _currSpeed = speed * _boostValue;
            FxSpeed();

            // _dir is a running sum that is never reset. Both axes are negated here and subtracted
            // again below, so the player heads the way the mouse has moved overall.
            _dir += new Vector3(-Input.GetAxis("Mouse X"), -Input.GetAxis("Mouse Y"), 0);
            var newPos = transform.position - _dir.normalized * (Time.deltaTime * _currSpeed);

            // The radius is measured from the world origin. The rest of this frame still runs, and
            // isAlive stops input from the next frame on.
            if (newPos.magnitude > arenaRadius)
            {
                Ded();
            }
            // A Lerp by deltaTime makes the camera trail behind, 20 units back on Z.
            cam.transform.position = 
                Vector3.Lerp(cam.transform.position, newPos + new Vector3(0, 0, -20), Time.deltaTime);
            
            fieldOfView.transform.position = newPos;
            // The marker sits behind the player, opposite the heading, at most 40 units away.
            mouse.transform.position = newPos - Vector3.ClampMagnitude(_dir, 40);

            var _rotation = AngleVector(-_dir);

            // Picks the Luciole nearest the marker within 1000 units. If none is that close, the
            // previous target stays.
            var _minDist = 1000f;
            foreach(Transform _luciole in allLuciole.transform)
            {
                float _distance = Vector3.Distance(_luciole.position, mouse.transform.position);
                if (_distance >= _minDist) continue;
                _minDist = _distance;
                luciole = _luciole.gameObject;
            }
            
            // With no target, or one already destroyed (Unity's null check), the frame returns
            // before newPos is applied, so the player does not move.
            if (luciole == null) return;
            var _directionTarget = (luciole.transform.position - mouse.transform.position).normalized;
            mouse.transform.rotation =
                Quaternion.FromToRotation(Vector3.right, new Vector3(_directionTarget.x, _directionTarget.y, 0));
            transform.position = newPos;
            // Faces along -_dir, which is the direction of travel.
            transform.rotation = Quaternion.Euler(0, 0, _rotation * Mathf.Rad2Deg);

            if (Input.GetButton("Fire1")) 
                ReduceFOV();
        }



        private void OnCollisionEnter2D([NotNull] Collision2D _collision)
        {
            #region predVictory

            // After death, a collision only frees the cursor.
            if (!isAlive)
            {
               Cursor.lockState = CursorLockMode.None;
               return;
            }

            #endregion
            

            var _root = _collision.gameObject.GetComponentInParent<Root>();
            if (_root != null)
            {
                // The head is recognised by the name "Head" that Root gives it when it is created.
                if (_collision.transform.parent.name == "Head") // death on the head
                {
                    Ded();
                    StartCoroutine(CameraShake(2f, 10));
                    return;
                }
                else
                {
                    StartCoroutine(CameraShake(1f, 10));
                    GetComponent<FxScript>().DestructRootFx();
                    _root.Cut(_collision.collider);
                }
            }
            
            if (!_collision.gameObject.CompareTag("Luciole")) return;
            StartCoroutine(CameraShake(0.5f, 5));
            #region reduceFOVspeed
            var _fieldOfViewRenderer = fieldOfView.transform.GetChild(0).GetComponent<SpriteRenderer>();
            var _color = _fieldOfViewRenderer.color;
            _color = new Color(_color.r, _color.g, _color.b,
                _color.a - lucioleRecovery * _color.a);
            _fieldOfViewRenderer.color = _color;
            

            #endregion
            
            //Destroy Luciole
            GetComponent<FxScript>().DestructLucioleFx(_collision.transform.position);
            Destroy(_collision.gameObject);
            lucioleCollect++;
            // With the default of 50, reaching 49 destroys every remaining Luciole. The hit
            // object's parent SpawnSystem then spawns one final Luciole at local (0,0,-5) and 20
            // times scale.
            if (lucioleCollect == this.nbLucioleVictory - 1)
            {
                foreach(Transform _luciole in allLuciole.transform)
                {
                    Destroy(_luciole.gameObject);
                }
                luciole = _collision.transform.parent.GetComponent<SpawnSystem>().Spawn();
                
                luciole.transform.localPosition = new Vector3(0,0,-5);
                luciole.transform.localScale = new Vector3(20,20,20);
            }
            else
                if (lucioleCollect >= this.nbLucioleVictory)
                {
                    // A huge spawnTime in effect stops the spawn loop, and then all existing roots
                    // are destroyed.
                    allRoots.GetComponent<SpawnSystem>().spawnTime = 999999f;
                    foreach(Transform _spawnedRoot in allRoots.transform)
                    {
                        Destroy(_spawnedRoot.gameObject);
                    }

                    songGame.clip = victoryClip;
                    victory.Win();
                }
                else
                {
                    // Under the threshold, one Luciole is spawned to replace each one collected.
                    luciole = _collision.transform.parent.GetComponent<SpawnSystem>().Spawn();
                }
        }
        
        
        
        /// <summary>
        /// Nudges the camera _time times, about every 0.01 s, moving x and y by
        /// sin(time·100)·intensity. The Update Lerp then pulls the camera back toward its target.
        /// </summary>
        private System.Collections.IEnumerator CameraShake(float _intensity, int _time)
        {
            for (int _i = 0; _i < _time; _i++)
            {
                var _noise =  Mathf.Sin(Time.time * 100) * _intensity;
                var _position = cam.transform.position;
                _position = new Vector3(_position.x + _noise, _position.y + _noise, _position.z);
                cam.transform.position = _position;
                yield return new WaitForSeconds(0.01f);
            }
        }

        #region FX

        private void FxSpeed() {
            // The fxDejaVous effect is on exactly while Fire1 is held.
            this.GetComponent<FxScript>().FxDejaVous(Input.GetButton("Fire1"));
        }
        
        #endregion

        #region FoV

        private void ReduceFOV()
        {
            var _fov = fieldOfView.transform.GetChild(0).GetComponent<SpriteRenderer>();
            var _newColor = _fov.color;
            _newColor = new Color(_newColor.r, _newColor.g, _newColor.b,
                Mathf.Min(_newColor.a + Time.deltaTime / reduceSpeed, 1));
            fieldOfView.transform.localScale = Vector3.one * ((1 - _newColor.a) * 4) + new Vector3(3, 2, 1);
            _fov.color = _newColor;
        }
        
        #endregion
        
        #region Utilities
        /// <summary>
        /// Returns radians. The caller converts them with Rad2Deg.
        /// </summary>
        private static float AngleVector(Vector3 _v) => Mathf.Atan2(_v.y, _v.x);
        #endregion
        
        #region Death event
        private void Ded()
        {
            // While immortal is set, death has no effect at all.
            if (immortal) return;
            this.isAlive = false;
            
            
            // Alpha 0 hides the sprite. Pitch is halved and volume divided by 1.2. After 3 s the
            // callback opens Retry and pauses the game.
            GetComponent<SpriteRenderer>().color = new Color(0,0,0,0);
            GetComponent<AudioSource>().pitch = GetComponent<AudioSource>().pitch / 2;
            GetComponent<AudioSource>().volume = GetComponent<AudioSource>().volume / 1.2f;
            GetComponent<FxScript>().DeathPlayerFx(() =>
            {
                Cursor.lockState = CursorLockMode.None;
                restart.GetComponent<Retry>().open = true;
                restart.GetComponent<Retry>().PauseGame();
                
            }, 3f);
            

        }
        
        #endregion
    }
}

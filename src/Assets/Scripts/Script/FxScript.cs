/*
 * Plays one-shot sound and visual effects around the owning object: root destruction, a Luciole
 * pickup and player death, and it switches the fxDejaVous object on or off. Each effect starts its
 * AudioSource, instantiates a prefab and passes it to a coroutine. The coroutine waits based on
 * the length of the prefab Animator's current state, then stops the sound. The root and Luciole
 * effects are then destroyed. The death effect instead plays backwards and finally calls the
 * caller's callback.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Script
{
    public sealed class FxScript : MonoBehaviour
    {
        
        public GameObject fxDestruct;
        public GameObject fxDejaVous;
        public GameObject fxLuciole;
        public GameObject fxDeathPlayer;

        public AudioSource fxSongLuciole;
        public AudioSource fxSongDestroyRoot;
        public AudioSource fxSongDeath;


        internal void FxDejaVous(bool _active)
        {
            fxDejaVous.SetActive(_active);
        }
        
        internal void DestructRootFx()
        {
            this.fxSongDestroyRoot.Play();
            var _right = gameObject.transform.right;
            // Placed 2 units along the object's right axis and parented to it so it follows. It is
            // rotated so its right axis matches the object's.
            var _destructFx = Instantiate(fxDestruct, gameObject.transform.position + _right.normalized * 2 , Quaternion.identity);
            _destructFx.transform.parent = gameObject.transform;
            _destructFx.transform.rotation = Quaternion.FromToRotation(Vector3.right, _right.normalized);
            StartCoroutine(DestructFx(_destructFx, this.fxSongDestroyRoot));
        }

        internal void DestructLucioleFx(Vector3 _pos)
        {
            this.fxSongLuciole.Play();
            GameObject _destructFx = Instantiate(fxLuciole, _pos, Quaternion.identity);
            // Parented to this object's parent instead of this object, so it is not carried along
            // with this object.
            _destructFx.transform.parent = transform.parent;
            StartCoroutine(DestructFx(_destructFx, this.fxSongLuciole));
        }
        
        internal void DeathPlayerFx(Action _callback, float _waitPlayCallBack)
        {
            this.fxSongDeath.Play();
            var _deathFx = Instantiate(fxDeathPlayer, gameObject.transform.position , Quaternion.identity);
            _deathFx.transform.parent = transform.parent;
            _deathFx.transform.rotation = Quaternion.FromToRotation(Vector3.right, gameObject.transform.right.normalized);
            StartCoroutine(DeathPlayerFxEvent(_callback, _waitPlayCallBack, _deathFx, this.fxSongDeath));
        }
        
        private static IEnumerator DeathPlayerFxEvent(Action _callback, float _waitPlayCallBack, GameObject _fx, AudioSource _fxSong)
        {
            var _animator = _fx.GetComponent<Animator>();
            // Waits 90% of the state length, so a 2 s clip gives 1.8 s.
            float _dieAnimationTime = _animator.GetCurrentAnimatorStateInfo(0).length - _animator.GetCurrentAnimatorStateInfo(0).length/10;
            yield return new WaitForSeconds(_dieAnimationTime);
            _fxSong.Stop();

            // A negative speed makes the Animator play the effect backwards.
            _animator.speed = -1f;
            // The callback fires _waitPlayCallBack seconds after the start. Player passes 3 s, so
            // with a 1.8 s clip it waits another 1.2 s.
            yield return new WaitForSeconds(_waitPlayCallBack - _dieAnimationTime);
            _callback();
        }

        private static IEnumerator DestructFx(GameObject _fxAnimation, AudioSource _fxSong)
        {
            // The length is read on the same frame the prefab is created, from the state it starts
            // in.
            yield return new WaitForSeconds(_fxAnimation.GetComponent<Animator>()
                                                      .GetCurrentAnimatorStateInfo(0)
                                                      .length);
            _fxSong.Stop();
            Destroy(_fxAnimation);
        }
    }
}

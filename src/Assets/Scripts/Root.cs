/*
 * Grows a chain of root segments toward the player. On each tick of a timer scaled by speed, it
 * leaves a body segment where the head is, moves the head up to 1.3 units toward the player and
 * turns it to face them. With a small chance per tick, it starts a coroutine that lays a
 * half-size, see-through side branch with no collisions, which then fades and is destroyed. Cut,
 * given the collider of a hit segment, kills that segment, a few before it and all after it, fades
 * them out and pulls the head back to the last surviving segment.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using JetBrains.Annotations;
using UnityEngine;

namespace Script
{
/// <summary>
/// Used for the roots of the roots prefab
/// </summary>
public sealed class Root : MonoBehaviour
{
    #region Start and Timer

    public GameObject bodyPrefab;
    public GameObject headPrefab;
    public float speed;
    /// <summary>
    /// Chance per growth tick, not per second, that a side branch starts.
    /// </summary>
    public float branchChance = 0.001f;
    public int minBranchLength = 3;
    public int maxBranchLength = 5;
    [Description("Time in seconds for branches to disappear")]
    public int branchTime = 60;
    public Color deadColor = Color.red;
    [Description("Time in seconds for roots to disappear after cut")]
    public int rootTime = 120;

    /// <summary>
    /// Segments in growth order, oldest first. Cut depends on this order to find and remove the
    /// tail.
    /// </summary>
    private readonly List<GameObject> bodies = new List<GameObject>();
    private double _time;
    private GameObject head;
    private Transform player;

    private void Start()
    {
        head = Instantiate(headPrefab, transform.position, Quaternion.identity, transform);
        head.name = "Head";
        player = GameObject.Find("Player").transform;
    }
    
    #endregion
    

    private void Update()
    {
        _time += Time.deltaTime;
        // A tick fires once _time passes 10/speed seconds, so speed 5 grows one segment every 2 s.
        // With speed 0 the limit is infinity and it never grows.
        if (!(_time > 10f / speed)) return;
        _time = 0; // reset timer
            
        
        //------------- init var ------------
        var _headPosition = head.transform.position;
        var _headRotation = head.transform.rotation;
            
        //spawn new body piece
        var _currBody = Instantiate(bodyPrefab, _headPosition, _headRotation, transform);
        _currBody.name = "Body";
        bodies.Add(_currBody);
        
        // Random spawn branch
        if(Random.value < branchChance)
            StartCoroutine(SpawnBranch(_headPosition, Random.Range(minBranchLength, maxBranchLength)));
            
        //move head
        var _playerPosition = player.position;
        // MoveTowards caps the step at 1.3 units and stops on the player rather than passing them.
        _headPosition = Vector3.MoveTowards(_headPosition, _playerPosition, 1.3f);
        head.transform.position = _headPosition;

        //rotate head
        var dir = (_playerPosition - _headPosition).normalized;
        // With t = 1 the Lerp returns the target outright, so the head's up axis snaps to point at
        // the player.
        _headRotation = Quaternion.Lerp(_headRotation, Quaternion.LookRotation(Vector3.forward, dir), 1);
        head.transform.rotation = _headRotation;
    }


    #region SpawnBranch
    /// <summary>
    /// Random.Range with ints excludes the maximum, so the defaults 3 and 5 give branches of 3 or 4
    /// pieces. Pieces come one every 10/speed seconds, the same pace as the main growth.
    /// </summary>
    private IEnumerator SpawnBranch(Vector3 _position, int _branchLength)
    {
        var _branchRotation = Quaternion.Euler(0,0, Random.Range(0, 360));
        // The first piece starts 1/2.2 units out along the random Z angle, and each later piece is
        // another 1/2.2 units further along the same line.
        _position += _branchRotation * Vector3.up / 2.2f;
        for (var _i = 0; _i < _branchLength; _i++)
        {
            var _branch = Instantiate(bodyPrefab, _position, _branchRotation, transform);
            _branch.name = "Branch";
            _position = _branch.transform.position + _branchRotation * Vector3.up / 2.2f;

            // Child 0 holds the collider and sprite. Turning its collider off means the player can
            // neither hit nor cut branches.
            _branch.transform.GetChild(0).GetComponent<Collider2D>().enabled = false;
            var _color = _branch.transform.GetChild(0).GetComponent<SpriteRenderer>().color;
            _branch.transform.GetChild(0).GetComponent<SpriteRenderer>().color =
                new Color(_color.r,_color.g,_color.b,0.25f);
            _branch.transform.localScale /= 2;

            StartCoroutine(Disappear(_branch, this.branchTime));
            
            yield return new WaitForSeconds(10f / speed);
        }
    }

    private static IEnumerator Disappear([CanBeNull] GameObject _branch, float _second)
    {
        // The loop starts at a quarter of the duration, so alpha opens at 0.75 and falls to 0 over
        // the rest. With branchTime 60 it fades over 45 s, and with rootTime 120 over 90 s. This
        // replaces the alpha set before, while the RGB stays.
        for (float _i = 0.25f * _second; _i < _second; _i += Time.deltaTime)
        {
            Color _color = _branch.transform.GetChild(0).GetComponent<SpriteRenderer>().color;
            _color.a = 1-_i/_second;
            _branch.transform.GetChild(0).GetComponent<SpriteRenderer>().color = _color;
            yield return null;
        }
        Destroy(_branch);
    }

    #endregion

    internal void Cut([NotNull] Collider2D _collider2D)
    {
        var _body = _collider2D.transform.parent.gameObject;
        // Hits on the head's own collider are ignored here, because Player treats them as death.
        if (_collider2D.transform.parent == head.transform)
            return;
        // The cut reaches speed/5 + 3 segments before the hit one. At speed 10 that is 5, so a hit
        // at index 12 removes index 7 onward. If the body is missing from the list, IndexOf gives
        // -1, the result is negative and nothing happens.
        var _targetIndex = bodies.IndexOf(_body) - (int)(speed / 5 + 3);
        if (_targetIndex < 0)
            return;
        for (var _i = _targetIndex; _i < bodies.Count; _i++)
        {
            bodies[_i].transform.GetChild(0).GetComponent<Collider2D>().enabled = false;
            bodies[_i].transform.GetChild(0).GetComponent<SpriteRenderer>().color = deadColor;
            StartCoroutine(Disappear(bodies[_i], rootTime));
        }
            
        bodies.RemoveRange(_targetIndex, bodies.Count - _targetIndex);
        // If every segment was removed (target 0), the head goes back to the root's own position.
        head.transform.position = bodies.Count > 0
            ? bodies[bodies.Count - 1].transform.position
            : transform.position;
        
        // Taking one interval off the timer makes the next growth tick wait about two intervals.
        _time -= 10f / speed; // move back target pos

    }
}
}

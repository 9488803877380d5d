using UnityEngine;

public class SongByDistance : MonoBehaviour
{

    public GameObject byThisObject;
    //When we are in this Distance the volume of the song is 0
    public float maxDistance;

    // Start is called before the first frame update
    void Start()
    {
        // Overrides any assigned object with the one named "Player".
        byThisObject = GameObject.Find("Player");
    }

    // Update is called once per frame
    void Update()
    {
        // Converting to Vector2 drops the z difference.
        Vector2 _distance = transform.position - byThisObject.transform.position;

        // Volume falls linearly to 0 at maxDistance, which must be positive, e.g. 5 of 20 units
        // gives 0.75.
        transform.GetComponent<AudioSource>().volume = 1 - Mathf.Clamp(_distance.magnitude, 0.0001f, maxDistance) / maxDistance;

        
    }
}

using UnityEngine;
using UnityEngine.UI;

public class CloseButton : MonoBehaviour
{
    public GameObject toClose;

    // Start is called before the first frame update
    void Start()
    {
        // Requires a Button on the same object; the listener is added once at start.
        GetComponent<Button>().onClick.AddListener(Close);
    }

    private void Close()
    {
        // Only deactivates the target, so it can be shown again later.
        toClose.SetActive(false);
    }
}

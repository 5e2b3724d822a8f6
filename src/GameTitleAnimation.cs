using UnityEngine;

/// <summary>
/// Empty MonoBehaviour; both Unity callbacks have no body, so attaching it changes nothing.
/// </summary>
public class GameTitleAnimation : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}

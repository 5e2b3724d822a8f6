using UnityEngine;

/// <summary>
/// Walks a person across the screen every frame, rightwards or leftwards as CrowdedEvent sets it.
/// </summary>
public class MovePerson : MonoBehaviour
{
    [SerializeField] private float speed = 3f;
    private bool movingRight;

    public void SetDirection(bool right)
    {
        movingRight = right;
    }

    private void Update()
    {
        float step = movingRight ? speed : -speed;
        transform.position = transform.position + new Vector3(step * Time.deltaTime, 0, 0);
    }
}

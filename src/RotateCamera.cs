using UnityEngine;

public class RotateCamera : MonoBehaviour
{
    private float MouseRotateSpeed = 80f;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        float h = Input.GetAxis("Mouse X") * MouseRotateSpeed * Time.deltaTime;
        float v = Input.GetAxis("Mouse Y") * MouseRotateSpeed * Time.deltaTime;
        // Rotating in local space adds roll over time.
        transform.Rotate(-v, h, 0);

        Vector3 newPlayerAngles = Camera.main.transform.eulerAngles;

        // Copies the main camera's pitch and yaw and resets roll to 0.
        transform.eulerAngles = new Vector3 (newPlayerAngles.x, newPlayerAngles.y, 0);
    }
}

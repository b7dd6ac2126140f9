/*
 * While something is parented here, keyboard input turns it; Reset restores the rotation captured
 * in Awake and centers it.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoPartManipulator : MonoBehaviour {

    Quaternion startRotation;

    Transform trans;

    float rotationSpeed = 100f;

    void Awake()
    {
        trans = transform;
        startRotation = transform.localRotation;
    }

    public void Reset()
    {
        trans.localRotation = startRotation;
        trans.localPosition = Vector3.zero;
    }

    public void SetPosition(float x, float y)
    {
        trans.position = new Vector3(x,y,0);
    }


    void Update () {
        
        if(trans.childCount > 0)
        {
            float rotX = Input.GetAxis("Horizontal")* Time.deltaTime * rotationSpeed;
            float rotY = Input.GetAxis("Vertical") * Time.deltaTime * rotationSpeed;
            float rotZ = 0;

			if (Input.GetKey (KeyCode.Z)) {
				rotZ = -1 * Time.deltaTime * rotationSpeed;
			} else if (Input.GetKey (KeyCode.X)) {
				rotZ = 1 * Time.deltaTime * rotationSpeed;	
			}

            // Rotates in world space: vertical input about X, horizontal about Y inverted, Z and X
            // keys roll, at 100 degrees per second at full input.
            trans.Rotate(rotY, -rotX, rotZ, Space.World);
        }
    }
    
}

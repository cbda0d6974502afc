using UnityEngine;

public class ShineRotate : MonoBehaviour {

    public float xSpeed;
    public float ySpeed;
    public float zSpeed;

	// Update is called once per frame
	void Update () {
        // Speeds are degrees per second; deltaTime makes rotation frame-rate independent.
        transform.Rotate(xSpeed * Time.deltaTime, ySpeed * Time.deltaTime, zSpeed * Time.deltaTime);
	}
}

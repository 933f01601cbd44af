/*
 * Turns the object rotateSpeed degrees about its local back axis every frame.
 */
using UnityEngine;

public class LightRotation : MonoBehaviour {
    public float rotateSpeed;
	void Update () {
        transform.Rotate(Vector3.back,rotateSpeed);
	}
}

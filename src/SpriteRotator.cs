using UnityEngine;

public class SpriteRotator : MonoBehaviour {

    public float speed = 2.5f;
    private Vector3 tempRot;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        tempRot = transform.rotation.eulerAngles;
        // Rotation is in degrees per second about z.
        tempRot.z += speed * Time.deltaTime;
        transform.rotation = Quaternion.Euler(tempRot);
	}
}

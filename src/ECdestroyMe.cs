using UnityEngine;

public class ECdestroyMe : MonoBehaviour 
{
	public float deathtimer = 10f;
	private float timer;
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () {
		// Uses scaled time, so a zero timeScale also halts the countdown.
		timer += Time.deltaTime;
		if (timer >= deathtimer)
		{
			Destroy(this.gameObject);
		}
	}
}

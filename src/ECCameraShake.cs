using UnityEngine;

/// <summary>
/// Shake settings are static, so every instance and every caller share one duration and one
/// amplitude.
/// </summary>
public class ECCameraShake : MonoBehaviour
{
	// How long the object should shake for.
	public static float shakeDuration = 0f;
	
	// Amplitude of the shake. A larger value shakes the camera harder.
	public static float shakeAmount = 0.7f;
	public float decreaseFactor = 1.0f;
	
	// Transform of the camera to shake. Grabs the gameObject's transform
	// if null.
	public Transform camTransform;
	
	Vector3 originalPos;
	void Awake()
	{
		if (camTransform == null)
		{
			camTransform = GetComponent(typeof(Transform)) as Transform;
		}
	}
	
	void OnEnable()
	{
		originalPos = camTransform.localPosition;
	}
	
	void Update()
	{
		if (shakeDuration > 0)
		{
			camTransform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
			
			shakeDuration -= Time.deltaTime * decreaseFactor;
		}
		// The amplitude decays at the same rate as the duration. Once it reaches zero the shake
		// ends and the camera snaps back to originalPos, even if duration remains.
		if (shakeAmount >0)
		{
			shakeAmount-=Time.deltaTime*decreaseFactor;
		}
		else
		{
			shakeAmount = 0f;
			shakeDuration = 0f;
			camTransform.localPosition = originalPos;
		}
	}
}

/*
 * ShakeCamera fires the "CameraShakeTrigger" trigger on the assigned Animator.
 */
using UnityEngine;

public class ECCameraShakeProjectile : MonoBehaviour 
{
	public Animator CamerShakeAnimator;

	private void Start()
	{

	}

	private void Update()
	{
	
	}

	public void ShakeCamera()
	{
		CamerShakeAnimator.SetTrigger("CameraShakeTrigger");
	}




}

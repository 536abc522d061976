/*
 * Shifts this object sideways by a fraction of each frame's camera movement, giving a parallax
 * effect.
 */
using UnityEngine;

public class ParralaxController : MonoBehaviour
{
	[SerializeField]
	private float _parralaxSpeed = 0.1f;

	private float _lastCameraX;

	private Transform _cameraTransform;

	private void Start()
	{
		_cameraTransform = CameraModule.GameCamera.Instance.transform;
		_lastCameraX = _cameraTransform.position.x;
	}

	private void Update()
	{
		float cameraDeltaX = _cameraTransform.position.x - _lastCameraX;
		// With a speed of 0.1, a camera move of 2 units shifts this object 0.2 units the same way.
		base.transform.position += Vector3.right * (cameraDeltaX * _parralaxSpeed);
		_lastCameraX = _cameraTransform.position.x;
	}
}

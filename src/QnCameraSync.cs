/*
 * Each frame copies position and orthographic size from another camera onto this object's camera.
 * Among Camera.allCameras, the last one whose name differs from this camera's name is used.
 */
using UnityEngine;

public class QnCameraSync : MonoBehaviour
{
    //This script will sync the particle camera to the main camera
    private Camera _particleCamera;
    private Camera _referenceCamera;
    private Camera[] _cameras;

    void Start()
    {
        _particleCamera = GetComponent<Camera>();

        if (!_particleCamera)
        {
            Debug.Log("Camera component not found.");
        }
    }

    void Update()
    {
        _cameras = Camera.allCameras;

        foreach (Camera cam in _cameras)
        {
            // Cameras are compared by name, so another camera sharing this name is skipped.
            if (cam.name != _particleCamera.name)
            {
                _referenceCamera = cam;
            }
        }

        if (_referenceCamera)
        {
            _particleCamera.transform.position = _referenceCamera.transform.position;
            _particleCamera.orthographicSize = _referenceCamera.orthographicSize;
        }
    }
}

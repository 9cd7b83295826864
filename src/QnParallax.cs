/*
 * Offsets each listed object from its Awake position by the camera's displacement since Awake,
 * scaled by that object's factor and inverted in direction. Horizontal and vertical movement can
 * each be switched on or off, and z is left unchanged. Objects without a matching factor entry are
 * not moved.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class QnParallax : MonoBehaviour
{
    [Header("Parallax preferences: ")]
	public bool doHorizontal = true;
	[Header("Objects for parallax movement: ")]
	public GameObject[] parallax;
    [Header("Factor for parallax movement: ")]
    public float[] factor;
	public bool doVectical;

    private System.Collections.ArrayList _startParallax;
    private Vector3 _startCamera;
    private Vector3 _startPos;
    private Vector3 _pos;
    private GameObject _obj;

    public void Awake ()
    {
		_startParallax = new System.Collections.ArrayList ();
		
		// Start positions are stored by index, so the parallax array must not be reordered after
		// Awake.
		for(int i=0; i < parallax.Length; ++i)
			_startParallax.Insert(i, parallax[i].transform.position);
		
        _startCamera = transform.position;
    }

    public void FixedUpdate () 
    {
        // The difference is start minus current, so the objects move opposite to the camera.
        float diffX = _startCamera.x - transform.position.x;
		float diffY = _startCamera.y - transform.position.y;
        
		if (_startParallax != null)
        {
            for(int i=0; i < parallax.Length; ++i)
            {
                if(i < factor.Length)
                {
                    _obj = parallax[i];
                    
					if (_obj && _startParallax[i] != null)
                    {   
						_startPos = (Vector3)_startParallax[i];

						// For example, if the camera moves +2 in x and the factor is 0.5, diffX is
						// -2 and the object shifts -1 from its start.
						_pos.x = _startPos.x + (doHorizontal ? diffX * factor[i] : 0);
						_pos.y = _startPos.y + (doVectical ? diffY * factor[i] : 0);
						_pos.z = _startPos.z;
						
                        _obj.transform.position = _pos;
                    }
                }
            }
        }
    }
}

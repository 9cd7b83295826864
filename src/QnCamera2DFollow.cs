/*
 * Follows a target with smoothed 2D camera motion. Start records the camera's z and the offset
 * target position, then unparents the camera. Each LateUpdate adds the x/y offsets to the target
 * and sets a look-ahead point in the direction of motion when a step exceeds the threshold. That
 * point decays back to zero, and the goal is clamped inside bounds taken from scene objects named
 * CameraLeftBound and so on. The camera then SmoothDamps toward the goal on the enabled axes.
 * Serialize and Deserialize handle the tuning values and look-ahead state in one fixed order, so
 * they must change together.
 */
using UnityEngine;

public class QnCamera2DFollow : QnEvent
{
	//Follow Script
	public Transform target;
	public float damping = 1;
	public float lookAheadFactor = 3;
	public float lookAheadReturnSpeed = 0.5f;
	public float lookAheadMoveThreshold = 0.1f;
	public float offsetX = 0f;
	public float offsetY = 0f;
	public bool _Horizontal;
	public bool _Vertical;
	public bool _LookAheadX;
	public bool _LookAheadY;

	private float m_OffsetZ;
	private Vector3 m_LastTargetPosition;
	private Vector3 m_CurrentVelocity;
	private Vector3 m_LookAheadPos;
	bool updateLookAheadTargetY;
	bool updateLookAheadTargetX;
	private float m_CameraZ;
	private Vector3 m_Position;



	// Use this for initialization
	private void Start()
	{
		// m_OffsetZ is the camera's z minus the target's z and is added to the goal's z; the final
		// z is still forced to m_CameraZ.
		m_OffsetZ = (transform.position - target.position).z;
		m_CameraZ = transform.position.z;
		m_LastTargetPosition = target.position + new Vector3(offsetX, offsetY, 0f);
		transform.parent = null;     // de-parenting for improved scrolling options

		m_Position = target.position;

	}

	public override void Serialize(int version, QnBinaryWriter writer)
    {
        // The write order must match Deserialize field for field; target, offsetX and offsetY are
        // not written, so they keep their current values on load.
        writer.WriteFloat(damping);
        writer.WriteFloat(lookAheadFactor);
		writer.WriteFloat(lookAheadReturnSpeed);
		writer.WriteFloat(lookAheadMoveThreshold);
		writer.WriteFloat(m_OffsetZ);
		writer.WriteBool(_Horizontal);
		writer.WriteBool(_Vertical);
		writer.WriteBool(_LookAheadX);
		writer.WriteBool(_LookAheadY);
		writer.WriteVector3(m_LookAheadPos);
		writer.WriteBool(updateLookAheadTargetX);
		writer.WriteBool(updateLookAheadTargetY);
	}

    public override void Deserialize(int version, QnBinaryReader reader)
    {
        damping = reader.ReadFloat();
		lookAheadFactor = reader.ReadFloat();
		lookAheadReturnSpeed = reader.ReadFloat();
		lookAheadMoveThreshold = reader.ReadFloat();
		m_OffsetZ = reader.ReadFloat();
		_Horizontal = reader.ReadBool();
		_Vertical = reader.ReadBool();
		_LookAheadX = reader.ReadBool();
		_LookAheadY = reader.ReadBool();
		m_LookAheadPos = reader.ReadVector3();
		updateLookAheadTargetX = reader.ReadBool();
		updateLookAheadTargetY = reader.ReadBool();
		
	}
    // Update is called once per frame
    private void LateUpdate()
	{
		m_Position = target.position;
		m_Position.x += offsetX;
		m_Position.y += offsetY;

		float moveDirectionY = (m_Position - m_LastTargetPosition).y;
		float moveDirectionX = (m_Position - m_LastTargetPosition).x;

		// moveDirection is this frame's displacement, so the threshold is per frame; look-ahead
		// only changes when the move along that axis exceeds it.
		updateLookAheadTargetY = Mathf.Abs(moveDirectionY) > lookAheadMoveThreshold;
		updateLookAheadTargetX = Mathf.Abs(moveDirectionX) > lookAheadMoveThreshold;

		if (_LookAheadY)
		{
			// The look-ahead jumps to plus or minus lookAheadFactor; a step of -0.2 in y with
			// factor 3 sets it to -3.
			if (updateLookAheadTargetY)
		        m_LookAheadPos.y = lookAheadFactor*Mathf.Sign(moveDirectionY);
		}

		if (_LookAheadX)
		{
			if (updateLookAheadTargetX)
		        m_LookAheadPos.x = lookAheadFactor*Mathf.Sign(moveDirectionX);
		}
		
		// Decays toward zero at lookAheadReturnSpeed units per second; from 3 at speed 0.5 it
		// takes 6 s without further movement.
		m_LookAheadPos = Vector3.MoveTowards(m_LookAheadPos, Vector3.zero, Time.deltaTime*lookAheadReturnSpeed);

		Vector3 aheadTargetPos = m_Position + m_LookAheadPos + Vector3.forward*m_OffsetZ;
		aheadTargetPos = ClampCameraTarget(aheadTargetPos);
		// damping is the SmoothDamp smooth time, and m_CurrentVelocity carries the velocity from
		// frame to frame.
		Vector3 newPos = Vector3.SmoothDamp(transform.position, aheadTargetPos, ref m_CurrentVelocity, damping);

		// A disabled axis keeps the camera's current coordinate, so the camera never moves along
		// it.
		if(!_Horizontal)
		{
			newPos.x = transform.position.x;
		}

		if(!_Vertical)
		{
			newPos.y = transform.position.y;
		}


		// Stores the offset-added position, matching Start, so next frame's delta compares like
		// with like.
		m_LastTargetPosition = m_Position;

		newPos.z = m_CameraZ;

		transform.position = newPos;
	}

	Vector3 ClampCameraTarget(Vector3 target)
	{
		// Each missing bound object leaves that side unlimited through MinValue or MaxValue; the
		// four Find calls run every frame.
		GameObject leftBound = GameObject.Find("CameraLeftBound");
		GameObject rightBound = GameObject.Find("CameraRightBound");
		GameObject topBound = GameObject.Find("CameraTopBound");
		GameObject bottomBound = GameObject.Find("CameraBottomBound");
		
		// The orthographic size is half the view height, and times aspect it is half the width, so
		// limits are inset to keep the view edge inside; a left bound at 0 with size 5 and aspect
		// 2 gives a left limit of 10.
		float camHeight = GetComponent<Camera>().orthographicSize  ;

		float camWidth = GetComponent<Camera>().orthographicSize * GetComponent<Camera>().aspect;
		float left = leftBound ? leftBound.transform.position.x + camWidth : float.MinValue;
		float right = rightBound ? rightBound.transform.position.x - camWidth : float.MaxValue;
		float top = topBound ? topBound.transform.position.y - camHeight : float.MaxValue;
		float bottom = bottomBound ? bottomBound.transform.position.y + camHeight : float.MinValue;
		// When the bounds are narrower than the view, both limits collapse to their midpoint,
		// which centres the camera.
		if (right < left)
		{
			float middle_x = (left + right) * 0.5f;
			left = middle_x;
			right = middle_x;
		}
		if (top < bottom)
		{
			float middle_y = (top + bottom) * 0.5f;
			top = middle_y;
			bottom = middle_y;
		}

		return new Vector3(
		Mathf.Clamp(target.x, left, right),
		Mathf.Clamp(target.y, bottom, top),
		target.z
		);
	}
}

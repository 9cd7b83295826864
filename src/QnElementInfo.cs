/*
 * Saves and restores one QnElement's runtime state as a flat binary record. Serialize writes the
 * record and Deserialize reads it back field by field, with no per-block lengths, so both must
 * keep the same order. The record holds the active flag, then one block per cached component
 * (transform, rect transform, camera, colliders, renderers, animator), then the QnBehaviour
 * components keyed by type name. For an active object it ends with the fade, scale, rotate and
 * move effects that were running. Each block opens with a bool that says whether its data follows.
 */
using UnityEngine;


public class QnElementInfo {

	/// <summary>
	/// The order of writes here is the format: any field added or moved must change at the same
	/// point in Deserialize and in the matching helper, or every later read is shifted.
	/// </summary>
	public void Serialize(int version, QnBinaryWriter writer, QnElement element)
	{
		if(element != null){
			bool elementState = element.gameObject.activeSelf;
			writer.WriteBool(elementState);
		}
		SerializeTransform(element._transform, writer);
		SerializeRectTransform(element._rectTransform, writer);
		SerializeCamera(element._camera, writer);
		SerializeCollider(element._collider, writer);
		SerializeCollider2D(element._collider2D, writer);
		SerializeBoxCollider2D(element._boxCollider2D, writer);
		SerializePollygonCollider2D(element._polygonCollider2D, writer);
		SerializeRenderer(element._renderer, writer);
		SerializeSpriteRenderer(element._spriteRenderer, writer);
		SerializeMeshRenderer(element._meshRenderer, writer);
		SerializeAnimator(element._animator, writer);

		// The behaviour block is true, the count, then each behaviour's type name and its own
		// data; for example two behaviours give true, 2, name A, data A, name B, data B.
		// GetComponents order is the index Deserialize matches them by.
		QnBehaviour[] behav = element.gameObject.GetComponents<QnBehaviour>();
		if(behav != null){
			writer.WriteBool(true);
			if(behav.Length > 0){
				writer.WriteInt(behav.Length);
				for(int i = 0; i < behav.Length; i ++)
				{
					// Pending Invoke calls are cancelled while saving and nothing about them is
					// written, so they stop here and a load does not bring them back.
					behav[i].CancelInvoke();
					// The full type name is the key Deserialize compares with, so renaming a
					// behaviour class or moving it to another namespace stops old records from
					// restoring at that position.
					writer.WriteString(behav[i].GetType().ToString());
					behav[i].Serialize(version, writer);
				}
			}else{
				writer.WriteInt(0);
			}
		}else{
			writer.WriteBool(false);
		}

		//Write if Fade Enumerator is Running
		if(element.gameObject.activeSelf){
			//MUST SAVE THIS TO PREVENT QUEST FROM BREAKING! If it loads after object is disabled it will reenable it causing a ton of issues
			bool fade = element._fadeEnumActive;
			// Each effect writes false when idle, or true followed by its values; fade adds time,
			// alpha and the disable flag, and the blocks below follow the same pattern in the
			// order Deserialize reads them.
			if(fade){
				writer.WriteBool(true);
				writer.WriteFloat(element._fadeEnumTime);
				writer.WriteFloat(element._fadeEnumAlpha);
				writer.WriteBool(element._fadeEnumDisable);
			}else
				writer.WriteBool(false);

            //MUST SAVE THIS TO PREVENT QUEST FROM BREAKING!
            bool scale = element._scaleEnumActive;
			if(scale){
				writer.WriteBool(true);
				writer.WriteFloat(element._scaleEnumTime);
				writer.WriteFloat(element._scaleEnumScale);
			}else
				writer.WriteBool(false);

            //MUST SAVE THIS TO PREVENT QUEST FROM BREAKING!
            bool rotate = element._rotateEnumActive;
			if(rotate){
				writer.WriteBool(true);
				writer.WriteFloat(element._rotateEnumTime);
				writer.WriteQuaternion(element._rotateEnumRotation);
			}else
				writer.WriteBool(false);

            //MUST SAVE THIS TO PREVENT QUEST FROM BREAKING!
            bool move = element._moveEnumActive;
			if(move){
				writer.WriteBool(true);
				writer.WriteFloat(element._moveEnumTime);
				// Move stores the target position plus one flag per axis, which come back as the
				// x, y and z arguments of AnimateMove.
				writer.WriteVector3(element._moveEnumPos);
				writer.WriteBool(element._moveEnumX);
				writer.WriteBool(element._moveEnumY);
				writer.WriteBool(element._moveEnumZ);
			}else
				writer.WriteBool(false);
		}
	}

	public void Deserialize(int version, QnBinaryReader reader, QnElement element)
	{
		// The active flag is applied first, so the activeSelf check further down agrees with the
		// one Serialize used to decide whether effect blocks were written.
		bool elementState = reader.ReadBool();
		if(element != null){
			// Logs the restored state for one named element only; it reads nothing from the
			// stream.
			if(element.name.CompareTo("fade_from_black") == 0){
				Debug.Log("Element state: " + elementState);
			}
			element.gameObject.SetActive(elementState);
		}
		// Each helper consumes its block whether or not the element has that component cached, and
		// applies it only when the reference is set.
		DeserializeTransform(element._transform, reader);
		DeserializeRectTransform(element._rectTransform, reader);
		DeserializeCamera(element._camera, reader);
		DeserializeCollider(element._collider, reader);
		DeserializeCollider2D(element._collider2D, reader);
		DeserializeBoxCollider2D(element._boxCollider2D, reader);
		DeserializePollygonCollider2D(element._polygonCollider2D, reader);
		DeserializeRenderer(element._renderer, reader);
		DeserializeSpriteRenderer(element._spriteRenderer, reader);
		DeserializeMeshRenderer(element._meshRenderer, reader);
		DeserializeAnimator(element._animator, element, reader);

		// Behaviours are matched by index; a behaviour is only restored if the type name at that
		// position equals the current component's type. Its saved data carries no length, so at
		// the first one that has no such component the rest of the element cannot be read in
		// step and is left as it is.
		QnBehaviour[] behav = element.gameObject.GetComponents<QnBehaviour>();
		bool hasBehaviours = reader.ReadBool();
		if(hasBehaviours){
			int length = reader.ReadInt();
			if(length > 0){
				for(int i = 0; i < length; i ++)
				{
					if(i < behav.Length && behav[i] != null){
						behav[i]._serialized = false;
					}
					string type = reader.ReadString();
					// Example: three behaviours were saved but the object now has two; at i = 2
					// the index check fails and the method returns, so the third behaviour's data
					// and all effect blocks stay unread and none of the effects below are
					// restored.
					if(i < behav.Length && !behav[i]._serialized && type == behav[i].GetType().ToString()){
						behav[i]._serialized = true;
						behav[i].Deserialize(version, reader);
					}else
						return;
				}
			}
		}

		//Read if Fade Enumerator was Running
		if(element.gameObject.activeSelf){
			// Running effects are stopped before restarting them from the saved values, so a load
			// does not leave two copies running: the fade here, a scale, rotate or move by the
			// element as it starts the saved one. The restarted fade is kept as the element's own.
			element.StopFade();
			bool fade = reader.ReadBool();
			if(fade){
				float time = reader.ReadFloat();
				float alpha = reader.ReadFloat();
				bool disable = reader.ReadBool();
				// A coroutine cannot start on an inactive GameObject, so an inactive parent is
				// switched on first; this makes the element active in the hierarchy only when the
				// parent's own ancestors are active.
				if(element.gameObject.transform.parent != null){
					if(element.gameObject.transform.parent.gameObject.activeInHierarchy){
						element.Activate();
						element._fadeRoutine = element.StartCoroutine(element.FadeEnumerator(time, alpha, disable));
					}else{
						element.transform.parent.gameObject.SetActive(true);
						element.Activate();
						element._fadeRoutine = element.StartCoroutine(element.FadeEnumerator(time, alpha, disable));
					}
				}else{
					element.Activate();
					element._fadeRoutine = element.StartCoroutine(element.FadeEnumerator(time, alpha, disable));
				}
			}

			// Scale, rotate and move are restarted through the element's Animate methods with the
			// saved duration and target, switching on an inactive parent first as the fade does.
			bool scale = reader.ReadBool();
			if(scale){
				float time = reader.ReadFloat();
				float toScale = reader.ReadFloat();
				if(element.gameObject.transform.parent != null){
					if(element.gameObject.transform.parent.gameObject.activeInHierarchy){
						element.AnimateScale(time, toScale);
					}else{
						element.transform.parent.gameObject.SetActive(true);
						element.AnimateScale(time, toScale);
					}
				}else{
					element.Activate();
					element.AnimateScale(time, toScale);
				}
			}

			bool rotate = reader.ReadBool();
			if(rotate){
				float time = reader.ReadFloat();
				Quaternion toRot = reader.ReadQuaternion();
				if(element.gameObject.transform.parent != null){
					if(element.gameObject.transform.parent.gameObject.activeInHierarchy){
						element.AnimateRotate(time, toRot);
					}else{
						element.transform.parent.gameObject.SetActive(true);
						element.AnimateRotate(time, toRot);
					}
				}else{
					element.Activate();
					element.AnimateRotate(time, toRot);
				}
			}

			bool move = reader.ReadBool();
			if(move){
				float time = reader.ReadFloat();
				Vector3 toPos = reader.ReadVector3();
				bool x = reader.ReadBool();
				bool y = reader.ReadBool();
				bool z = reader.ReadBool();
				if(element.gameObject.transform.parent != null){
					if(element.gameObject.transform.parent.gameObject.activeInHierarchy){
						element.AnimateMove(time, toPos, x, y, z);
					}else{
						element.transform.parent.gameObject.SetActive(true);
						element.AnimateMove(time, toPos, x, y, z);
					}
				}else{
					element.Activate();
					element.AnimateMove(time, toPos, x, y, z);
				}
			}
		}
	}

	/// <summary>
	/// Both world and local position and rotation are written; DeserializeTransform assigns the
	/// world values first and the local ones after, and each pair sets the same pose, so the local
	/// values decide the result relative to the parent the object has at load time.
	/// </summary>
	public void SerializeTransform(Transform trans, QnBinaryWriter writer)
	{
		if(trans != null){
			writer.WriteBool(true);
			writer.WriteVector3(trans.position);
			writer.WriteVector3(trans.localPosition);
			writer.WriteVector3(trans.localScale);
			writer.WriteQuaternion(trans.rotation);
			writer.WriteQuaternion(trans.localRotation);
		}else
			writer.WriteBool(false);
	}

	public void SerializeRectTransform(RectTransform trans, QnBinaryWriter writer)
	{
		if(trans != null){
			writer.WriteBool(true);
			writer.WriteVector3(trans.position);
			writer.WriteVector3(trans.localPosition);
			writer.WriteVector3(trans.localScale);
			writer.WriteQuaternion(trans.rotation);
			writer.WriteQuaternion(trans.localRotation);
		}else
			writer.WriteBool(false);
	}

	/// <summary>
	/// Only the orthographic size is recorded for a camera; the colliders and renderers below
	/// record only their enabled flag, and a sprite renderer only its colour.
	/// </summary>
	public void SerializeCamera(Camera cam, QnBinaryWriter writer)
	{
		if(cam != null){
			writer.WriteBool(true);
			writer.WriteFloat(cam.orthographicSize);
		}else
			writer.WriteBool(false);
	}

	public void SerializeCollider(Collider coll, QnBinaryWriter writer)
	{
		if(coll != null){
			writer.WriteBool(true);
			writer.WriteBool(coll.enabled);
		}else
			writer.WriteBool(false);
	}

	public void SerializeCollider2D(Collider2D coll2d, QnBinaryWriter writer)
	{
		if(coll2d != null){
			writer.WriteBool(true);
			writer.WriteBool(coll2d.enabled);
		}else
			writer.WriteBool(false);
	}

	public void SerializeBoxCollider2D(BoxCollider2D boxcoll2d, QnBinaryWriter writer)
	{
		if(boxcoll2d != null){
			writer.WriteBool(true);
			writer.WriteBool(boxcoll2d.enabled);
		}else
			writer.WriteBool(false);
	}

	public void SerializePollygonCollider2D(PolygonCollider2D polygon, QnBinaryWriter writer)
	{
		if(polygon != null){
			writer.WriteBool(true);
			writer.WriteBool(polygon.enabled);
		}else
			writer.WriteBool(false);
	}

	public void SerializeRenderer(Renderer rend, QnBinaryWriter writer)
	{
		if(rend != null){
			writer.WriteBool(true);
			writer.WriteBool(rend.enabled);
		}else
			writer.WriteBool(false);
	}

	public void SerializeSpriteRenderer(SpriteRenderer spriteRend, QnBinaryWriter writer)
	{
		if(spriteRend != null){
			writer.WriteBool(true);
			writer.WriteColor(spriteRend.color);
		}else
			writer.WriteBool(false);
	}

	public void SerializeMeshRenderer(MeshRenderer meshRend, QnBinaryWriter writer)
	{
		if(meshRend != null){
			writer.WriteBool(true);
			writer.WriteBool(meshRend.enabled);
		}else
			writer.WriteBool(false);
	}

	public void SerializeTextMesh(TextMesh textMesh, QnBinaryWriter writer)
	{
		if(textMesh != null){
			writer.WriteBool(true);
			writer.WriteString(textMesh.text);
		}else
			writer.WriteBool(false);
	}

	public void SerializeAnimator(Animator animator, QnBinaryWriter writer)
	{
		// These defaults are written when the animator has no controller, its object is inactive,
		// or no clip name matches the current state: clip stays null and normalized time 0.
		bool enabled = false;
		float speed = 1.0f;
		string clip = null;
		float normalizedTime = 0.0f;

		if(animator != null){
			writer.WriteBool(true);

			enabled = animator.enabled;
			speed = animator.speed;

			if(animator.runtimeAnimatorController && animator.gameObject.activeSelf){
				// Every clip in the controller is tested against the current state of layer 0, and
				// the last clip whose name equals the state name wins. The integer part of
				// normalized time counts loops, so 2.25 means a quarter into the third pass.
				foreach(AnimationClip animationClip in animator.runtimeAnimatorController.animationClips){
					if(animator.GetCurrentAnimatorStateInfo(0).IsName(animationClip.name)){
						clip = animationClip.name;
						normalizedTime = animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
					}
				}
			}
			
			writer.WriteBool(enabled);
			writer.WriteFloat(speed);
			writer.WriteString(clip);
			writer.WriteFloat(normalizedTime);
		}else
			writer.WriteBool(false);
	}

	//DESERIALIZERS

	public void DeserializeTransform(Transform trans, QnBinaryReader reader)
	{
		// All five values are read whenever the flag is set, even with no transform to receive
		// them, so the next block starts at the right place.
		bool transform = reader.ReadBool();
		if(transform){
			Vector3 pos = reader.ReadVector3();
			Vector3 localPos = reader.ReadVector3();
			Vector3 localScale = reader.ReadVector3();
			Quaternion rot = reader.ReadQuaternion();
			Quaternion localRot = reader.ReadQuaternion();

			if(trans != null){
				trans.position = pos;
				trans.localPosition = localPos;
				trans.localScale = localScale;
				trans.rotation = rot;
				trans.localRotation = localRot;
			}
		}
	}

	public void DeserializeRectTransform(RectTransform trans, QnBinaryReader reader)
	{
		bool transform = reader.ReadBool();
		if(transform){
			Vector3 pos = reader.ReadVector3();
			Vector3 localPos = reader.ReadVector3();
			Vector3 localScale = reader.ReadVector3();
			Quaternion rot = reader.ReadQuaternion();
			Quaternion localRot = reader.ReadQuaternion();

			if(trans != null){
				trans.position = pos;
				trans.localPosition = localPos;
				trans.localScale = localScale;
				trans.rotation = rot;
				trans.localRotation = localRot;
			}
		}
	}

	public void DeserializeCamera(Camera cam, QnBinaryReader reader)
	{
		bool camera = reader.ReadBool();
		// The saved value is read even when no camera exists, so the following reads stay in
		// step; every single-component reader below does the same.
		if(camera){
			float ortho = reader.ReadFloat();
			if(cam != null)
				cam.orthographicSize = ortho;
		}
	}

	public void DeserializeCollider(Collider col, QnBinaryReader reader)
	{
		bool collider = reader.ReadBool();
		if(collider){
			bool enabled = reader.ReadBool();
			if(col != null)
				col.enabled = enabled;
		}
	}

	public void DeserializeCollider2D(Collider2D coll2d, QnBinaryReader reader)
	{
		bool coll = reader.ReadBool();
		if(coll)
		{
			bool enabled = reader.ReadBool();
			if(coll2d != null)
				coll2d.enabled = enabled;
		}
	}

	public void DeserializeBoxCollider2D(BoxCollider2D boxcoll2d, QnBinaryReader reader)
	{
		bool boxColl = reader.ReadBool();
		if(boxColl){
			bool enabled = reader.ReadBool();
			if(boxcoll2d != null)
				boxcoll2d.enabled = enabled;
		}
	}

	public void DeserializePollygonCollider2D(PolygonCollider2D polygon, QnBinaryReader reader)
	{
		bool polyColl = reader.ReadBool();
		if(polyColl){
			bool enabled = reader.ReadBool();
			if(polygon != null)
				polygon.enabled = enabled;
		}
	}

	public void DeserializeRenderer(Renderer rend, QnBinaryReader reader)
	{
		bool renderer = reader.ReadBool();
		if(renderer)
		{
			bool enabled = reader.ReadBool();
			if(rend != null)
				rend.enabled = enabled;
		}
	}

	public void DeserializeSpriteRenderer(SpriteRenderer spriteRend, QnBinaryReader reader)
	{
		bool sprite = reader.ReadBool();
		if(sprite){
			Color color = reader.ReadColor();
			if(spriteRend != null)
				spriteRend.color = color;
		}
	}

	public void DeserializeMeshRenderer(MeshRenderer meshRend, QnBinaryReader reader)
	{
		bool mesh = reader.ReadBool();
		if(mesh){
			bool enabled = reader.ReadBool();
			if(meshRend != null)
				meshRend.enabled = enabled;
		}
	}

	public void DeserializeTextMesh(TextMesh textMesh, QnBinaryReader reader)
	{
		bool text = reader.ReadBool();
		if(text){
			string txt = reader.ReadString();
			if(textMesh != null)
				textMesh.text = txt;
		}
	}

	/// <summary>
	/// Playing needs both an initialized animator and a clip the element can resolve by name; speed
	/// is applied only then, while the enabled flag is applied whenever the animator is
	/// initialized.
	/// </summary>
	public void DeserializeAnimator(Animator animator, QnElement element, QnBinaryReader reader)
	{
		bool anim = reader.ReadBool();
		if(anim){
			bool enabled = reader.ReadBool();
			float speed = reader.ReadFloat();
			string clip = reader.ReadString();
			float normalizedTime = reader.ReadFloat();
			
			// Values are read even when the animator is missing or not initialized, but then
			// nothing is applied.
			if(animator != null && animator.isInitialized){
				animator.enabled = enabled;

				if(clip != null){
					AnimationClip animationClip = element.GetAnimationClip(clip);
					if(animationClip != null){
						animator.speed = speed;
						// Layer -1 lets the Animator play the first state with that name on any
						// layer, starting at the saved normalized time.
						animator.Play(animationClip.name, -1, normalizedTime);
					}
				}
			}
		}
	}
} // class

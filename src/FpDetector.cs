/*
 * Forwards 2D trigger enter, stay and exit events for colliders tagged FingerprintClue to the
 * current scene script by SendMessage, passing the touched GameObject. DontRequireReceiver lets
 * scenes without a handler ignore them, while SceneMgFingerprint handles them.
 */
using UnityEngine;

public class FpDetector : QnBehaviour {
	public const string FP_TAG = "FingerprintClue";

	public void OnTriggerEnter2D(Collider2D collision) {
		if (collision.CompareTag(FP_TAG)) {
			game.CurrentSceneScript.SendMessage("OnFpDetectorCollisionEnter", collision.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnTriggerStay2D(Collider2D collision) {
		if (collision.CompareTag(FP_TAG)) {
			game.CurrentSceneScript.SendMessage("OnFpDetectorCollisionStay", collision.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}

	public void OnTriggerExit2D(Collider2D collision) {
		if (collision.CompareTag(FP_TAG)) {
			game.CurrentSceneScript.SendMessage("OnFpDetectorCollisionExit", collision.gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

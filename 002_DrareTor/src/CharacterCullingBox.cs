/*
 * Keeps a culled object inactive until a player-layer collider enters a trigger box created at
 * runtime, then activates it and makes the box follow it every frame; when the last player leaves,
 * the object is deactivated and the following stops. PlayersInside counts overlapping player
 * colliders so several can enter and leave.
 */
using UnityEngine;
public class CharacterCullingBox : MonoBehaviour {
	public GameObject CulledObject;
	public LayerMask layer = (1 << 8); //Player = 8
	CharacterCulling script;
	public int PlayersInside;
	public void Initialize(GameObject _object, Vector2 BoxColliderSize, LayerMask _layer) {
		CulledObject = _object;
		CulledObject.SetActive(false);
		//ADICIONA COLISOR AO MESMO TEMPO
		BoxCollider2D col = gameObject.AddComponent<BoxCollider2D>();
		script = _object.GetComponent<CharacterCulling>();
		col.size = BoxColliderSize;
		col.isTrigger = true;
		layer = _layer;
    }

	public void OnTriggerEnter2D(Collider2D collision) {
		if (layer.Contains(collision.gameObject.layer)) {
			// Only the first entering player activates the object; later ones just raise the
			// count.
			if (PlayersInside == 0)
			{
				if (CulledObject != null)
				{
					CulledObject.SetActive(true);
					StartCoroutine(UpdatePosition());
					script.Collided = collision.gameObject;
				}
			}
			PlayersInside++;
		}
	}
	public void OnTriggerExit2D(Collider2D collision) {
		if (layer.Contains(collision.gameObject.layer)) {
			if (PlayersInside == 1)
			{
				if (CulledObject != null)
				{
					CulledObject.SetActive(false);
					StopAllCoroutines();
				}
			}
			PlayersInside--;
		}
	}

	System.Collections.IEnumerator UpdatePosition() {
		while (CulledObject != null && CulledObject.activeInHierarchy) {
			transform.position = CulledObject.transform.position;
			yield return new WaitForEndOfFrame();
		}
	}
}

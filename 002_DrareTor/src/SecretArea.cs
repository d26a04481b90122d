/*
 * Fades its tilemap to half transparency while an object tagged Player is inside the trigger, and
 * restores the colour read at Start when it leaves.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class SecretArea : MonoBehaviour {
  Tilemap tile;
  Color tileColor;
  private void Start() {
    tile = GetComponent<Tilemap>();
    tileColor = tile.color;
  }
  private void OnTriggerEnter2D(Collider2D collision) {
    if (collision.CompareTag("Player")) {
      Debug.Log("Entrou");
      tile.color = new Color(tileColor.r, tileColor.g, tileColor.b, 0.5f);
    }
  }
  private void OnTriggerExit2D(Collider2D collision) {
    if (collision.CompareTag("Player")) {
      Debug.Log("Saiu");
      tile.color = tileColor;
    }
  }
}

using UnityEngine;

public class TouchController : MonoBehaviour {
  public bool jumpPressed;
  public bool jumpReleased;

  public float move;

  public void Move(float value) {
    move = value;
  }

  public void PressJump() {
    // Press and release clear each other; Player clears each after using it.
    jumpPressed = true;
    jumpReleased = false;
  }

  public void ReleaseJump() {
    jumpReleased = true;
    jumpPressed = false;
  }
}

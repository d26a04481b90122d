using UnityEngine;
using UnityEngine.UI;

public class Timer : MonoBehaviour {
  public Text timer;
  float countTime;

  void Start() {
    
  }

  // Update is called once per frame
  void Update() {
    countTime += Time.deltaTime;
    // The cast truncates: 3.9 seconds shows "3".
    int insertTime = (int)countTime;
    timer.text = "" + insertTime;
  }
}

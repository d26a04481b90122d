using UnityEngine;
using Cinemachine;

/// <summary>
/// Points this virtual camera at the player's "CameraTarget" child.
/// </summary>
public class CinemachineAutoReferenceToFollow : MonoBehaviour {
    public CinemachineVirtualCamera virtualCamera;
    public string playerName = "Dog";
    // Use this for initialization
    void Awake () {
        // The object found here is not what the camera follows; the target comes from
        // GameManager's player.
        GameObject player = GameObject.Find(playerName);
        GetComponent<CinemachineVirtualCamera>().Follow = DrareTor.GameManager.instance.Player.transform.Find("CameraTarget");
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}

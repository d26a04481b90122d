/*
 * Settings panel whose ResetData slides it out and, through a helper also given the confirmation
 * panel's Closing state and SlideIn, asks for confirmation; on yes it deletes all PlayerPrefs,
 * resets the gem and gold counters and loads scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class ConfigPanel : CallablePanel {
	public static CallablePanel instance;
	void Start()
	{
		instance = this;
	}
	public void ResetData() {
		SlideOut();
		ConfirmationPanel.instance.GoDarker = false;
		MonobehaviourMethods.CallWaitClausuleAndCallBack (this, () => {
			ConfirmationPanel.Ask ("Delete Data!", "Are you sure you want to delete ALL your data? ", delegate {
				PlayerPrefs.DeleteAll ();
                GemCounter.Instance.Reset();
                GoldCounter.instance.Reset();
				SceneManager.LoadScene (0);
				print ("Todos os dados deletados");
			}, ConfirmationPanel.instance.Close);
		}, delegate {
			return ConfirmationPanel.instance.Closing;
		}, SlideIn);
	}
}

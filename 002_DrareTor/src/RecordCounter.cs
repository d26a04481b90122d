/*
 * Keeps each scene's best completion time in PlayerPrefs and shows it. A stored 0 means there is
 * no record yet, so the label stays empty.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DrareTor;

public class RecordCounter : MonoBehaviour {
    public static RecordCounter instance;
    public Text text;

    public float LastRecord;
    string hash = "65s3";
    void Start () {
        instance = this;
        LastRecord = PlayerPrefs.GetFloat(SceneManager.GetActiveScene().name + "." + hash + ".Record");
        if(LastRecord == 0)
        {
            text.text = string.Empty;
        }
        else
            text.text = "Best: " + TimeUtility.FormatSeconds2(LastRecord);
	}

    public void CheckToUpdateRecord()
    {
        // A run replaces the record when none exists or it is faster. Starting at 10 s and
        // finishing at 55 s gives 45 s, which beats a record of 50.
        if (LastRecord == 0 || (Time.time - GameManager.instance.LevelStartTime < LastRecord))
        {
            PlayerPrefs.SetFloat(SceneManager.GetActiveScene().name + "." + hash + ".Record", Time.time - GameManager.instance.LevelStartTime);
            LastRecord = Time.time - GameManager.instance.LevelStartTime;
            text.text = "Best: " + TimeUtility.FormatSeconds2(LastRecord);
        }
    }
}

/*
 * UI counter for gold whose totals are static, so they outlive the component. Value is the live
 * total and startValue is the banked amount. SalvarValueNoRegistro writes Value to PlayerPrefs
 * "Gold" and banks it. The Safe variants change both totals, while plain Add and Subtract change
 * only Value. DiscardGains rolls Value back to startValue. Quitting saves startValue rather than
 * Value. Update eases the shown number toward Value.
 */
using DrareTor;
using UnityEngine;
using UnityEngine.UI;

public class GoldCounter : MonoBehaviour
{
	public bool infiniteCoins = false;
	static GoldCounter Instance;
	public static GoldCounter instance
	{
		get
		{
			if (Instance == null)
			{
				// Access before a counter starts finds the scene's counter, or creates one with its own Text.
				Instance = FindObjectOfType<GoldCounter>() ?? new GameObject().AddComponent<Text>().gameObject.AddComponent<GoldCounter>();
			}
			return Instance;
		}
		set
		{
			Instance = value;
		}
	}

	#region PublicFields
	Text counterText;
	static float DisplayValue = -1f;
	/// <summary>
	/// -1 is the unloaded sentinel. CarregarValuePeloRegistro reads PlayerPrefs only while Value is
	/// still -1, so a total kept across scenes is not reloaded.
	/// </summary>
	static public float Value = -1f;
	[ReadOnlyInPlayMode]
	static public float startValue = 0;
	void Update()
	{
		if (DisplayValue != Value)
		{
			DisplayValue = Mathf.Lerp(DisplayValue, Value, 5 * Time.deltaTime);
			if (Mathf.Abs(Value - DisplayValue) < 0.5) DisplayValue = Value;
			counterText.text = Mathf.FloorToInt(DisplayValue).ToString("0.");
		}

	}

	public void Reset()
    {
        DisplayValue = -1;
        // Value becomes 0 rather than -1, so the next Start keeps 0 instead of reading
        // PlayerPrefs.
        Value = 0;
		startValue = 0;
	}
	private void Start()
	{
		CarregarValuePeloRegistro();
		// infiniteCoins replaces the loaded amount with 99999, and that amount also becomes the
		// banked startValue.
		if (infiniteCoins) Value = 99999;
		startValue = Value;
		Instance = this;
		counterText = GetComponent<Text>();
		counterText.text = Value.ToString("0.");
		DisplayValue = Value;
		// Also copied into GameManager, which creates the manager if none exists yet.
		GameManager.instance.GoldAtStart = Value;
	}
	public void CarregarValuePeloRegistro()
	{
		if (Value == -1)//significa que quer ler o valor armazenado
		{
			if (PlayerPrefs.HasKey("Gold"))
			{
				Value = PlayerPrefs.GetInt("Gold");
				print("CarregarGoldValuePeloRegistro: " + Value);
			}
			else
			{
				Value = 0;
			}
		}
		else
		{
		}
	}

	public void SalvarValueNoRegistro()
	{
		print("SalvarGOldValueNoRegistro: " + Value);
		PlayerPrefs.SetInt("Gold", (int)Value);
		startValue = Value;
	}

	public void Add(float value) { Value += value; }

	public void AddSafe(float value) {
        Value += value;
		startValue += value;
	}

	public bool Subtract(float value)
	{
		Value -= value;

		return true;
	}

	public bool SubtractSafe(float value)
	{
		Value -= value;
		startValue -= value;

		return true;
	}

    public static void DiscardGains()
    {
		DisplayValue = startValue;
		// Both the shown value and the live total jump back at once, so no easing plays.
		Value = startValue;
    }

    private void OnApplicationQuit()
    {
		PlayerPrefs.SetInt("Gold", (int)startValue);
		
	}

    #endregion
}

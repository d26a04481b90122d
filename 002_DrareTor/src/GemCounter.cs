/*
 * UI counter for gems, stored in PlayerPrefs under "Gem". On Start it registers as Instance, loads
 * the stored total while _Value holds the -1 sentinel, and shows it. Add moves the shown value and
 * the target together, while Subtract only moves NewValue so that Update eases _Value toward it.
 * SalvarValueNoRegistro saves the target. Reset restores the sentinel so the next
 * RestaurarOuSalvarValue loads instead of saving.
 */
using UnityEngine;
using UnityEngine.UI;

public class GemCounter : MonoBehaviour
{
    public static GemCounter Instance;

    Text counterText;
    float NewValue;
    [System.NonSerialized]
    public float _Value = -1;
    
    // Start is called before the first frame update
    void Start()
    {
        
        // Registered in Start, so reading Instance before this counter starts finds nothing.
        Instance = this;
        RestaurarOuSalvarValue();
        counterText = GetComponent<Text>();
        NewValue = _Value;

        counterText.text = _Value.ToString();
    }
        
    public void RestaurarOuSalvarValue()
    {
        if (_Value == -1)//significa que quer ler o valor armazenado
        {
            if (PlayerPrefs.HasKey("Gem"))
            {
                _Value = PlayerPrefs.GetInt("Gem");
            }
            else
            {
                _Value = 0;
            }
        }
        else//signidica que quer salvar o valor
        {
           
            print("GEMAS SALVAS: " + (int)_Value);
            PlayerPrefs.SetInt("Gem", (int)_Value);
        }
    }
    public void SalvarValueNoRegistro()
    {
        print("GEMAS SALVAS: " + (int)NewValue);
        PlayerPrefs.SetInt("Gem", (int)NewValue);
    }
    // Update is called once per frame
    void Update()
    {
        if (_Value != NewValue) {
            // Each frame closes about 5·deltaTime of the gap. At 60 fps, easing from 10 toward 20
            // first gives about 10.83. Once the gap is under 0.5, the value snaps to the target.
            _Value = Mathf.Lerp(_Value, NewValue, 5 * Time.deltaTime);
            if (Mathf.Abs(NewValue - _Value) < 0.5) _Value = NewValue; 
            counterText.text = Mathf.FloorToInt(_Value).ToString();
        }
    }

    public void Add(float value)
    {
        print("ADD gems");
        NewValue = NewValue + value;
        // _Value is set equal to the target, so gains appear at once without easing.
        _Value = NewValue;
        counterText.text = Mathf.FloorToInt(NewValue).ToString();
    }

    public bool Subtract(float value)
    {
        NewValue = NewValue - value;

        return true;
    }
    public void Reset()
    {
        _Value = -1;
    }
}

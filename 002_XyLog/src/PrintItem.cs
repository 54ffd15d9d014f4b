using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One key and value line of the print panel.
/// </summary>
public class PrintItem : MonoBehaviour
{
    public Text TextKey = null;
    public Text TextValue = null;

    public void Print(string _Key, string _Value)
    {
        TextKey.text = _Key;
        Set(_Value);
    }

    public void Set(string _Value)
    {
        TextValue.text = _Value;
    }
}

/*
 * At Start, when the system language is Russian, replaces the text of the Text component on the
 * same object with the serialized string. It also applies the serialized font and style, bold by
 * default.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Меняет текст в UI в зависимости от языка
/// </summary>
public class SimpleTextLocalisation : MonoBehaviour
{
    [SerializeField] 
    [TextArea]
    private string _localeText;

    [SerializeField]
    private Font m_Font;
    [SerializeField]
    private FontStyle m_Style = FontStyle.Bold;

    void Start()
    {
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            var gameObjectText = gameObject.GetComponent<Text>();
            gameObjectText.font = m_Font;
            gameObjectText.fontStyle = m_Style;

            gameObjectText.text = _localeText;
        }
    }
}

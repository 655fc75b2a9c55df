/*
 * When the system language is Russian, sets the sibling Image's override sprite at Start;
 * otherwise the image is left as it is.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Меняет картинку в зависимости от языка
/// </summary>
public class SimpleImageLocalization : MonoBehaviour
{
    [SerializeField]
    private Sprite _overrideSprite;

    private void Start()
    {
        if (Application.systemLanguage == SystemLanguage.Russian)
        {
            Image image = gameObject.GetComponent<Image>();
            image.overrideSprite = _overrideSprite;
        }
    }
}

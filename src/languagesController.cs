/*
 * Applies a saved or chosen locale index and marks the matching flag image active. Start reads the
 * index from PlayerPrefs (default 0). ChangeLocate swaps the sprites at once and then starts
 * SetLocale, which waits for localization to initialize before selecting the locale and saving the
 * index.
 */
using UnityEngine.Localization.Settings;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class languagesController : MonoBehaviour
{
    bool isActive;

    [SerializeField] Sprite ActiveSpanishSprite;
    [SerializeField] Sprite InactiveSpanishSprite;
    [SerializeField] Image SpanishImage;

    [SerializeField] Sprite ActiveEnglishSprite;
    [SerializeField] Sprite InactiveEnglishSprite;
    [SerializeField] Image EnglishImage;
    
    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
        ChangeLocate(PlayerPrefs.GetInt("LocalKeyword",0));
    }

    public void ChangeLocate(int LocaleID)
    {
        if(LocaleID==0)
        {
            SpanishImage.sprite=ActiveSpanishSprite;
            EnglishImage.sprite=InactiveEnglishSprite;
        }
        else
        {  
            EnglishImage.sprite=ActiveEnglishSprite;
            SpanishImage.sprite=InactiveSpanishSprite;
        }

        // Stops a still-pending SetLocale, so an earlier choice cannot overwrite this one once
        // initialization finishes.
        if(isActive)
            StopAllCoroutines();
        StartCoroutine(SetLocale(LocaleID));
    }

    IEnumerator SetLocale(int LocaleID)
    {
        isActive = true;

        yield return LocalizationSettings.InitializationOperation;

        // The index is used directly in AvailableLocales, so it must lie within that list's range.
        LocalizationSettings.SelectedLocale=LocalizationSettings.AvailableLocales.Locales[LocaleID];

        PlayerPrefs.SetInt("LocalKeyword",LocaleID);

        isActive=false;
    }
}

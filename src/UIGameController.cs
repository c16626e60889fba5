using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// HUD del gameplay (singleton): llaves, aviso de interacción, carpeta de notas,
/// cooldown del sonar y bengalas.
/// </summary>
public class UIGameController : MonoBehaviour
{
    public static UIGameController Instance { get; private set; }

    [Header("Llaves")]
    public TextMeshProUGUI keysText;

    [Header("Interacción")]
    public GameObject interactMessage;

    [Header("Notas")]
    public GameObject folderPanel;
    public TextMeshProUGUI folderText;
    public GameObject bloodyFolderPanel;
    public TextMeshProUGUI bloodyFolderText;

    [Header("Sonar")]
    public Image sonarCooldownImage;

    [Header("Bengalas")]
    public GameObject beaconUI;
    public TextMeshProUGUI beaconAmountText;

    private int _keys;
    private Coroutine _cooldownRoutine;

    private void Awake()
    {
        Instance = this;
    }

    public void KeytoInventory()
    {
        // Sin GameSession (escena abierta directamente) se cuenta aquí
        _keys = (GameSession.Instance != null ? GameSession.Instance.Keys : _keys) + 1;
        if (GameSession.Instance != null) GameSession.Instance.SetKeys(_keys);
        keysText.text = _keys.ToString();
    }

    public void textToFolder(narrativeTextSO note, bool bloody)
    {
        folderPanel.SetActive(!bloody);
        bloodyFolderPanel.SetActive(bloody);
        (bloody ? bloodyFolderText : folderText).text = note.lineasLocalizadas.GetLocalizedString();
    }

    public void ShowInteractMessage(bool show)
    {
        interactMessage.SetActive(show);
    }

    public void inCooldown(float seconds)
    {
        if (_cooldownRoutine != null) StopCoroutine(_cooldownRoutine);
        _cooldownRoutine = StartCoroutine(CooldownRoutine(seconds));
    }

    IEnumerator CooldownRoutine(float seconds)
    {
        // La imagen se llena de 0 a 1 durante el cooldown
        float timer = 0f;
        while (timer < seconds)
        {
            sonarCooldownImage.fillAmount = timer / seconds;
            timer += Time.deltaTime;
            yield return null;
        }
        sonarCooldownImage.fillAmount = 1f;
    }

    public void ActivateBeaconUI(bool active)
    {
        beaconUI.SetActive(active);
    }

    public void beaconAmountChanger(int amount)
    {
        beaconAmountText.text = amount.ToString();
    }
}

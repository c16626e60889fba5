using UnityEngine;
using UnityEngine.Localization;


// Como Create -> Assets -> Create -> Dialog
[CreateAssetMenu(fileName = "Dialog", menuName = "Dialog/localized dialogue")]
public class narrativeTextSO : ScriptableObject
{
    public LocalizedString lineasLocalizadas;
}

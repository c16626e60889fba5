/*
 * Shows or hides the assigned selectedImage object when OnSelect or DeSelect is called.
 */
using UnityEngine;

public class selectCositoScript : MonoBehaviour
{
    [SerializeField] private GameObject selectedImage;
    public void OnSelect()
    {
        selectedImage.SetActive(true);
    }
    public void DeSelect()
    {
        selectedImage.SetActive(false);
    }
}

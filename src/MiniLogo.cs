/*
 * Shows the Japanese logo when the system language is Japanese and the English logo otherwise,
 * activating exactly one of the two at start.
 */
using UnityEngine;

/**************************************/
public class MiniLogo : MonoBehaviour
{
    [SerializeField] private GameObject miniLogoJp;
    [SerializeField] private GameObject miniLogoEn;

    /**************************************/
    void Start()
    {
        if(Application.systemLanguage == SystemLanguage.Japanese) {
            miniLogoJp.SetActive(true);
            miniLogoEn.SetActive(false);
        }
        else {
            miniLogoJp.SetActive(false);
            miniLogoEn.SetActive(true);
        }
    }
}

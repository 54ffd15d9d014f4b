/*
 * Spins the loading icon every frame about the Z axis and holds the text beside it, which starts
 * empty on Awake.
 */
using UnityEngine;
using UnityEngine.UI;
public class LoadingLogic : MonoBehaviour
{
    public GameObject LoadingIcon;
    public Text LoadingDesc; //文字描述

    /// <summary>
    /// Degrees per second; at 300, one full turn takes 1.2 s.
    /// </summary>
    public float rotateSpeed = 300f;        //rotation speed

    private void Awake()
    {
        LoadingDesc.text = "";
    }

    public void SetLoadingDesc(string desc)
    {
        LoadingDesc.text = desc;
    }
    void Update()
    {
        LoadingIcon.transform.Rotate(-Vector3.forward * rotateSpeed * Time.deltaTime);
    }
}

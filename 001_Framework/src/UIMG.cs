/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Framework;



public class UIMG : MonoBehaviour
{

}

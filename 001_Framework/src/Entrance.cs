/*
 * Asks Single with ScriptMGCreator to create MG as soon as this object awakes.
 */
using UnityEngine;
using Framework;

public class Entrance : MonoBehaviour
{
    void Awake()
    {
         Single<MG, ScriptMGCreator<MG>>.Create();
    }

    // Use this for initialization
    void Start ()
    {
        
	}
}

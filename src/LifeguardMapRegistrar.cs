/*
 * Calls the character's RegisterLifeguard on every physics step.
 */
using UnityEngine;

public class LifeguardMapRegistrar : MonoBehaviour
{

    public Character character;

    void FixedUpdate()
    {
        character.RegisterLifeguard();
    }
}

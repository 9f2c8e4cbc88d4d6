/*
 * Provides back and confirm click handlers, each with an empty body.
 */
using UnityEngine;

class SquadEquipScreen : MonoBehaviour
{
    void OnBackClicked()
    {
    }

    void OnConfirmClicked()
    {
    }
}

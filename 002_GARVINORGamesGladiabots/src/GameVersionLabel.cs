/*
 * Writes a fixed version string into the Text component on the same object at Start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Games.Gladiabots
{
    public class GameVersionLabel : MonoBehaviour
    {
        void Start()
        {
            var text = GetComponent<Text>();

            text.text = "Alpha 2";
        }
    }
}

/*
 * Sets an Animator integer parameter to a new random value and fires a trigger, either when
 * RollDice is called or once when throwDice is ticked; the new value always differs from the last
 * one.
 */
namespace GARVINOR.Plugins.Animation
{
    using UnityEngine;

    public class AnimParamRandomizer : MonoBehaviour
    {
        [SerializeField] private string paramName;
        [SerializeField] private string triggerName;
        [SerializeField] private int valueCount;
        [SerializeField] private bool throwDice;

        private Animator anim;
        private int previousIndex;

        private void Awake()
        {
            anim = GetComponent<Animator>();
        }

        private void Update()
        {
            if (throwDice)
            {
                RollDice();
                // Cleared right after rolling, so ticking the box gives exactly one roll.
                throwDice = false;
            }
        }

        public void RollDice()
        {
            // Adding an offset from 1 to valueCount - 1 and wrapping skips the previous value:
            // with valueCount 4 and previousIndex 2, Random.Range returns 1..3, giving 3, 0 or 1.
            int newValue = (previousIndex + Random.Range(1, valueCount)) % valueCount;
            previousIndex = newValue;
            anim.SetInteger(paramName, newValue);
            anim.SetTrigger(triggerName);
        }
    }
}

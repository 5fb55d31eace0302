using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
    using UnityEngine;
    /// <summary>
    /// a component for <see cref="Text"/> which will display the current frame rate of the game
    /// </summary>
    public class FPSCounter : AdvancedUIMonoBehaviour
    {
        public static FPSCounter Instance { get; private set; }

        private Text label;
        [SerializeField] private float fpsUpdateInterval = 0.5f;
        [SerializeField] private string format = "f2";
        
        /// <summary>
        /// the ratio of target fps. The color of the label will change if it goes below the target 
        /// </summary>
        [SerializeField] private float koFPSRatio = 0.9f;
        [SerializeField] private Color okColor = Color.green;
        [SerializeField] private Color koColor = Color.red;

        private float accumulatedTime = 0;
        private float accumulatedFrames = 0;
        
        private float previousRealtimeSinceStartup = 0;

        public FPSCounter()
        {
            Instance = this;
        }

        protected override void Awake()
        {
            base.Awake();
            label = GetComponent<Text>();
        }

        void Update()
        {
            float currentRealtimeSinceStartup = Time.realtimeSinceStartup;
            float deltaTime = currentRealtimeSinceStartup - previousRealtimeSinceStartup;
            accumulatedTime += deltaTime;
            accumulatedFrames++;

            if (accumulatedTime >= fpsUpdateInterval)
            {
                float target = Application.targetFrameRate * (koFPSRatio);
                float value = accumulatedFrames / accumulatedTime;
                Color fpsColor = value > target ? okColor : koColor;

                label.text = value.ToString(format);
                label.color = fpsColor;
                accumulatedTime = 0;
                accumulatedFrames = 0;
            }
            
            previousRealtimeSinceStartup = currentRealtimeSinceStartup;
        }
    }
}

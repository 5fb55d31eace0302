/*
 * Mirrors every Unity log message into a sibling Text as rich-text lines, colored by log type, and
 * keeps at most maxLogCount entries. The handler is added in Awake and removed in OnDestroy, so a
 * destroyed console stops receiving logs.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace GARVINOR.Plugins.UI
{
    using UnityEngine;
    /// <summary>
    /// a component for <see cref="Text"/> which will display logs received via <see cref="Debug"/>
    /// </summary>
    public class ConsoleUI : AdvancedUIMonoBehaviour
    {
        private Text label;
        private StringBuilder consoleTextBuilder = new StringBuilder(string.Empty);

        [SerializeField] private int maxLogCount = 20;

        private int logCount = 0;
        
        protected override void Awake()
        {
            base.Awake();
            label = GetComponent<Text>();

            Application.logMessageReceived += HandleLog;
        }

        private void OnDestroy()
        {
            Application.logMessageReceived -= HandleLog;
        }
    
        void HandleLog(string condition,string stackTrace,LogType type)
        {
            string prefix = "white";
            bool printStackTrace = false;
            switch (type)
            {
                case LogType.Error:
                case LogType.Exception:
                    prefix = "red";
                    printStackTrace = true;
                    break;
                case LogType.Warning:
                    prefix = "#ffa500ff";
                    break;
            }

            if (printStackTrace)
            {
                if (!string.IsNullOrEmpty(stackTrace))
                {
                    // Errors and exceptions carry their stack trace on the lines below the
                    // message, with its final character dropped, inside the same color tag.
                    stackTrace = stackTrace.Substring(0,stackTrace.Length-1);
                }
                consoleTextBuilder.AppendFormat("<color={0}>{1}\n{2}</color>\n",prefix,condition,stackTrace);
            }
            else
            {
                consoleTextBuilder.AppendFormat("<color={0}>{1}</color>\n", prefix, condition);
            }

            logCount++;

            // Trimming and redrawing happen only while the console is shown. While it is hidden,
            // entries pile up in the builder and logCount grows past maxLogCount; the next log
            // received while shown trims them all in one pass.
            if (RectTfm.IsShown())
            {
                string fullStr = consoleTextBuilder.ToString();

                if (logCount > maxLogCount)
                {
                    //Trim the exceeding debug logs
                    while (logCount > maxLogCount)
                    {
                        // Each pass cuts everything before the next "<color" found from index 1,
                        // which removes the oldest entry. For example, with maxLogCount 20 and
                        // logCount 23, three leading entries go.
                        fullStr = fullStr.Substring(fullStr.IndexOf("<color",1));
                        logCount--;
                    }

                    // The builder is refilled with the trimmed text so that later appends and
                    // trims start from the kept entries.
                    consoleTextBuilder.Remove(0,consoleTextBuilder.Length);
                    consoleTextBuilder.Append(fullStr);
                }
                label.text = fullStr;
            }
        }
    }
}

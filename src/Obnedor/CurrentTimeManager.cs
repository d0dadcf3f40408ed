/*
 * Keeps a running clock and a label whose visibility can be toggled. The clock starts from a
 * fourteen-digit timestamp string and then advances every frame. Assigning CurrentTime parses the
 * value and starts the clock. Until then, Update leaves Current at its default. Start matches the
 * camera's enabled state to the label's initial visibility.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;


namespace Obnedor
{
    public class CurrentTimeManager : MonoBehaviour
    {
        public DateTime Current { get; private set; }

        public string CurrentTime {
            set {
                // Any non-empty string containing fourteen consecutive digits passes. If the whole
                // value then fails the exact format, ParseExact returns DateUtil.Now instead.
                if (IsValidate(value)) {
                    Current = DateUtil.ParseExact(value, "yyyyMMddHHmmss", DateTimeFormatInfo.InvariantInfo);
                    isStart = true;
                }
            }
        }

        private bool isStart;

        [SerializeField]
        private UILabel timeLabel;

        [SerializeField]
        private Camera uicam;

        private void Start()
        {
            if (uicam) {
                uicam.enabled = timeLabel.gameObject.activeSelf;
            }
        }

        private void Update()
        {
            if (!isStart) {
                return;
            }
            // Adds each frame's elapsed seconds, so Current keeps moving between assignments.
            Current = Current.AddSeconds(Time.deltaTime);
        }

        public void SetVisible(bool isVisible)
        {
            timeLabel.gameObject.SetActive(isVisible);
        }

        private bool IsValidate(string target)
        {
            if (string.IsNullOrEmpty(target)) {
                return false;
            }
            return Regex.IsMatch(target, @"\d{14}");
        }
    }
}

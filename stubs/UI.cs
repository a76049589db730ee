// Stands in for the Unity engine's UI, scene loading and TextMeshPro: only what src/ calls.
using System;
using UnityEngine;

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        float current;
        public readonly SliderEvent onValueChanged = new SliderEvent();

        public float value
        {
            get => current;
            set
            {
                // Unlike Unity's Slider, which clamps to minValue..maxValue (0..1 by default),
                // this stub keeps any value.
                if (value != current)
                {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }

        public class SliderEvent
        {
            Action<float> listeners;

            public void AddListener(Action<float> call) => listeners += call;
            internal void Invoke(float value) => listeners?.Invoke(value);
        }
    }

    public class Image : Component
    {
        public bool enabled = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text;
    }
}

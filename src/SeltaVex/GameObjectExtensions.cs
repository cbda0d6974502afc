namespace SeltaVex
{
    using System;
    using System.Collections;
    using Holoville.HOTween;
    using PriveLio;
    using UnityEngine;

    public static class GameObjectExtensions
    {
        /// <summary>
        /// Fades the object's material from clear to alpha over time seconds.
        /// </summary>
        public static void FadeIn(this GameObject go, float time, float alpha)
        {
            Material material = go.GetComponent<Renderer>().material;
            Color color = material.color;
            color.a = 0f;
            material.color = color;
            color.a = alpha;
            HOTween.To(material, time, "color", color);
        }

        /// <summary>
        /// Fades the object's material to clear over time seconds, then destroys the object when
        /// destroy is set, and calls onComplete.
        /// </summary>
        public static void FadeOut(this GameObject go, float time, bool destroy, Action onComplete)
        {
            Material material = go.GetComponent<Renderer>().material;
            Color color = material.color;
            color.a = 0f;
            HOTween.To(material, time, new TweenParms().Prop("color", color).OnComplete(() =>
            {
                if (destroy)
                {
                    UnityEngine.Object.Destroy(go);
                }
                if (onComplete != null)
                {
                    onComplete();
                }
            }));
        }

        /// <summary>
        /// Turns the object round (a busy spinner) one step of 360/steps degrees, stepsPerSecond
        /// times a second, while it exists.
        /// </summary>
        public static void Round(this GameObject go, int steps, float stepsPerSecond)
        {
            TaskManager.StartCoroutine(CoRound(go, steps, stepsPerSecond));
        }

        private static IEnumerator CoRound(GameObject go, int steps, float stepsPerSecond)
        {
            while (go != null)
            {
                if (go.activeSelf)
                {
                    go.transform.Rotate(0f, 0f, -360f / steps);
                }
                yield return new WaitForSeconds(1f / stepsPerSecond);
            }
        }
    }
}

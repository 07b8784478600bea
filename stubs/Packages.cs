// Stand-ins for the asset-store packages the scripts use; none of them is the maker's code.
// - DG.Tweening (DOTween): the tweens the scripts start move their target over scaled time, then call OnComplete.
// - DarkTonic.MasterAudio (Master Audio): plays nothing; logs each sound group it would play.
// - Com.LuisPedroFonseca.ProCamera2D (ProCamera2D): the shake is a camera effect that draws nothing; it counts the calls.
// - TMPro (TextMesh Pro): a text that holds its string. MilkShake: only its namespace, which an empty type keeps.
// - UnityEngine.UI (Image, Button) and UnityEngine.U2D.Animation (SpriteSkin, from 2D Animation): what the scripts set.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { OutQuad, OutBack, InCubic }

    public class Tweener
    {
        internal UnityEngine.Object target;
        internal Action<float> apply;
        internal float duration, elapsed;
        internal Ease ease;
        internal TweenCallback onComplete;
        internal bool killed;

        public Tweener SetEase(Ease ease)
        {
            this.ease = ease;
            return this;
        }

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public void Kill() { killed = true; }
    }

    public class Sequence { }

    public static class ShortcutExtensions
    {
        static readonly List<Tweener> running = new List<Tweener>();

        public static Tweener DOMoveX(this Transform target, float endValue, float duration)
        {
            float from = target.position.x;
            return Run(target, duration, k => target.position = new Vector3(from + (endValue - from) * k, target.position.y, target.position.z));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            float from = target.position.y;
            return Run(target, duration, k => target.position = new Vector3(target.position.x, from + (endValue - from) * k, target.position.z));
        }

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration)
        {
            Vector2 from = target.anchoredPosition;
            return Run(target, duration, k => target.anchoredPosition = from + (endValue - from) * k);
        }

        static Tweener Run(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var tween = new Tweener { target = target, duration = duration, apply = apply };
            running.Add(tween);
            return tween;
        }

        static float Eased(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.OutBack:
                    return 1 + 2.70158f * (t - 1) * (t - 1) * (t - 1) + 1.70158f * (t - 1) * (t - 1);
                case Ease.InCubic:
                    return t * t * t;
                default:
                    return 1 - (1 - t) * (1 - t);
            }
        }

        internal static void Step()
        {
            foreach (var tween in running.ToList())
            {
                if (tween.killed || !tween.target)
                {
                    running.Remove(tween);
                    continue;
                }
                tween.elapsed += Time.deltaTime;
                tween.apply(Eased(tween.ease, Math.Min(tween.elapsed / tween.duration, 1)));
                if (tween.elapsed >= tween.duration)
                {
                    running.Remove(tween);
                    try
                    {
                        tween.onComplete?.Invoke();
                    }
                    catch (Exception e)
                    {
                        EngineHost.Fault(e);
                    }
                }
            }
        }

        internal static void Reset() => running.Clear();
    }
}

namespace DarkTonic.MasterAudio
{
    public class SoundGroupAttribute : Attribute { }

    public static class MasterAudio
    {
        /// <summary>Each sound group played, in order.</summary>
        public static readonly List<string> Played = new List<string>();

        public static void PlaySound(string sType)
        {
            if (!string.IsNullOrEmpty(sType))
            {
                Played.Add(sType);
                Console.Error.WriteLine("[MasterAudio] " + sType);
            }
        }

        public static void PlaySound3DAtVector3(string sType, Vector3 sourcePosition) => PlaySound(sType);
        public static void StopAllOfSound(string sType) { }
    }
}

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2DShake : MonoBehaviour
    {
        public int ShakeCount;
        public void Shake(int presetIndex) { ShakeCount++; }
    }
}

namespace TMPro
{
    public class TMP_Text : Behaviour
    {
        public string text = "";
    }
}

namespace MilkShake
{
    /// <summary>Holds the namespace open for the scripts' using; nothing calls it.</summary>
    internal static class Namespace { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
    }

    public class Button : Behaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace UnityEngine.U2D.Animation
{
    public class SpriteSkin : Behaviour { }
}
